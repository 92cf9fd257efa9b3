/*
 * Exposes one page of text to UI Automation as a text range. The range is a start/end character
 * pair (m_range) over the current Page's Text, and every navigation method recomputes that pair by
 * asking the Page for word, paragraph and character positions. Move first snaps the range to the
 * enclosing unit, then steps a whole number of units, clamps at the page edges and reports a
 * reached edge to the Page. The endpoint methods change one end only, and Select stores a copy of
 * the range on the owning provider. A Page must be assigned through CurrentPage before most
 * members are called, since many of them read m_currentPage and m_range directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Text;
using DE.LocalResources;
using DE.Model.Events;

namespace Chatter
{
    /// <summary>
    /// Of the fragment and simple provider members, only GetPatternProvider and ProviderOptions
    /// return a value; the rest throw NotImplementedException.
    /// </summary>
    public class DETextRange : ITextRangeProvider, IRawElementProviderFragmentRoot, IRawElementProviderFragment, IRawElementProviderSimple
    {
        /// <summary>
        /// The provider given to the constructor; GetEnclosingElement returns it, and Select casts
        /// it to Chatterer to store the selection, so Select needs it to be a Chatterer.
        /// </summary>
        private IRawElementProviderSimple m_textProvider = null;

        //current page
        private Page m_currentPage;      

        public DETextRange(IRawElementProviderSimple textProvider)
        {
            m_textProvider = textProvider;
        }

        /// <summary>
        /// Write-only; Clone passes the same Page to the copy, so a clone reads the same page text.
        /// </summary>
        public Page CurrentPage
        {
            set
            {
                m_currentPage = value;
            }
        }

        //string range in current page
        private Range m_range
        {
            get;
            set;
        }

        /// <summary>
        /// Null when no page has been assigned; this is the whole page's text, not just the part
        /// inside the range.
        /// </summary>
        public string Text
        {
            get
            {
                if (null != m_currentPage)
                {
                    return m_currentPage.Text;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Lets Clone give the copy its own Range; the value is not checked against Text here.
        /// </summary>
        public Range TextRange
        {
            get { return m_range; }
            set { m_range = value; }
        }

        #region ITextRangeProvider
        public void AddToSelection()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null m_range on this object is first replaced with an empty (0,0) range, so both this
        /// range and the copy end up with a usable Range; the copy gets a new Range with the same
        /// positions and shares the page and provider.
        /// </summary>
        public ITextRangeProvider Clone()
        {
            DETextRange clone = new DETextRange(m_textProvider);
            clone.CurrentPage = m_currentPage;
            if (m_range == null)
            {
                m_range = new Range(0, 0);
            }
            clone.TextRange = new Range(m_range.StartPos, m_range.EndPos);
            return clone;
        }

        /// <summary>
        /// Equal only when the other provider is also a DETextRange, its page text compares equal
        /// and Range.Compare agrees on the positions; a provider of any other type is unequal.
        /// </summary>
        public bool Compare(ITextRangeProvider range)
        {
            if (!(range is DETextRange))
            {
                return false;
            }

            return (Text.CompareTo(((DETextRange)range).Text) == 0) && m_range.Compare(((DETextRange)range).m_range);
        }

        /// <summary>
        /// Returns the difference of the two endpoint positions, negative when this endpoint comes
        /// first; a provider of another type compares as equal (0).
        /// </summary>
        public int CompareEndpoints(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint)
        {
            if (!(targetRange is DETextRange))
                return 0;

            int thisPos, targetPos;
            if (endpoint == TextPatternRangeEndpoint.Start)
            {
                thisPos = m_range.StartPos;
            }
            else // End
            {
                // An end is taken as the last character inside the range (EndPos - 1) rather than
                // the exclusive EndPos, and an empty range uses StartPos: a range (3,7) compares
                // its end as 6, and (5,5) as 5.
                thisPos = m_range.EndPos > m_range.StartPos ? m_range.EndPos - 1: m_range.StartPos;
            }

            if (targetEndpoint == TextPatternRangeEndpoint.Start)
            {
                targetPos = ((DETextRange)targetRange).m_range.StartPos;
            }
            else // End
            {
                // Same last-character rule for the target, so two ranges with the same EndPos
                // compare their ends as 0.
                targetPos = ((DETextRange)targetRange).m_range.EndPos > ((DETextRange)targetRange).m_range.StartPos ? ((DETextRange)targetRange).m_range.EndPos - 1 : ((DETextRange)targetRange).m_range.StartPos;
            }
            return thisPos - targetPos;
        }

        /// <summary>
        /// Replaces the range with the unit that contains its start position; the old end is
        /// ignored. Line and Format are treated as paragraphs, and units not listed here, such as
        /// Page or Document, leave the range as it is.
        /// </summary>
        public void ExpandToEnclosingUnit(TextUnit unit)
        {
            switch (unit)
            {
                case TextUnit.Word:
                    // The word index is looked up from StartPos, and the Page's word range is
                    // taken as is.
                    m_range = m_currentPage.GetWordRange(m_currentPage.GetWordIndexByOffset(m_range.StartPos));
                    break;
                case TextUnit.Paragraph:
                case TextUnit.Format:
                case TextUnit.Line:
                    {
                        int paraIndex = m_currentPage.GetParagraphIndexByOffset(m_range.StartPos);
                        Range range = m_currentPage.GetParagraphRange(paraIndex);
                        // A null paragraph range leaves the current range unchanged.
                        if (null != range)
                        {
                            m_range = new Range(range.StartPos, range.EndPos);
                        }
                    }
                    break;
                case TextUnit.Character:
                    if (Text.Length > 0)
                    {
                        // Collapses to the single character at StartPos; on empty text the range
                        // is kept.
                        m_range = new Range(m_range.StartPos, m_range.StartPos + 1);
                    }      
                    break;
            }
        }

        public ITextRangeProvider FindAttribute(int attribute, object value, bool backward)
        {
            throw new NotImplementedException();
        }

        public ITextRangeProvider FindText(string text, bool backward, bool ignoreCase)
        {
            throw new NotImplementedException();
        }

        public object GetAttributeValue(int attribute)
        {
            return null;
        }

        /// <summary>
        /// Returns one rectangle in left, top, width, height order that covers the whole page,
        /// whatever part of the text the range holds.
        /// </summary>
        public double[] GetBoundingRectangles()
        {
            return new double[] { m_currentPage.PageRectange.Left, m_currentPage.PageRectange.Top, m_currentPage.PageRectange.Width, m_currentPage.PageRectange.Height };
        }

        public IRawElementProviderSimple[] GetChildren()
        {
            return null;
        }

        public IRawElementProviderSimple GetEnclosingElement()
        {
            return m_textProvider;
        }

        /// <summary>
        /// Builds the spoken text of the range. It cuts the range out of the page text, capped at
        /// maxLength characters when maxLength is not negative, marks links with
        /// ContentAreaRes.STR_LINK and flattens whitespace. With no page text the result is an
        /// empty string.
        /// </summary>
        public string GetText(int maxLength)
        {
            string temp = "";
            if (Text != null && Text.Length > 0)
            {
                if (maxLength < 0 || m_range.Length < maxLength)
                {
                    temp = Text.Substring(m_range.StartPos, m_range.Length);
                }
                else
                {
                    temp = Text.Substring(m_range.StartPos, maxLength);
                }
            }

            if (temp == null)
            {
                temp = "";
            }
            else
            {
                List<int> linkPositionList = new List<int>();
                // Link starts are matched in page offsets but stored relative to the start of the
                // extracted text; endPos uses the possibly shortened text, so links beyond a
                // maxLength cut are left out.
                int currPos = m_range.StartPos;
                int endPos = m_range.StartPos + temp.Length;
                foreach (SelectionEventArgs arg in m_currentPage.linkList)
                {
                    if (arg.StartIndex >= currPos && arg.StartIndex < endPos)
                    {
                        linkPositionList.Add(arg.StartIndex - currPos);
                    }
                }

                if (linkPositionList.Count != 0)
                {
                    linkPositionList.Sort();
                    // Inserting from the highest offset down keeps the lower offsets valid: for
                    // "ab cd" with links at 0 and 3, the marker goes in at 3 first, then at 0, and
                    // neither insertion shifts the other.
                    for (int j = linkPositionList.Count - 1; j >= 0; j--)
                    {
                        temp = temp.Insert(linkPositionList[j], ContentAreaRes.STR_LINK);
                    }
                }

                // Newlines and tabs become spaces, then each non-overlapping pair of spaces
                // becomes one in a single pass: "a\n\tb" becomes "a  b" and then "a b", but three
                // spaces only shrink to two.
                temp = temp.Replace("\n", " ").Replace("\t", " ").Replace("  ", " ");
            }
            return temp;
        }

        /// <summary>
        /// Returns how many units the range moved, never negative, and leaves the range covering
        /// one unit. When the page has no text or only whitespace, the range is left as it is, the
        /// full count is reported as moved, and the page is told that the head (negative count) or
        /// end (otherwise) was reached.
        /// </summary>
        public int Move(TextUnit unit, int count)
        {
            int moved = 0;
            bool endReached = false;
            bool headReached = false;
            if (Text == null || Text.Trim().Length < 1)
            {
                if (count < 0)
                {
                    count = -count;
                    headReached = true;
                }
                else
                {
                    endReached = true;
                }
                moved = count;
            }
            else
            {
                Console.WriteLine("DETextRange.Move({0},{1})", unit.ToString(), count);
                // Snapping first makes stepping start from the unit that contains the start
                // position: a range anywhere inside word 3 moved by +1 lands on word 4.
                ExpandToEnclosingUnit(unit);
                Console.WriteLine("Move from:{0}",m_range.ToString());
                int startPos;
                switch (unit)
                {
                    case TextUnit.Character:
                        startPos = m_range.StartPos;
                        
                        int charIndex = 0;
                        // One Page.NextCharacter or PrevCharacter call per unit. A negative
                        // result, or already being at index 0 going back or at the last index
                        // going forward, stops the loop and marks the edge. For example, with Text
                        // length 10, start 8 and count 5, if NextCharacter(8) returns 9, the
                        // second pass sees the last index, so moved is 1 and the range becomes
                        // (9,10).
                        for (moved = 0; moved < Math.Abs(count); moved++)
                        {
                            if (count < 0)
                            {
                                charIndex = m_currentPage.PrevCharacter(startPos);
                                if (charIndex < 0 || startPos == 0)
                                {
                                    headReached = true;
                                    break;
                                }
                                else
                                {
                                    startPos = charIndex;
                                }
                            }
                            else
                            {
                                charIndex = m_currentPage.NextCharacter(startPos);
                                if (charIndex < 0 || startPos == Text.Length-1)
                                {
                                    endReached = true;
                                    break;
                                }
                                else
                                {
                                    startPos = charIndex;
                                }
                            }
                        }
                        if (startPos < 0)
                        {
                            startPos = 0;
                        }
                        // The range becomes the one character at startPos; at the last character
                        // it ends at Text.Length, so it never runs past the text.
                        if ((startPos + 1) < Text.Length)
                        {
                            m_range = new Range(startPos, startPos + 1);
                        }
                        else
                        {
                            m_range = new Range(startPos, Text.Length);
                        }

                        break;
                    case TextUnit.Word:
                        startPos = m_range.StartPos;

                        int wordIndex = m_currentPage.GetWordIndexByOffset(startPos);
                        // Count is clamped so that the target word stays in 0..CountOfWords-1, and
                        // the clamp sets the edge flag. At word 3 of 5 with count 10, count
                        // becomes 1, the range lands on word 4 and moved is 1. Already on the last
                        // word, a positive count becomes 0 but still reports the end to the page.
                        if (count >= 0 && (wordIndex + count) >= m_currentPage.CountOfWords)
                        {
                            count = m_currentPage.CountOfWords - 1 - wordIndex;
                            endReached = true;
                        }
                        if (count < 0 && (wordIndex + count) < 0)
                        {
                            count = -wordIndex;
                            headReached = true;
                        }

                        wordIndex = wordIndex + count;
                        moved = Math.Abs(count);

                        m_range = m_currentPage.GetWordRange(wordIndex);
                        break;
                    case TextUnit.Format:
                    case TextUnit.Line:
                    case TextUnit.Paragraph:
                        startPos = m_range.StartPos;

                        int paraIndex = m_currentPage.GetParagraphIndexByOffset(startPos);
                        // A negative paragraph index leaves the range as it is and moved at 0.
                        if (paraIndex < 0)
                        {
                            break;
                        }
                        // Same clamping as for words: at paragraph 2 of 3 with count -5, count
                        // becomes -2, headReached is set, the range lands on paragraph 0 and moved
                        // is 2.
                        if (count >= 0 && (paraIndex + count) >= m_currentPage.CountOfParagraphs)
                        {
                            count = m_currentPage.CountOfParagraphs - 1 - paraIndex;
                            endReached = true;
                        }
                        if (count < 0 && (paraIndex + count) < 0)
                        {
                            count = -paraIndex;
                            headReached = true;
                        }
                        paraIndex = paraIndex + count;
                        moved = Math.Abs(count);

                        Range range = m_currentPage.GetParagraphRange(paraIndex);
                        if (null != range)
                        {      
                            m_range = new Range(range.StartPos, range.EndPos);
                        }
                        break;
                }
            }
            // Edges are reported after the range is updated, the end before the head; with
            // non-empty text, units outside the switch move nothing and report nothing.
            if (endReached)
            {
                pageEndReached(unit);
            }
            if (headReached)
            {
                pageHeadReached(unit);
            }
            return moved;
        }

        
        /// <summary>
        /// An out-of-range index or a missing page leaves the range unchanged; MoveToWord and
        /// MoveToParagraph follow the same rule and take their ranges from the Page.
        /// </summary>
        public void MoveToCharacter(int iChar)
        {
            if (Text != null && Text.Length > iChar && iChar >= 0)
            {
                m_range = new Range(iChar, iChar + 1);
            }
        }

        public void MoveToWord(int iWord)
        {
            if (Text != null && m_currentPage != null && m_currentPage.CountOfWords > iWord && iWord >= 0)
            {
                m_range = m_currentPage.GetWordRange(iWord);
            }
        }

        public void MoveToParagraph(int iPara)
        {
            if (Text != null && m_currentPage != null && m_currentPage.CountOfParagraphs > iPara && iPara >= 0)
            {
                m_range = m_currentPage.GetParagraphRange(iPara);
            }
        }

        public void MoveToFirstCharacter()
        {
            MoveToCharacter(0);
        }

        public void MoveToLastCharacter()
        {
            if (Text != null && Text.Length > 0)
            {
                MoveToCharacter(Text.Length - 1);
            }
        }

        public void MoveToFirstWord()
        {
            MoveToWord(0);
        }

        public void MoveToLastWord()
        {
            if (m_currentPage != null && m_currentPage.CountOfWords > 0)
            {
                MoveToWord(m_currentPage.CountOfWords - 1);
            }
        }

        public void MoveToFirstParagraph()
        {
            MoveToParagraph(0);
        }

        public void MoveToLastParagraph()
        {
            if (m_currentPage != null && m_currentPage.CountOfParagraphs > 0)
            {
                MoveToParagraph(m_currentPage.CountOfParagraphs - 1);
            }
        }

        /// <summary>
        /// Sets one endpoint of this range to an endpoint of targetRange, which is cast to
        /// DETextRange, then adjusts the other endpoint so the range stays in order and inside the
        /// text.
        /// </summary>
        public void MoveEndpointByRange(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint)
        {
            int startPos = m_range.StartPos;
            int endPos = m_range.EndPos;
            if (endpoint == TextPatternRangeEndpoint.Start)
            {
                if (targetEndpoint == TextPatternRangeEndpoint.Start)
                {
                    startPos = ((DETextRange)targetRange).m_range.StartPos;
                }
                else // endPos
                {
                    startPos = ((DETextRange)targetRange).m_range.EndPos;
                }

                // When the new start reaches or passes the end, the end is pushed to one past the
                // start so that one character stays selected: (2,5) with its start moved to 7
                // becomes (7,8) before the final clamp.
                if (endPos <= startPos && Text.Length > 0)
                {
                    endPos = startPos + 1;
                }
            }
            else // endPos
            {
                if (targetEndpoint == TextPatternRangeEndpoint.Start)
                {
                    endPos = ((DETextRange)targetRange).m_range.StartPos;
                }
                else // endPos
                {
                    endPos = ((DETextRange)targetRange).m_range.EndPos;
                }

                // An end of 0 collapses the range to (0,0); otherwise a start beyond the new end
                // is pulled to one before it, so (2,5) with its end moved to 1 becomes (0,1).
                if (endPos == 0)
                {
                    startPos = 0;
                }
                else if (startPos > endPos)
                {
                    startPos = endPos - 1;
                }
            }

            // Final clamp: the start is no later than the last character and the end no later than
            // Text.Length, so (7,8) on a 5-character page becomes (4,5).
            if (startPos >= Text.Length && Text.Length > 0)
            {
                startPos = Text.Length - 1;
            }
            if (!(endPos < Text.Length))
            {
                endPos = Text.Length;
            }
            m_range = new Range(startPos, endPos);
        }

        /// <summary>
        /// Moves one endpoint by count units and returns the number of units moved, never negative;
        /// an empty page or a count of 0 returns 0 and changes nothing.
        /// </summary>
        public int MoveEndpointByUnit(TextPatternRangeEndpoint endpoint, TextUnit unit, int count)
        {
            bool endReached = false;

            bool headReached = false;

            if (Text == null || Text.Length == 0)
            {
                return 0;
            }

            int moved = 0;
            if (0 == count)
            {
                return moved;
            }

            switch (unit)
            {
                case TextUnit.Character:
                    // Character stepping follows the same PrevCharacter/NextCharacter edge rules
                    // as Move, but starts from the chosen endpoint itself without snapping, and
                    // the other endpoint stays where it is.
                    int endpointPos = endpoint == TextPatternRangeEndpoint.Start ? m_range.StartPos : m_range.EndPos;
                    int charIndex = 0;
                    if (count < 0)
                    {
                        for (; count < 0; count++)
                        {
                            charIndex = m_currentPage.PrevCharacter(endpointPos);
                            if (charIndex < 0 || endpointPos == 0)
                            {
                                headReached = true;
                                break;
                            }
                            else
                            {
                                endpointPos = charIndex;
                                moved++;
                            }
                        }
                    }
                    else
                    {
                        for (; count > 0; count--)
                        {
                            charIndex = m_currentPage.NextCharacter(endpointPos);
                            if (charIndex < 0 || endpointPos == Text.Length-1)
                            {
                                endReached = true;
                                break;
                            }
                            else
                            {
                                endpointPos = charIndex;
                                moved++;
                            }
                        }
                    }
                    if (endpoint == TextPatternRangeEndpoint.Start)
                    {
                        m_range = new Range(endpointPos, m_range.EndPos);
                    }
                    else
                    {
                        m_range = new Range(m_range.StartPos, endpointPos);
                    }
                    break;
                case TextUnit.Word:
                    endpointPos = endpoint == TextPatternRangeEndpoint.Start ? m_range.StartPos : m_range.EndPos;

                    // The word index is clamped to 0..CountOfWords-1 as in Move; a moved start
                    // takes the target word's StartPos and a moved end its EndPos, so the whole
                    // target word is included.
                    int wordIndex = m_currentPage.GetWordIndexByOffset(endpointPos);

                    if (count < 0)
                    {
                        if ((wordIndex + count) < 0)
                        {
                            count = -wordIndex;
                            headReached = true;
                        }
                    }
                    else // >= 0
                    {
                        if ((wordIndex + count) >= m_currentPage.CountOfWords)
                        {
                            count = m_currentPage.CountOfWords - 1 - wordIndex;
                            endReached = true;
                        }
                    }

                    wordIndex = wordIndex + count;
                    moved = Math.Abs(count);

                    Range range = m_currentPage.GetWordRange(wordIndex);
                    if (endpoint == TextPatternRangeEndpoint.Start)
                    {
                        m_range = new Range(range.StartPos, m_range.EndPos);
                    }
                    else
                    {
                        m_range = new Range(m_range.StartPos, range.EndPos);
                    }
                    break;
                case TextUnit.Format:
                case TextUnit.Line:
                case TextUnit.Paragraph:
                    if (endpoint == TextPatternRangeEndpoint.Start)
                    {
                        endpointPos = m_range.StartPos;
                    }
                    else
                    {
                        // The end is exclusive, so it is looked up one character earlier: an end
                        // sitting exactly at the start of paragraph 1 still belongs to paragraph
                        // 0, the paragraph it closes.
                        endpointPos = m_range.EndPos > 0 ? m_range.EndPos - 1 : 0;
                    }

                    int paraIndex = m_currentPage.GetParagraphIndexByOffset(endpointPos);
                    bool atParaEnd = false;

                    if (count < 0)
                    {
                        if ((paraIndex + count) < 0)
                        {
                            count = -paraIndex;
                            headReached = true;
                        }
                    }
                    else // >= 0
                    {
                        if ((paraIndex + count) >= m_currentPage.CountOfParagraphs)
                        {
                            atParaEnd = true;
                            count = m_currentPage.CountOfParagraphs - 1 - paraIndex;
                            endReached = true;
                        }
                    }

                    paraIndex = paraIndex + count;
                    moved = Math.Abs(count);

                    Range paraRange = m_currentPage.GetParagraphRange(paraIndex);
                    int diff = 0;
                    if (endpoint == TextPatternRangeEndpoint.Start)
                    {
                        diff = paraRange.StartPos - m_range.StartPos;
                        m_range = new Range(paraRange.StartPos, m_range.EndPos);
                    }
                    else
                    {
                        // Moving the end puts it at the start of the target paragraph, closing the
                        // range after the previous one; only when the count was clamped at the
                        // last paragraph does it go to that paragraph's EndPos. With 3 paragraphs
                        // and the end in paragraph 0, count 1 gives the start of paragraph 1,
                        // while count 5 is clamped to 2 and gives the end of paragraph 2.
                        int endpos = atParaEnd ? paraRange.EndPos : paraRange.StartPos;
                        diff = endpos - m_range.EndPos;
                        m_range = new Range(m_range.StartPos, endpos);
                    }

                    // A clamped count of 0 that still shifted the endpoint, such as stretching the
                    // end within the last paragraph to its EndPos, is reported as one unit moved.
                    if (moved == 0 && diff != 0)
                    {
                        moved = 1;
                    }
                    
                    break;
            }

            return moved;
        }

        /// <summary>
        /// Edge notices go to the Page only when one is set; Move is the caller of this method and
        /// pageHeadReached.
        /// </summary>
        private void pageEndReached(TextUnit unit)
        {
            if (m_currentPage != null)
            {
                m_currentPage.ReportPageEndReached(unit);
            }
        }

        private void pageHeadReached(TextUnit unit)
        {
            if (m_currentPage != null)
            {
                m_currentPage.ReportPageHeadReached(unit);
            }
        }

        public void RemoveFromSelection()
        {
            throw new NotImplementedException();
        }

        public void ScrollIntoView(bool alignToTop)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stores a clone on the owning Chatterer's pageRange. The clone has its own Range, so
        /// later moves of this object do not shift the stored selection. The log line reads
        /// m_currentPage and m_range, so both need to be set.
        /// </summary>
        public void Select()
        {
            Console.WriteLine("when select, current range is: {0}:{1}",m_range.ToString(), m_currentPage.Text.Substring(m_range.StartPos,m_range.Length)+"\"");

            ((Chatterer)this.m_textProvider).pageRange = (DETextRange)Clone();
        }


        #endregion

        #region IRawElementProviderFragment

        public Rect BoundingRectangle
        {
            get { throw new NotImplementedException(); }

        }

        public IRawElementProviderFragmentRoot FragmentRoot
        {
            get { throw new NotImplementedException(); }

        }

        public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
        {
            throw new NotImplementedException();

        }

        public int[] GetRuntimeId()
        {
            throw new NotImplementedException();

        }

        public IRawElementProviderFragment Navigate(NavigateDirection direction)
        {
            throw new NotImplementedException();

        }

        public void SetFocus()
        {
            throw new NotImplementedException();
        }

        #endregion



        #region IRawElementProviderFragmentRoot

        public IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
        {
            throw new NotImplementedException();

        }

        public IRawElementProviderFragment GetFocus()
        {
            throw new NotImplementedException();

        }

        #endregion

        #region IRawElementProviderSimple

        /// <summary>
        /// Returns this object for every pattern id, so any pattern request is answered by the
        /// range provider.
        /// </summary>
        public object GetPatternProvider(int patternId)
        {
            return this;
        }

        public object GetPropertyValue(int propertyId)
        {
            throw new NotImplementedException();
        }

        public IRawElementProviderSimple HostRawElementProvider
        {
            get { throw new NotImplementedException(); }

        }

        public ProviderOptions ProviderOptions
        {
            get {
                return ProviderOptions.ServerSideProvider;
            }
            
        }
        #endregion

    }
}
