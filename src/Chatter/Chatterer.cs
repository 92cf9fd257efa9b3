/*
 * Exposes a paged text view to UI Automation as a Document element that supports the Text pattern,
 * acting as both the automation peer and its own text provider. A single Page and a DETextRange
 * over it are created lazily by whichever of the ViewportRectange or Text setters runs first. Both
 * setters then reset that range to an empty span at offset zero. The Move methods, DocumentRange
 * and GetSelection all work through that shared range, so the Move methods need one of those
 * setters to have run before they are called. Head and end notifications raised by the Page are
 * re-raised from this object through the PageHeadReached and PageEndReached events.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Text;
using System.Windows.Controls;
using System.Collections.Generic;
using DE.View.Events;
using DE.Utils;
using System.Runtime.CompilerServices;
using DE.Model.Events;

namespace Chatter
{
    public class Chatterer :
       AutomationPeer,
       IRawElementProviderFragmentRoot,
       ITextProvider
    {
        #region Page end and head related events trigger
        /// <summary>
        /// Subscription goes through the private m_pageHeadReached delegate; the Synchronized
        /// attribute makes each add and remove lock this instance, so concurrent subscribers do not
        /// overwrite each other's handler lists.
        /// </summary>
        public event EventHandler<PageHeadReachedEventArgs> PageHeadReached
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                m_pageHeadReached += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                m_pageHeadReached -= value;
            }
        }

        /// <summary>
        /// Uses the same event-args type and the same per-instance locking as PageHeadReached;
        /// handlers are kept in m_pageEndReached.
        /// </summary>
        public event EventHandler<PageHeadReachedEventArgs> PageEndReached
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                m_pageEndReached += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                m_pageEndReached -= value;
            }
        }
        #endregion

        #region Private Data
        private Page m_mainPage = null;
        /// <summary>
        /// Handed by reference to the Page when it is created, so entries added through either
        /// object are seen by both.
        /// </summary>
        public List<SelectionEventArgs> linkList = new List<SelectionEventArgs>();
        /// <summary>
        /// Read only to check whether the owning element has keyboard focus when new text is
        /// assigned.
        /// </summary>
        UIElement owner = null; 
        /// <summary>
        /// The full viewport as given by the caller; it is returned as the bounding rectangle,
        /// while the Page may get a smaller rectangle derived from it.
        /// </summary>
        private Rect m_viewportRect;
        private EventHandler<PageHeadReachedEventArgs> m_pageHeadReached;
        private EventHandler<PageHeadReachedEventArgs> m_pageEndReached;
        /// <summary>
        /// The shared text range; it stays null until a setter creates the Page, and every Move
        /// method dereferences it.
        /// </summary>
        public DETextRange pageRange;
        #endregion

        #region Internal Interfaces

        public Chatterer(UIElement owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Moves the shared range by count units of the given kind; the word and line variants
        /// below follow the same pattern.
        /// </summary>
        public void MoveCharacter(int count)
        {
            pageRange.Move(TextUnit.Character, count);
        }

        public void MoveWord(int count)
        {
            pageRange.Move(TextUnit.Word, count);
        }

        public void MoveLine(int count)
        {
            pageRange.Move(TextUnit.Line, count);
        }

        /// <summary>
        /// Places the shared range at character index iChar; GetSelection clones this same range,
        /// so clients see the move.
        /// </summary>
        public void MoveToCharacter(int iChar)
        {
            pageRange.MoveToCharacter(iChar);
        }

        public void MoveToFirstCharacter()
        {
            pageRange.MoveToFirstCharacter();
        }

        public void MoveToLastCharacter()
        {
            pageRange.MoveToLastCharacter();
        }

        public void MoveToFirstWord()
        {
            pageRange.MoveToFirstWord();
        }

        public void MoveToLastWord()
        {
            pageRange.MoveToLastWord();
        }

        public void MoveToFirstLine()
        {
            pageRange.MoveToFirstParagraph();
        }

        public void MoveToLastLine()
        {
            pageRange.MoveToLastParagraph();
        }

        public Rect ViewportRectange
        {
            get
            {
                return m_viewportRect;
            }
            set
            {
                m_viewportRect = value;
                // The Page and range are built once, by this setter or the Text setter, whichever
                // runs first; the range's page and the shared link list are wired before any text
                // is assigned.
                if (null == m_mainPage)
                {
                    m_mainPage = new Page();
                    pageRange = new DETextRange(this);
                    // Page events go through the private handlers so outside subscribers receive
                    // this object as the sender.
                    m_mainPage.PageEndReached += new EventHandler<PageHeadReachedEventArgs>(pageRange_PageEndReached);
                    m_mainPage.PageHeadReached += new EventHandler<PageHeadReachedEventArgs>(pageRange_PageHeadReached);
                    pageRange.CurrentPage = m_mainPage;
                    m_mainPage.linkList = this.linkList;
                }

                // Each resize collapses the range to an empty span at offset zero.
                pageRange.TextRange = new Range(0, 0);
                Rect tempRect = m_viewportRect;
                // Scale halves the location as well as the size, and the offset then moves the
                // rectangle so it sits centred in the viewport at half width and height. Example:
                // viewport (100, 40, 800, 600) scales to (50, 20, 400, 300), the offset of (250,
                // 170) gives (300, 190, 400, 300), and its centre (500, 340) matches the
                // viewport's.
                tempRect.Scale(0.5, 0.5);
                tempRect.Offset(0.5 * m_viewportRect.X + 0.25 * m_viewportRect.Width, 0.5 * m_viewportRect.Y + 0.25 * m_viewportRect.Height);
                m_mainPage.PageRectange = tempRect;
            }
        }

        /// <summary>
        /// Write-only. Assigning text resets the range to offset zero, gives the Page the full
        /// viewport rather than the halved rectangle, loads the text and then raises the automation
        /// events.
        /// </summary>
        public string Text
        {
            set
            {
                // Same lazy creation and wiring as in ViewportRectange.
                if (null == m_mainPage)
                {
                    m_mainPage = new Page();
                    pageRange = new DETextRange(this);

                    m_mainPage.PageEndReached += new EventHandler<PageHeadReachedEventArgs>(pageRange_PageEndReached);
                    m_mainPage.PageHeadReached += new EventHandler<PageHeadReachedEventArgs>(pageRange_PageHeadReached);
                    pageRange.CurrentPage = m_mainPage;
                    m_mainPage.linkList = this.linkList;
                }

                pageRange.TextRange = new Range(0, 0);
                m_mainPage.PageRectange = m_viewportRect;
                m_mainPage.Text = value;

                // Focus-changed is raised only while the owning element has focus; text-changed
                // and selection-changed are raised on every assignment.
                if (this.owner.IsFocused)
                {
                    RaiseAutomationEvent(AutomationEvents.AutomationFocusChanged);
                }
                
                RaiseAutomationEvent(AutomationEvents.TextPatternOnTextChanged);
                RaiseAutomationEvent(AutomationEvents.TextPatternOnTextSelectionChanged);
            }
        }
        #endregion

        #region Event Handling and Trigger

        /// <summary>
        /// Forwards the Page's notification with this object as sender; the null check skips the
        /// call when nobody is subscribed, and the console line is written either way.
        /// </summary>
        private void pageRange_PageHeadReached(object sender, PageHeadReachedEventArgs e)
        {
            if (m_pageHeadReached != null)
            {
                m_pageHeadReached(this, e);
            }
            System.Console.WriteLine("!!!!!!!!!!!!!!!!!!  Page head reached   !!!!!!!!!!!!!!!!!!  ");
        }

        /// <summary>
        /// Same forwarding as the head handler, for the end of the page.
        /// </summary>
        private void pageRange_PageEndReached(object sender, PageHeadReachedEventArgs e)
        {
            if (m_pageEndReached != null)
            {
                m_pageEndReached(this, e);
            }
            System.Console.WriteLine("!!!!!!!!!!!!!!!!!!  Page end reached   !!!!!!!!!!!!!!!!!!  ");
        }
        #endregion

        #region Visual Elements Automation Representer, required for querying
        protected override string GetAcceleratorKeyCore()
        {
            return string.Empty;
        }

        protected override string GetAccessKeyCore()
        {
            return string.Empty;
        }

        /// <summary>
        /// Reported as a Document, which matches the Text pattern returned from GetPattern.
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Document;
        }

        protected override string GetAutomationIdCore()
        {
            return string.Empty;
        }

        /// <summary>
        /// The full viewport, not the halved Page rectangle set by ViewportRectange.
        /// </summary>
        protected override Rect GetBoundingRectangleCore()
        {
            return m_viewportRect;
        }

        /// <summary>
        /// No child peers are exposed; content is reached through the text pattern.
        /// </summary>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            return new List<AutomationPeer>();
        }

        protected override string GetClassNameCore()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns the centre of the viewport rectangle as the clickable point.
        /// </summary>
        protected override Point GetClickablePointCore()
        {
            // IsOffscreenCore returns false, so clients may ask for this point.
            return new Point(m_viewportRect.X + m_viewportRect.Width / 2, m_viewportRect.Y + m_viewportRect.Height / 2);
        }

        protected override string GetHelpTextCore()
        {
            return string.Empty;
        }

        protected override string GetItemStatusCore()
        {
            return string.Empty;
        }

        protected override string GetItemTypeCore()
        {
            return string.Empty;
        }

        protected override AutomationPeer GetLabeledByCore()
        {
            return null;
        }

        protected override string GetNameCore()
        {
            return DE.LocalResources.ContentAreaRes.STR_CONTENTIMAGE_NAME;
        }

        protected override AutomationOrientation GetOrientationCore()
        {
            return AutomationOrientation.Horizontal;
        }

        /// <summary>
        /// Only the Text pattern is answered, with this object as the provider; every other pattern
        /// gives null.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            switch (patternInterface)
            {
                // The Text control pattern is supported.
                case PatternInterface.Text:
                    return this;
            }
            return null;
        }

        /// <summary>
        /// Always reports keyboard focus, whatever the owner's IsFocused state.
        /// </summary>
        protected override bool HasKeyboardFocusCore()
        {
            return true;
        }

        protected override bool IsContentElementCore()
        {
            return true;
        }

        protected override bool IsControlElementCore()
        {
            return true;
        }

        protected override bool IsEnabledCore()
        {
            return true;
        }

        protected override bool IsKeyboardFocusableCore()
        {
            return true;
        }

        protected override bool IsOffscreenCore()
        {
            return false;
        }

        protected override bool IsPasswordCore()
        {
            return false;
        }

        protected override bool IsRequiredForFormCore()
        {
            return false;
        }

        /// <summary>
        /// Focus requests are accepted and ignored.
        /// </summary>
        protected override void SetFocusCore()
        {
        }
        #endregion

        #region IRawElementProviderFragmentRoot Members

        /// <summary>
        /// Returns this object for any pattern id, unlike GetPattern, which answers only Text.
        /// </summary>
        public object GetPatternProvider(int patternId)
        {
            return this;
        }

        /// <summary>
        /// Property queries and the host provider are not supported and throw.
        /// </summary>
        public object GetPropertyValue(int propertyId)
        {
            throw new NotSupportedException();
        }

        public IRawElementProviderSimple HostRawElementProvider
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Marks the provider as running in the server process.
        /// </summary>
        public ProviderOptions ProviderOptions
        {
            get { return ProviderOptions.ServerSideProvider; }
        }

        #endregion

        #region ITextProvider Members

        /// <summary>
        /// Null until the Page exists; otherwise a clone of the shared range is given the Page and
        /// a span from 0 to the length of its text.
        /// </summary>
        public ITextRangeProvider DocumentRange
        {
            get
            {
                if (null == m_mainPage)
                {
                    return null;
                }
                else
                {
                    DETextRange detr = (DETextRange)(this.pageRange.Clone());
                    detr.CurrentPage = m_mainPage;
                    detr.TextRange = new Range(0, detr.Text.Length);
                    return detr;
                }
            }
        }

        /// <summary>
        /// Returns an empty array until the range exists, otherwise one clone of the current range,
        /// in line with the single selection reported below.
        /// </summary>
        public ITextRangeProvider[] GetSelection()
        {
            if (null == this.pageRange)
            {
                return new ITextRangeProvider[0];
            }
            DETextRange detr = (DETextRange)(this.pageRange.Clone());
            detr.CurrentPage = m_mainPage;
            return new ITextRangeProvider[] { detr };
        }
        
        /// <summary>
        /// Treats the whole document as visible; before the Page exists DocumentRange is null, so
        /// the one-element array holds null.
        /// </summary>
        public ITextRangeProvider[] GetVisibleRanges()
        {
            return new ITextRangeProvider[] { DocumentRange };
        }

        /// <summary>
        /// Neither child ranges nor point hit-testing are supported; both throw.
        /// </summary>
        public ITextRangeProvider RangeFromChild(IRawElementProviderSimple childElement)
        {
            throw new NotSupportedException();
        }

        public ITextRangeProvider RangeFromPoint(Point screenLocation)
        {
            throw new NotSupportedException();
        }

        public SupportedTextSelection SupportedTextSelection
        {
            get { return SupportedTextSelection.Single; }
        }

        #endregion
        
        #region IRawElementProviderSimple Members

        /// <summary>
        /// These provider members all throw NotSupportedException when called.
        /// </summary>
        public Rect BoundingRectangle
        {
            get { throw new NotSupportedException(); }
        }

        public IRawElementProviderFragmentRoot FragmentRoot
        {
            get { throw new NotSupportedException(); }
        }

        public IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
        {
            throw new NotSupportedException();
        }

        public int[] GetRuntimeId()
        {
            throw new NotSupportedException();
        }

        public IRawElementProviderFragment Navigate(NavigateDirection direction)
        {
            throw new NotSupportedException();
        }

        public void SetFocus()
        {
            throw new NotSupportedException();
        }




        public IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
        {
            throw new NotSupportedException();
        }

        public IRawElementProviderFragment GetFocus()
        {
            throw new NotSupportedException();
        }


        #endregion


    }
}
