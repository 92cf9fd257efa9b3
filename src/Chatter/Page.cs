using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Text;

namespace Chatter
{

    /// <summary>
    /// Simple collection class for defining a range of something
    /// </summary>
    public class Range
    {
        /// <summary>
        /// EndPos is exclusive, so Length = EndPos - StartPos; for example (4, 6) has length 2.
        /// </summary>
        public Range(int start, int end)
        {
            StartPos = start;
            EndPos = end;
        }

        public int StartPos { get; set; } // start point in a string
        public int EndPos { get; set; } // end point in a string is exclusive
        public int Length
        {
            get
            {
                return EndPos - StartPos;
            }
        }

        /// <summary>
        /// Equal when both ranges have the same start and end.
        /// </summary>
        public bool Compare(Range range)
        {
            return StartPos == range.StartPos && EndPos == range.EndPos;
        }

        public override string ToString()
        {
            return "Range : { " + StartPos.ToString() + ", " + EndPos.ToString() + " }" + ":Length:" + Length.ToString() + ":[" + StartPos.ToString() + ", " + (StartPos + Length).ToString() + "]\n";
        }
    }

    /// <summary>
    /// Page class maintains paragraph and word delimiter
    /// </summary>
    public class Page
    {
        //class variables
        private const int MAX_WORDS_IN_PARAGRAPH = 2048;

        /// <summary>
        /// words list
        /// </summary>
        private List<Range> m_words = null;

        /// <summary>
        /// lines list
        /// </summary>
        private List<Range> m_paragraphs = null;
        /// <summary>
        /// Defines a set sentense endings
        /// </summary>
        private String[] ParagraphEnd = { "! ", "? ", ". ", "\n ", "!\n", "?\n", ".\n", "\n\n" };

        /// <summary>
        /// Event defined when the reach the begin of page
        /// </summary>
        public event EventHandler<DE.View.Events.PageHeadReachedEventArgs> PageHeadReached;
        /// <summary>
        /// Event defined when the reach the end of page
        /// </summary>
        public event EventHandler<DE.View.Events.PageHeadReachedEventArgs> PageEndReached;
        /// <summary>
        /// page content
        /// </summary>
        private String m_strContent;
        /// <summary>
        /// Bound rectange
        /// </summary>
        private Rect m_pageRect;

        /// <summary>
        /// Highlight object list of current page.
        /// </summary>
        public List<DE.Model.Events.SelectionEventArgs> linkList;

        /// <summary>
        /// Returns the first terminator in ParagraphEnd that matches at index, or null. The bounds
        /// check keeps Substring from running past the end of the text.
        /// </summary>
        private String findParagraphEnd(String strText, int index)
        {
            foreach (String end in ParagraphEnd)
            {
                if (index + end.Length <= strText.Length && 0 == end.CompareTo(strText.Substring(index, end.Length)))
                {
                    return end;
                }
            }
            return null; // none
        }

        // constructor
        public Page()
        {
        }

        /// <summary>
        /// Get the page content
        /// </summary>
        public String Text
        {
            get
            {
                return m_strContent;
            }
            set
            {
                if (null == value)
                {
                    OnText("");
                }
                else
                {
                    OnText(value);
                }
            }
        }
        /// <summary>
        /// Get the bound rectange
        /// </summary>
        public Rect PageRectange
        {
            get
            {
                return m_pageRect;
            }
            set
            {
                m_pageRect = value;
            }
        }

        /// <summary>
        /// Splits given text into words and paragraphs.
        /// This function uses class function FindParagraphEnd to
        /// define with what substring the text is terminated at this moment, e.g. "!"
        /// If terminator present, terminator is included into the paragraph
        /// </summary>
        private void OnText(String strText)
        {
            // An empty char array makes TrimEnd strip trailing white space.
            strText = strText.TrimEnd(new char[] { });
            m_words = new List<Range>(); // for word {start:end}
            m_paragraphs = new List<Range>(); // for paragraph {start:end}
            int iWordBegin = -1;
            int iWordEnd = -1;
            // m_words is empty here, so the first paragraph starts at offset 0.
            int iParagraph = m_words.Count;
            int i;
            for (i = 0; i < strText.Length; ++i)
            {
                Char ch = strText[i];
                // search beginning of word
                if (iWordBegin < 0)
                {
                    if (!Char.IsLetterOrDigit(ch))
                    {
                        String end = findParagraphEnd(strText, i);
                        if (null != end)
                        {
                            // Leaves i on the terminator's last character, which becomes the next
                            // paragraph's start. Example: "Hi. Yo" gives words (0,2) "Hi" and
                            // (4,6) "Yo", and paragraphs (0,3) "Hi." and (3,6) " Yo".
                            i += end.Length - 1; // -1 as there is always i++ in the loop
                            // Prevents empty paragraphs when terminators follow each other.
                            if (i > iParagraph)
                            {
                                m_paragraphs.Add(new Range(iParagraph, i));
                                iParagraph = i;
                            }
                        }
                        continue;
                    }
                    iWordBegin = i;
                }
                // search end of word
                if (iWordEnd < 0)
                {
                    // Letters and digits extend the word; the first other character ends it and is
                    // not part of it.
                    if (Char.IsLetterOrDigit(ch))
                    {
                        continue;
                    }
                    iWordEnd = i;
                }
                // found
                m_words.Add(new Range(iWordBegin, iWordEnd));
                iWordBegin = iWordEnd = -1;
                // all chars included in word
                if (!Char.IsLetterOrDigit(ch))
                {
                    String end = findParagraphEnd(strText, i);
                    if (null != end)
                    {
                        i += end.Length - 1; // -1 as there is always i++ in the loop
                        if (i > iParagraph)
                        {
                            m_paragraphs.Add(new Range(iParagraph, i));
                            iParagraph = i;
                        }
                    }
                }
            }
            // A word running to the end of the text has no closing character, so it is closed at
            // the text length.
            if (iWordBegin >= 0 && iWordEnd < 0)
            {
                m_words.Add(new Range(iWordBegin, strText.Length));
                iWordBegin = -1;
            }
            // Text after the last terminator forms the final paragraph; empty text yields no
            // paragraphs at all.
            if (iParagraph < strText.Length)
            {
                m_paragraphs.Add(new Range(iParagraph, strText.Length));
            }

            m_strContent = strText;

            // Dumps every word and paragraph range to the console.
            foreach (Range r in m_words)
            {
                Console.WriteLine(r.ToString() + "\"" + m_strContent.Substring(r.StartPos, r.Length) + "\"");
            }
            Console.WriteLine("Words : {0}", m_words.Count);

            foreach (Range r in m_paragraphs)
            {
                Console.WriteLine(r.ToString() + "\"" + m_strContent.Substring(r.StartPos, r.Length) + "\"");
            }
            Console.WriteLine("lines : {0}", m_paragraphs.Count);
        }
        public int CountOfWords
        {
            get
            {
                if (null == m_words)
                {
                    return 0;
                }
                return m_words.Count;
            }
        }
        public int CountOfParagraphs
        {
            get
            {
                if (null == m_paragraphs)
                {
                    return 0;
                }
                return m_paragraphs.Count;
            }
        }
        /// <summary>
        /// Get the specified word bound
        /// </summary>
        /// <returns>range, null if index is out of limittaion</returns>
        public Range GetWordRange(int index)
        {
            // Requires Text to have been set at least once, since m_words is created there.
            if (index < 0 || index >= m_words.Count)
            {
                return null;
            }
            return m_words[index];
        }

        /// <summary>
        /// Get the specified paragraph bound
        /// </summary>
        /// <returns>range, null if index is out of limittaion</returns>
        public Range GetParagraphRange(int index)
        {
            if (index < 0 || index >= m_paragraphs.Count)
            {
                return null;
            }
            return m_paragraphs[index];
        }

        /// <summary>
        /// Get the specified word string
        /// </summary>
        /// <returns>range, null if the index is out of limittaion</returns>
        public String GetWordText(int index)
        {
            Range r = GetWordRange(index);
            if (null != r)
            {
                return m_strContent.Substring(r.StartPos, r.Length);
            }
            return null;
        }
        /// <summary>
        /// Gets a number of the wrod whichcontains specified character offset
        /// </summary>
        public int GetWordIndexByOffset(int offset)
        {
            // Returns the first word ending after offset, so an offset between words maps to the
            // following word; in "Hi. Yo", offset 3 gives word 1. Returns -1 past the last word.
            if (offset < 0 || offset >= m_strContent.Length)
            {
                return -1;
            }
            for (int i = 0; i < m_words.Count; i++)
            {
                if (offset < m_words[i].EndPos)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets a number of the paragraph which contains specified character offset
        /// </summary>
        public int GetParagraphIndexByOffset(int offset)
        {
            if (offset < 0 || offset >= m_strContent.Length)
            {
                return -1;
            }
            for (int i = 0; i < m_paragraphs.Count; i++)
            {
                if (offset < m_paragraphs[i].EndPos)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns a next character in a text
        /// </summary>
        /// <param name="where">location to start search</param>
        /// <returns>index in a text for a next character</returns>
        public int NextCharacter(int where)
        {
            if (null == m_strContent || where < 0 || where >= m_strContent.Length)
                return -1; // no words for null text
            // Clamps at the last index, as PrevCharacter clamps at 0. Out-of-range input or no
            // text gives -1.
            return where + 1 > m_strContent.Length - 1 ? m_strContent.Length - 1 : where + 1;
        }
        /// <summary>
        /// Returns a previous character in a text
        /// </summary>
        /// <param name="where">location to start search</param>
        /// <returns>index in a text for a previous character</returns>
        public int PrevCharacter(int where)
        {
            if (null == m_strContent || where < 0 || where >= m_strContent.Length)
                return -1; // no words for null text
            return where - 1 < 0 ? 0 : where - 1;
        }
        /// <summary>
        /// Both page events wrap the unit in PageHeadReachedEventArgs.
        /// </summary>
        public void ReportPageEndReached(TextUnit unit)
        {
            if (PageEndReached != null)
                PageEndReached(this, new DE.View.Events.PageHeadReachedEventArgs(unit));
        }

        public void ReportPageHeadReached(TextUnit unit)
        {
            if (PageHeadReached != null)
                PageHeadReached(this, new DE.View.Events.PageHeadReachedEventArgs(unit));
        }
    }
}
