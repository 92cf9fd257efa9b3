/*
 * Wraps one open book in the native reader library and turns reader messages, model property
 * changes and view requests into native calls and .NET events. Init builds the ReaderVO state
 * object and must succeed before the other members are used, because ReaderVO casts the shared
 * data field. Native callbacks enter through HandleRMSDKMessage, and ReaderVO property changes
 * enter through Reader_OnPropertyChanged, which acts only while IsMonitorActive is set. Selection
 * and delayed content changes share one 200 ms DispatcherTimer, so bursts of changes become a
 * single event. Native location handles obtained here are released after use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DE.LocalResources;
using DE.Model.Events;
using DE.Model.Utils;
using DE.Model.VO;
using DE.View.Dialogs;

namespace DE.Model
{
    /// <summary>
    /// Subclasses replace the virtual no-op setters and navigation hooks; the base class keeps
    /// shared state, highlight handling, bookmarks, search and event dispatch.
    /// </summary>
    public class ReaderDataProxy : DataProxy, IDisposable
    {
        #region members

        /// <summary>
        /// Gate for Reader_OnPropertyChanged: it is set true only around ReaderVO update calls, so
        /// only property changes raised during those calls are acted on.
        /// </summary>
        protected bool IsMonitorActive = false;
        /// <summary>
        /// Stays false until NavigateToLastReadBookmark runs, so internal-navigation callbacks that
        /// arrive earlier are ignored.
        /// </summary>
        protected bool IsReadyToHandleInternalNavigation = false;
        /// <summary>
        /// True only while Search navigates to a match, so a PagePosition change handled in that
        /// window does not reset the search processor.
        /// </summary>
        protected bool IsSearchNavigation = false;

        protected SearchProcessor CurrentSearchProcessor = new SearchProcessor();
        /// <summary>
        /// Copy of the current selection's start and end pointers, read by the timer tick to raise
        /// SelectionPositionChanged and then set to null.
        /// </summary>
        private RangeVO SelectionRange = null;

        /// <summary>
        /// One timer serves both IsContentChanged and IsSelectionPositionChanged, and a tick
        /// handles whichever flags are set.
        /// </summary>
        private DispatcherTimer DelayTimer = new DispatcherTimer();        
        private bool IsSelectionPositionChanged = false;
        private bool IsContentChanged = false;

        #endregion

        #region events

        /// <summary>
        /// Most of these events are raised through the null-checked Dispatch and Request helpers
        /// below; CursorChanged and HighlightRollovered come from mouse-location callbacks.
        /// </summary>
        public event EventHandler<ReaderEventArgs> ReaderClosed;
        public event EventHandler<PaintEventArgs> ReaderRequestRepaint;
        public event EventHandler PreviewReaderContentChanged;
        public event EventHandler ReaderContentChanged;
        public event EventHandler<CursorEventArgs> CursorChanged;
        public event EventHandler ReaderRequestUpdateViewPort;
        public event EventHandler ReaderRequestUpdateScrollBarValue;
        public event EventHandler ReaderRequestUpdateScrollBarUI;
        public event EventHandler ScreenPositionChanged;
        public event EventHandler ReaderBufferChanged;
        public event EventHandler<SelectionEventArgs> SelectionPositionChanged;
        public event EventHandler<HighLightEventArgs> HighlightRollovered;

        #endregion

        #region constructor and destructor

        public ReaderDataProxy()
        {
            // Clears the three flags before the timer is wired, so a new proxy ignores property
            // changes until an update opens the gate.
            Reset();

            DelayTimer.Tick += DelayTimer_OnTick;
            // Stop followed by Start restarts this 200 ms wait, which debounces events: calls at
            // 0, 100 and 150 ms give one tick near 350 ms.
            DelayTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
        }

        public void Dispose()
        {
            // Stops and unhooks the timer first, so a pending tick cannot raise events after
            // teardown.
            if (DelayTimer != null)
            {
                DelayTimer.Stop();
                DelayTimer.Tick -= DelayTimer_OnTick;
            }

            if (SelectionRange != null)
            {
                SelectionRange.Dispose();
                SelectionRange = null;
            }

            Reset();
            CurrentSearchProcessor.Dispose();
        }

        #endregion
              

        #region interface to the view layer

        public void RequestCloseReader()
        {
            // Teardown runs before Close, and the closed handler is attached just before Close so
            // ReaderVO_OnClosed can forward the close as this proxy's ReaderClosed event.
            Dispose();

            ReaderVO.ReaderClosed += ReaderVO_OnClosed;
            ReaderVO.Close();
        }

        /// <summary>
        /// Base version ignores the size; subclasses that lay out by reader size override it.
        /// </summary>
        public virtual void SetReaderSize(Size newSize)
        {
            // do nothing by default
        }

        public virtual void SetReaderViewPort(Size newSize)
        {
            // Opens the monitor gate only while ViewPort is assigned, so a property change raised
            // by that assignment reaches Reader_OnPropertyChanged.
            IsMonitorActive = true;
            ReaderVO.ViewPort = newSize;
            IsMonitorActive = false;
        }

        /// <summary>
        /// Navigate to the page by the name.
        /// </summary>
        /// <param name="pageName">the page name</param>
        /// <returns>if success return true else retrun false</returns>
        public virtual bool NavigateToPageName(string pageName)
        {
            // The name is sent as UTF-8 bytes with a trailing NUL, because the native call expects
            // a terminated byte string.
            double position = RMSDK_API.reader_getPagePositionByPageName(ReaderVO.Handle, System.Text.Encoding.UTF8.GetBytes(pageName + "\0"));
            // A negative position means the name was not found; with PageCount 10, positions 0
            // through 9.99 pass and 10 fails.
            if (position < 0 || position >= ReaderVO.PageCount)
            {
                return false;
            }

            NavigateToPagePosition(position);
            return true;
        }

        public virtual void NavigateToPagePosition(double pagePosition)
        {
            // Exact double comparison, so a call with the current position makes no native call.
            if (pagePosition == ReaderVO.PagePosition)
            {
                return;
            }

            RMSDK_API.reader_navigateToPagePosition(ReaderVO.Handle, pagePosition);
        }

        public virtual void NavigateToBookmark(string bookmark)
        {
            // A null or empty bookmark is ignored rather than passed to the native reader.
            if (null == bookmark || bookmark == "")
            {
                return;
            }

            RMSDK_API.reader_navigateToBookmark(ReaderVO.Handle, bookmark);
        }

        public virtual void NavigateToLastReadBookmark()
        {           
            // From here on, internal-navigation callbacks update page data and raise content
            // events.
            IsReadyToHandleInternalNavigation = true;
            
            // Books without a stored bookmark open at page position 0; NavigateToPagePosition then
            // does nothing if the reader is already there.
            if (ReaderVO.CurrentBook.LastReadBookmark != "")
            {
                RMSDK_API.reader_navigateToBookmark(ReaderVO.Handle, ReaderVO.CurrentBook.LastReadBookmark);
            }
            else
            {
                NavigateToPagePosition(0);
            }
        }

        public void NavigateToLocation(IntPtr location)
        {
            // Turns the native location into its bookmark string and navigates by that string; the
            // location handle stays owned by the caller.
            string bookmark = ModelUtils.GetMutableString((byte[] buffer, ref uint size) => RMSDK_API.location_getBookmark(location, buffer, ref size));

            NavigateToBookmark(bookmark);
        }

        public void NavigateToSelection(RangeVO range)
        {
            // The selection highlight index returned by SelectNewRange tells the reader which
            // highlight to scroll to.
            int index = SelectNewRange(range);
            RMSDK_API.reader_navigateToHighlight(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_SELECTION, index);
        }

        /// <summary>
        /// Resolves the annotation's stored bookmark strings to native locations, finds the
        /// matching annotation highlight and navigates to it, releasing both locations on every
        /// path.
        /// </summary>
        public void NavigateToAnnotation(AnnotationVO annotation)
        {
            if (annotation == null)
            {
                return;
            }

            IntPtr start = RMSDK_API.reader_getLocationByBookmark(ReaderVO.Handle, annotation.StartLocation);
            
            if (start == IntPtr.Zero)
            {
                return;
            }

            IntPtr end = RMSDK_API.reader_getLocationByBookmark(ReaderVO.Handle, annotation.EndLocation);
            
            if (end == IntPtr.Zero)
            {
                // The start location was already created, so it is released before the early
                // return.
                RMSDK_API.location_release(start);
                return;
            }

            RangeVO range = new RangeVO();
            range.StartLocation = start;
            range.EndLocation = end;

            int index = getHighlightIndex(range, HIGHLIGHT_TYPE.HT_ANNOTATION);
            // A result of -1 means no annotation highlight has this exact range, and no navigation
            // happens.
            if (index >= 0)
            {
                RMSDK_API.reader_navigateToHighlight(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_ANNOTATION, index);
            }

            RMSDK_API.location_release(end);
            RMSDK_API.location_release(start);
        }

        /// <summary>
        /// Linear search over the reader's highlights of one type, returning the first index whose
        /// start and end both compare equal to the range, or -1 for a null or incomplete range or
        /// no match.
        /// </summary>
        public int getHighlightIndex(RangeVO range, HIGHLIGHT_TYPE highlightType)
        {
            int result = -1;

            if (range == null || range.StartLocation == IntPtr.Zero || range.EndLocation == IntPtr.Zero)
            {
                return result;
            }

            int count = RMSDK_API.reader_getHighlightCount(ReaderVO.Handle, highlightType);
            for (int i = 0; i < count; ++i)
            {
                IntPtr start = IntPtr.Zero;
                IntPtr end = IntPtr.Zero;

                RMSDK_API.reader_getHighlightRange(ReaderVO.Handle, highlightType, i, ref start, ref end);

                // Starts at -2 so a match is recorded only when location_compare writes 0.
                int r = -2;
                RMSDK_API.location_compare(start, range.StartLocation, ref r);
                if (r == 0)
                {
                    RMSDK_API.location_compare(end, range.EndLocation, ref r);
                    if (r == 0)
                    {
                        result = i;
                        // Both locations are released on the break path as well as at the end of
                        // each iteration, so every fetched pair is released once.
                        RMSDK_API.location_release(start);
                        RMSDK_API.location_release(end);
                        break;
                    }
                }

                RMSDK_API.location_release(start);
                RMSDK_API.location_release(end);
            }

            return result;
        }

        public void PrevScreen()
        {
            RMSDK_API.reader_prevPage(ReaderVO.Handle);
        }

        public void NextScreen()
        {            
            RMSDK_API.reader_nextPage(ReaderVO.Handle);
        }

        /// <summary>
        /// Builds a bookmark entry from a native location and inserts it into the annotation XML in
        /// reading order.
        /// </summary>
        public void AddBookmark(IntPtr location)
        {
            string locStr = ModelUtils.GetMutableString((byte[] buffer, ref uint size) => RMSDK_API.location_getBookmark(location, buffer, ref size));      
            AnnotationXmlDocument annotationXmlDocument = ReaderVO.CurrentBook.AnnotationXML;

            BookmarkVO bookmarkItem = new BookmarkVO(annotationXmlDocument.CreateElement(BookmarkVOBase.NAME));
            bookmarkItem.InitData();
            bookmarkItem.Creator = "creator id";
            // The displayed page is the truncated position plus one; position 4.6 gives page 5,
            // and the title becomes the page label, that number, a comma, then the title set by
            // InitData.
            bookmarkItem.Title = ReadingViewRes.STR_BOOKMARK_PAGE + " " + ((int)(RMSDK_API.location_getPagePosition(location) + 1)).ToString() + ", " + bookmarkItem.Title;            
            bookmarkItem.Location = locStr;

            InsertBookmarkToCorrectPosition(annotationXmlDocument, bookmarkItem, bookmarkItem.Location);
        }

        /// <summary>
        /// Records a highlight as an annotation with its page-labelled title, the covered text and
        /// both ends stored as bookmark strings, then inserts it by its start location.
        /// </summary>
        protected AnnotationVO AddAnnotation(IntPtr startLocation, IntPtr endLocation)
        {
            AnnotationXmlDocument annotationXmlDocument = ReaderVO.CurrentBook.AnnotationXML;
            AnnotationVO annotationItem = new AnnotationVO(annotationXmlDocument.CreateElement(BookmarkVOBase.NAME)); 
            
            annotationItem.InitData(); 
         
            annotationItem.Creator = "creator id";
            annotationItem.Title = ReadingViewRes.STR_BOOKMARK_PAGE + " " + ((int)(RMSDK_API.location_getPagePosition(startLocation) + 1)).ToString() + ", " + annotationItem.Title;            
            annotationItem.TargetText = ModelUtils.GetMutableString((byte[] buffer, ref uint size) => RMSDK_API.reader_getRangeText(ReaderVO.Handle, startLocation, endLocation, buffer, ref size));
            annotationItem.StartLocation = ModelUtils.GetMutableString((byte[] buffer, ref uint size) => RMSDK_API.location_getBookmark(startLocation, buffer, ref size));
            annotationItem.EndLocation = ModelUtils.GetMutableString((byte[] buffer, ref uint size) => RMSDK_API.location_getBookmark(endLocation, buffer, ref size));            

            InsertBookmarkToCorrectPosition(annotationXmlDocument, annotationItem, annotationItem.StartLocation);
            return annotationItem;
        }

        public void RemoveAllBookmarksInCurrentScreen()
        {
            RemoveBookmarks(ReaderVO.CurrentPageBookmarkList);
        }

        /// <summary>
        /// IsInvalidBookmarkUpdate is held true while the items are removed, and the current-page
        /// list is refreshed once afterwards instead of after each removal.
        /// </summary>
        public void RemoveBookmarks(List<BookmarkVOBase> bookmarkList)
        {
            ReaderVO.IsInvalidBookmarkUpdate = true;

            foreach (BookmarkVOBase bookmark in bookmarkList)
            {
                RemoveBookmark(bookmark);
            }

            ReaderVO.IsInvalidBookmarkUpdate = false;
            UpdateCurrentPageBookmarkAndCurrentScreenAnnotation();
        }

        public void RemoveBookmark(BookmarkVOBase bookmark)
        {
            AnnotationXmlDocument annotationXmlDocument = ReaderVO.CurrentBook.AnnotationXML;
            annotationXmlDocument.RemoveChild(bookmark);            
        }
        
        /// <summary>
        /// Replaces the single selection highlight with the given range and schedules
        /// SelectionPositionChanged through the timer.
        /// </summary>
        public void SelectRange(RangeVO range)
        {
            // Stopping first keeps a pending tick from reporting a selection that is being
            // replaced.
            DelayTimer.Stop();

            RMSDK_API.reader_removeAllHighlights(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_SELECTION);
            
            // A null or incomplete range leaves the reader with no selection highlight and
            // schedules no event.
            if (range == null || range.StartLocation == IntPtr.Zero || range.EndLocation == IntPtr.Zero)
            {
                return;
            }
            RMSDK_API.reader_addHighlight(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_SELECTION, range.StartLocation, range.EndLocation);

            if (SelectionRange != null)
            {
                SelectionRange.Dispose();
            }

            // Stores a new wrapper holding the same pointers as the given range, after disposing
            // the previous wrapper.
            SelectionRange = new RangeVO();
            SelectionRange.StartLocation = range.StartLocation;
            SelectionRange.EndLocation = range.EndLocation;
            
            IsSelectionPositionChanged = true; 
            DelayTimer.Start();             
        }

        /// <summary>
        /// Same steps as SelectRange but without the null and incomplete-range check, and it
        /// returns the index from reader_addHighlight for NavigateToSelection.
        /// </summary>
        private int SelectNewRange(RangeVO range)
        {
            DelayTimer.Stop();

            RMSDK_API.reader_removeAllHighlights(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_SELECTION);

            int result = RMSDK_API.reader_addHighlight(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_SELECTION, range.StartLocation, range.EndLocation);

            if (SelectionRange != null)
            {
                SelectionRange.Dispose();
            }

            SelectionRange = new RangeVO();
            SelectionRange.StartLocation = range.StartLocation;
            SelectionRange.EndLocation = range.EndLocation; 
            
            IsSelectionPositionChanged = true; 
            DelayTimer.Start();

            return result;
        }

        /// <summary>
        /// Turns the first selection highlight into a stored annotation: it adds an annotation
        /// highlight over the same range, saves it through AddAnnotation, then releases both
        /// locations. Returns null if there is no selection.
        /// </summary>
        public AnnotationVO AddHighlightToSelection()
        {
            int count = RMSDK_API.reader_getHighlightCount(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_SELECTION);
            if (count <= 0)
            {
                return null;
            }  

            IntPtr start = IntPtr.Zero;
            IntPtr end = IntPtr.Zero;
            RMSDK_API.reader_getHighlightRange(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_SELECTION, 0, ref start, ref end);
            RMSDK_API.reader_addHighlight(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_ANNOTATION, start, end);
            
            AnnotationVO ret = AddAnnotation(start, end);
            RMSDK_API.location_release(start);
            RMSDK_API.location_release(end);
            return ret;
        }

        public void AddNoteToSelection()
        {
            AnnotationVO annotation = AddHighlightToSelection();
            if (annotation != null)
            {
                // The new annotation opens in note-editing mode once it is activated.
                annotation.IsNoteEditing = true;
                annotation.Activate();
            }
        }

        public void ActiveHighlight(AnnotationVO annotation)
        {
            ReaderVO.AddActivateHighlight(annotation);
            RequestRepaint(new Int32Rect(0, 0, 10, 10));
        }

        public void DeactiveHighlight(AnnotationVO annotation)
        {
            ReaderVO.RemoveActivateHighlight(annotation);
            RequestRepaint(new Int32Rect(0, 0, 10, 10));
        }

        public List<AnnotationVO> GetAnnotationListByCoordinate(Point mousePostion)
        {
            List<AnnotationVO> result = new List<AnnotationVO>();

            // Mouse coordinates are scaled to device pixels before hit testing, because the native
            // reader works in pixels.
            double x = mousePostion.X * OSDPIDector.Instance.PixelPerUnit_X;
            double y = mousePostion.Y * OSDPIDector.Instance.PixelPerUnit_Y;
            IntPtr location = RMSDK_API.reader_hitTest(ReaderVO.Handle, x, y, HitTestFlags.HF_SELECT);
            // When nothing is under the point, the empty list is returned and no location needs
            // releasing.
            if (location == IntPtr.Zero)
            {
                return result;
            }
            
            foreach (AnnotationVO annotation in ReaderVO.CurrentScreenAnnotationList) 
            {
                // An annotation is included when its CompareLocation against the hit location
                // returns 0.
                int compareResult = annotation.CompareLocation(ReaderVO.Handle, location);
                if (compareResult == 0)
                {
                    result.Add(annotation);
                }
            }
            RMSDK_API.location_release(location);
            return result;
        }

        /// <summary>
        /// Collects annotations on the current screen whose CompareLocation against both ends
        /// returns 0; either end null gives an empty list.
        /// </summary>
        public List<AnnotationVO> GetAnnotationListByRange(IntPtr start, IntPtr end)
       {
            List<AnnotationVO> result = new List<AnnotationVO>();

            if (start == IntPtr.Zero || end == IntPtr.Zero)
            {
                return result;
            }

            foreach (AnnotationVO annotation in ReaderVO.CurrentScreenAnnotationList)
            {
                int compareResult = annotation.CompareLocation(ReaderVO.Handle, start, end);
                if (compareResult == 0)
                {
                    result.Add(annotation);
                }
            }

            return result;
        }

        public void SetSelectColor(Color color)
        {
            int count = RMSDK_API.reader_getHighlightCount(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_SELECTION);
            // Converts the color once and applies it to every selection highlight.
            uint colorNumber = ModelUtils.GetColorNumber(color);
            for (int i = 0; i < count; ++i)
            {
                RMSDK_API.reader_setHighlightColor(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_SELECTION, i, colorNumber);
            }
        }

        /// <summary>
        /// Gives each annotation highlight the activate color if its range equals any activated
        /// range, otherwise the normal color; with three highlights and an activated range equal to
        /// highlight 1, only index 1 gets the activate color.
        /// </summary>
        public void SetHighlightColor(Color highlightColor, Color activateHighlightColor)
        {           
            List<RangeVO> rangeList = ReaderVO.ActivatedHighlightRangeList;

            int count = RMSDK_API.reader_getHighlightCount(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_ANNOTATION);
            uint colorNumber = ModelUtils.GetColorNumber(highlightColor);
            
            for (int i = 0; i < count; ++i)
            {
                bool match = false;

                if (rangeList != null)
                {
                    for (int rangeIndex = 0; rangeIndex < rangeList.Count; ++rangeIndex)
                    {
                        RangeVO range = rangeList[rangeIndex];
                        if (range == null)
                        {
                            continue;
                        }
                        IntPtr start = IntPtr.Zero;
                        IntPtr end = IntPtr.Zero;

                        // The highlight range is fetched once per activated range and released at
                        // the end of each inner pass.
                        RMSDK_API.reader_getHighlightRange(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_ANNOTATION, i, ref start, ref end);

                        int r = -2;
                        RMSDK_API.location_compare(start, range.StartLocation, ref r);
                        if (r == 0)
                        {
                            RMSDK_API.location_compare(end, range.EndLocation, ref r);
                            if (r == 0)
                            {
                                range = null;
                                match = true;
                            }
                        }

                        RMSDK_API.location_release(start);
                        RMSDK_API.location_release(end);
                    }
                }
               

                if (match)
                {
                    match = false;
                    uint activateColorNumber = ModelUtils.GetColorNumber(activateHighlightColor);
                    RMSDK_API.reader_setHighlightColor(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_ANNOTATION, i, activateColorNumber);
                }
                else
                {
                    RMSDK_API.reader_setHighlightColor(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_ANNOTATION, i, colorNumber);
                }
            }
        }

        /// <summary>
        /// Returns character offsets of the range measured from the screen start, using trimmed
        /// text lengths: 11 trimmed characters before a 3-character selection give start 11 and end
        /// 14.
        /// </summary>
        public SelectionEventArgs GetSelectionEventArgsByRange(RangeVO range)
        {
            IntPtr screenBeginningLocation = RMSDK_API.reader_getScreenBeginning(ReaderVO.Handle);
            string text = ModelUtils.GetMutableString((byte[] buffer, ref uint size) => RMSDK_API.reader_getRangeText(ReaderVO.Handle, screenBeginningLocation, range.StartLocation, buffer, ref size)).Trim();
            int startPosition = text.Length;
            text = ModelUtils.GetMutableString((byte[] buffer, ref uint size) => RMSDK_API.reader_getRangeText(ReaderVO.Handle, range.StartLocation, range.EndLocation, buffer, ref size)).Trim();
            int endPosition = text.Length + startPosition;
            RMSDK_API.location_release(screenBeginningLocation);

            return new SelectionEventArgs(startPosition, endPosition);
        }

        /// <summary>
        /// Opens the monitor gate so the list updates raised by ReaderVO are handled, which can
        /// lead to UpdateBookAnnotation for the annotation list.
        /// </summary>
        protected void UpdateCurrentPageBookmarkAndCurrentScreenAnnotation()
        {
            IsMonitorActive = true;
            ReaderVO.UpdateCurrentPageBookmarkAndCurrentScreenAnnotation();
            IsMonitorActive = false;
        }

        /// <summary>
        /// Rebuilds annotation highlights from the current-screen list only, after removing all
        /// existing ones.
        /// </summary>
        protected void UpdateCurrentScreenAnnotation()
        {
            RMSDK_API.reader_removeAllHighlights(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_ANNOTATION);

            foreach (AnnotationVO annotation in ReaderVO.CurrentScreenAnnotationList)
            {
                IntPtr start = RMSDK_API.reader_getLocationByBookmark(ReaderVO.Handle, annotation.StartLocation);
                IntPtr end = RMSDK_API.reader_getLocationByBookmark(ReaderVO.Handle, annotation.EndLocation);
                RMSDK_API.reader_addHighlight(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_ANNOTATION, start, end);
                RMSDK_API.location_release(start);  
                RMSDK_API.location_release(end);
            }
        }

        /// <summary>
        /// Rebuilds annotation highlights from every annotation item in the book's XML, skipping
        /// any whose start or end bookmark does not resolve.
        /// </summary>
        protected void UpdateBookAnnotation()
        {
            RMSDK_API.reader_removeAllHighlights(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_ANNOTATION);

            foreach (BookmarkVOBase item in ReaderVO.CurrentBook.AnnotationXML.ItemList)
            {
                if (item.Type != BOOKMARK_TYPE.ANNOTATION)
                {
                    continue;
                }

                AnnotationVO annotation = item as AnnotationVO;
                IntPtr start = RMSDK_API.reader_getLocationByBookmark(ReaderVO.Handle, annotation.StartLocation);                    
                if (start == IntPtr.Zero)
                {
                    continue;
                }

                IntPtr end = RMSDK_API.reader_getLocationByBookmark(ReaderVO.Handle, annotation.EndLocation);                   
                if (end == IntPtr.Zero)
                {
                    RMSDK_API.location_release(start);
                    continue;
                }

                RMSDK_API.reader_addHighlight(ReaderVO.Handle, HIGHLIGHT_TYPE.HT_ANNOTATION, start, end);
                RMSDK_API.location_release(end);
                RMSDK_API.location_release(start);  
            }
        }        

        /// <summary>
        /// Inserts the item before the first existing item whose CompareLocation returns 1; if none
        /// does, the index equals the count and the item is appended, so a 3-item list with no
        /// match puts it at index 3.
        /// </summary>
        protected void InsertBookmarkToCorrectPosition(AnnotationXmlDocument annotationXmlDocument, BookmarkVOBase bookmarkItem, string locStr)
        {
            IntPtr location = RMSDK_API.reader_getLocationByBookmark(ReaderVO.Handle, locStr);

            int logngth = annotationXmlDocument.ItemList.Count;
            int i = 0;
            for (; i < logngth; ++i)
            {
                BookmarkVOBase item = annotationXmlDocument.ItemList[i];
                int result = item.CompareLocation(ReaderVO.Handle, location);
                
                if (result == 1)
                {
                    break;
                }  
            }

            // AddChild takes the position found above, which keeps the list in reading order when
            // it is already in that order.
            annotationXmlDocument.AddChild(bookmarkItem, i);
            RMSDK_API.location_release(location);
        }

        /// <summary>
        /// Restarts the search from the current screen's start, using that location as both the
        /// start and end passed to Init, then releases the location.
        /// </summary>
        public void ResetSearchProcessor(string stringToFind)
        {
            IntPtr currentScreenLocation = RMSDK_API.reader_getScreenBeginning(ReaderVO.Handle);
            CurrentSearchProcessor.Init(ReaderVO.Handle, stringToFind, currentScreenLocation, currentScreenLocation);
            RMSDK_API.location_release(currentScreenLocation);
        }

        /// <summary>
        /// Returns -1 when the processor finds nothing, 1 when a full range is found and navigated
        /// to, and 0 when a range without both ends comes back, which SelectRange turns into a
        /// cleared selection.
        /// </summary>
        public int Search(string stringToFind, bool isForward)
        {
            // A different search string starts a new search from the current screen; the same
            // string continues from where the processor stopped.
            if (CurrentSearchProcessor.StringToFind != stringToFind)
            {
                ResetSearchProcessor(stringToFind);                
            }

            RangeVO range = CurrentSearchProcessor.Search(isForward);
            if (range == null)
            {
                return -1;
            }

            int result = 0;
            if (range.StartLocation != IntPtr.Zero && range.EndLocation != IntPtr.Zero)
            {
                // The flag stops Reader_OnPropertyChanged from resetting the processor because of
                // the page change this navigation causes.
                IsSearchNavigation = true;
                NavigateToSelection(range);
                IsSearchNavigation = false;
                result = 1;
            }
            else
            {
                SelectRange(range);
            }

            // The result wrapper is disposed here once the selection has been set from it.
            range.Dispose();
            return result;
        }

        public void SetStatus(READER_STATUS status)
        {
            ReaderVO.Status = status;
        }

        #endregion

        #region interface to the model layer

        /// <summary>
        /// These model-layer setters are no-ops here; reader types that support the feature
        /// override them.
        /// </summary>
        public virtual void SetFontSize(uint fontSize)
        {           
            // do nothing by default
        }

        public virtual void ShowPageNumbers(bool enableDisplay)
        {           
            // do nothing by default
        }

        public virtual void SetPagingMode(PAGING_MODE pagingMode)
        {
            // do nothing by default
        }

        public virtual void SetNavigateMatrix(Matrix2D matrix)
        {
            // do nothing by default
        }

        public virtual void SetZoom(ReaderZoom zoom)
        {
            // do nothing by default
        }

        #endregion
       
        #region util functions - initialization methods

        /// <summary>
        /// Clears all three flags; the constructor and Dispose call this.
        /// </summary>
        protected virtual void Reset()
        {
            IsMonitorActive = false;
            IsReadyToHandleInternalNavigation = false;
            IsSearchNavigation = false;
        }

        public virtual bool Init(BookRecordVO book)
        {
            // A new ReaderVO is built for the book and stored in the shared data field, which
            // ReaderVO reads back by casting.
            Data = new ReaderVO(book);

            // Inactive users, invalid documents and password-protected documents fail here before
            // any native setup or event subscription.
            if (ReaderVO.ErrorCode == RET_CODE.RET_RECORD_CORE_USER_NOT_ACTIVATED ||
                ReaderVO.IsValid == false ||
                ReaderVO.IsPasswordProtected == true)
            {
                return false;
            }

            // Tells the native reader the screen DPI, so the PixelPerUnit scaling used for mouse
            // input matches the reader's units.
            RMSDK_API.reader_setUnitsPerInch(ReaderVO.Handle, OSDPIDector.Instance.DPI_X);

            if (ReaderVO.IsLaunchfromLibrary)
            {
                // Books opened from the library load their stored annotations and bind the
                // annotation document to this reader handle.
                ReaderVO.CurrentBook.Open();
                ReaderVO.CurrentBook.AnnotationXML.Handle = ReaderVO.Handle;
            }

            // Subscribed only on success; changes are then acted on only while IsMonitorActive is
            // set.
            ReaderVO.PropertyChanged += Reader_OnPropertyChanged;

            return true;
        }

        #endregion

        #region Event

        /// <summary>
        /// Gets the Reader state data.
        /// </summary>
        public ReaderVO ReaderVO
        {
            get
            {
                // Valid only after Init has stored a ReaderVO in the data field.
                return (ReaderVO)this._data;
            }
        }        
        #endregion
        

        #region util function - rmsdk message handle

        /// <summary>
        /// handle the mouse interaction with the RMSDK
        /// </summary>
        /// <param name="met">MouseEvent</param>
        /// <param name="mbt">MouseButton</param>
        /// <param name="mf">ModifierFlags</param>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        public void HandleMouseEvent(MouseEventType met, MouseButtonType mbt, ModifierFlags mf, int x, int y)
        {
            // Each coordinate is scaled to pixels and rounded by Convert.ToInt32, which rounds
            // halves to even: 10 times 1.25 is 12.5, which becomes 12.
            IntPtr ptrMouseEventHandle = RMSDK_API.events_createMouseEvent(met, mbt, mf, Convert.ToInt32(x * OSDPIDector.Instance.PixelPerUnit_X), Convert.ToInt32(y * OSDPIDector.Instance.PixelPerUnit_Y));
            RMSDK_API.reader_handleEvent(ReaderVO.Handle, ptrMouseEventHandle);
        }

        public virtual void HandleRMSDKMessage(MSG_TYPE msg, IntPtr param1, IntPtr param2)
        {
            // The first parameter carries the handle of the reader that sent the message, and the
            // check below compares it with this proxy's handle.
            IntPtr readerHandle = param1;

            // ignore the callback if it is fired for other readers
            if (readerHandle.Equals(ReaderVO.Handle) == false)
            {
                return;
            }

            switch (msg)
            {
                case MSG_TYPE.READER_REQUEST_REPAINT:
                    Int32Rect rect = new Int32Rect();
                    try
                    {
                        // If the rectangle cannot be read, the empty default rectangle is still
                        // sent to RequestRepaint.
                        rect = (Int32Rect)Marshal.PtrToStructure(param2, typeof(Int32Rect));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    RequestRepaint(rect);
                    break;

                case MSG_TYPE.READER_REPORT_INTERNAL_NAVIGATION:
                    RMSDK_OnReaderReportInternalNavigation();
                    break;
                    
                case MSG_TYPE.READER_NAVIGATE_TO_URL:
                    {
                        string linkURL = Marshal.PtrToStringAnsi(param2);
                        try
                        {
                            Uri linkUri;
                            // Only absolute http, https and mailto links are opened with the
                            // shell; any other link, or an exception while opening, shows the
                            // invalid-link dialog.
                            if (Uri.TryCreate(linkURL, UriKind.Absolute, out linkUri) &&
                                (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps || linkUri.Scheme == Uri.UriSchemeMailto))
                            {
                                Process.Start(linkUri.AbsoluteUri);
                            }
                            else
                            {
                                DialogFactory.ActivateInvalidLink(linkURL);
                            }
                        }
                        catch
                        { 
                            DialogFactory.ActivateInvalidLink(linkURL);                            
                        }
                    }                    
                    break;

                case MSG_TYPE.READER_REPORT_MOUSE_LOCATION_INFO:
                    {
                        IntPtr mli_handle = param2;
                        MouseLocationInfo mouseLocInfo = default(MouseLocationInfo);
                        mouseLocInfo.pointerType = RMSDK_API.mli_getPointerType(mli_handle);
                        mouseLocInfo.linkURL = ModelUtils.GetMutableString((byte[] buffer, ref uint bufferSize) => RMSDK_API.mli_getLinkURL(mli_handle, buffer, ref bufferSize));
                        // The cursor event is raised as soon as the pointer type is known, before
                        // tooltip and highlight details are read.
                        if (CursorChanged != null)
                        {
                            CursorChanged(this, new CursorEventArgs(mouseLocInfo.pointerType));
                        }
                        mouseLocInfo.tooltip = ModelUtils.GetMutableString((byte[] buffer, ref uint bufferSize) => RMSDK_API.mli_getTooltip(mli_handle, buffer, ref bufferSize));
                        mouseLocInfo.highlightType = RMSDK_API.mli_getHighlightType(mli_handle);
                        mouseLocInfo.highlightIndex = RMSDK_API.mli_getHighlightIndex(mli_handle);
                        // Carries the highlight type and index under the pointer to listeners for
                        // rollover handling.
                        if (HighlightRollovered != null)
                        {
                            HighlightRollovered(this, new HighLightEventArgs(mouseLocInfo.highlightType, mouseLocInfo.highlightIndex));
                        }
                    }
                    break;
               
                case MSG_TYPE.READER_REPORT_HIGHLIGHT_CHANGE:
                    Console.WriteLine("READER_REPORT_HIGHLIGHT_CHANGE");
                    // The change type is read from the second parameter and written to the
                    // console; nothing else is updated.
                    int type = Marshal.ReadInt32(param2);
                    Console.WriteLine("hightlight changed" + type);
                    break;
            }
        }      

        /// <summary>
        /// Acts only while the monitor gate is open: content changes raise both content events,
        /// page moves outside search reset the search from the new screen, and annotation list
        /// changes rebuild all book highlights.
        /// </summary>
        protected virtual void Reader_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsMonitorActive == false)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "Content":
                    ContentChanged();
                    break;
                
                case "PagePosition":
                    if (IsSearchNavigation == false)
                    {
                        ResetSearchProcessor(CurrentSearchProcessor.StringToFind);
                    }
                    break;

                case "CurrentScreenAnnotationList":
                    UpdateBookAnnotation();
                    break;                
            }
        }

        // handle the internal navigation.
        // the internal navigation means jumping places caused by link clicking
        protected virtual void RMSDK_OnReaderReportInternalNavigation()
        {          
            if (IsReadyToHandleInternalNavigation == false)
            {
                return;
            }

            // Page data is refreshed before the content events, so listeners see the new position.
            UpdatePageData();
            ContentChanged();
        }

        #endregion // util function - rmsdk message handle

        #region reader status update

        protected virtual void UpdatePageData()
        {
            // The gate is set again before each update so that a handler that clears it during one
            // update does not leave the next update unmonitored.
            IsMonitorActive = true;
            ReaderVO.UpdatePagePosition();

            IsMonitorActive = true;
            ReaderVO.UpdatePageName();

            IsMonitorActive = true;
            ReaderVO.UpdateScreenPosition();

            IsMonitorActive = false;
        }

        protected virtual void UpdateScreenPosition()
        {
            IsMonitorActive = true;            
            ReaderVO.UpdateScreenPosition();
            IsMonitorActive = false;
        }

        /// <summary>
        /// Raises the preview event and then the content event at once, unlike
        /// DelayedContentChanged.
        /// </summary>
        protected void ContentChanged()
        {            
            DispatchPreviewContentChangeEvent();                
            DispatchContentChangeEvent();                
        }

        /// <summary>
        /// Raises the preview event now and defers ReaderContentChanged until 200 ms pass with no
        /// further call.
        /// </summary>
        protected void DelayedContentChanged()
        {
            IsContentChanged = true;
            DispatchPreviewContentChangeEvent();
            
            DelayTimer.Stop();
            DelayTimer.Start();
        }

        protected void RequestRepaint(Int32Rect rect)
        {
            if (ReaderRequestRepaint != null)
            {
                ReaderRequestRepaint(this, new PaintEventArgs(rect));
            }
        }

        protected void RequestUpdateViewPort()
        {
            if (ReaderRequestUpdateViewPort != null)
            {
                ReaderRequestUpdateViewPort(this, null);
            }
        }

        protected virtual void RequestUpdateScrollBarValue()
        {
            if (ReaderRequestUpdateScrollBarValue != null)
            {
                ReaderRequestUpdateScrollBarValue(this, null);
            }
        }

        protected virtual void RequestUpdateScrollBarUI()
        {
            if (ReaderRequestUpdateScrollBarUI != null)
            {
                ReaderRequestUpdateScrollBarUI(this, null);
            }
        }

        protected void DispatchScreenPositionChangedEvent()
        {
            if (ScreenPositionChanged != null)
            {
                ScreenPositionChanged(this, null);
            }
        }

        protected void DispatchReaderBufferChangedEvent()
        {
            if (ReaderBufferChanged != null)
            {
                ReaderBufferChanged(this, null);
            }
        }

        #endregion

        #region event handles

        private void ReaderVO_OnClosed(object sender, EventArgs e)
        {
            // Unsubscribes itself so one close is forwarded only once.
            ReaderVO.ReaderClosed -= ReaderVO_OnClosed;

            ReaderClosed(this, new ReaderEventArgs(ReaderVO));
        }

        private void DelayTimer_OnTick(object sender, EventArgs e)
        {
            // Stopped first so each burst gives one tick; each flag is handled and cleared on its
            // own.
            DelayTimer.Stop();

            if (IsContentChanged)
            {
                DispatchContentChangeEvent();
                IsContentChanged = false;
            }
            if (IsSelectionPositionChanged)
            {
                DispatchSelectionPositionChangedEvent();
                IsSelectionPositionChanged = false;
            }
        }

        private void DispatchContentChangeEvent()
        {
            if (ReaderContentChanged != null)
            {
                ReaderContentChanged(this, null);
            }
        }

        private void DispatchPreviewContentChangeEvent()
        {
            if (PreviewReaderContentChanged != null)
            {
                PreviewReaderContentChanged(this, null);
            }
        }
        /// <summary>
        /// Raises the event only when a listener exists and the stored range has both ends, and
        /// clears SelectionRange in every case.
        /// </summary>
        private void DispatchSelectionPositionChangedEvent()
        {
            RangeVO range = SelectionRange;
            if (SelectionPositionChanged != null)
            {
                if (range != null &&
                    range.StartLocation != IntPtr.Zero &&
                    range.EndLocation != IntPtr.Zero)
                {
                    SelectionPositionChanged(this, GetSelectionEventArgsByRange(range));
                }                
            }
            SelectionRange = null;
        }

        #endregion
    }
}
