/*
 * Backs the reading view. It mirrors state from the shared ReaderVO (font size, paging, zoom,
 * status and bookmarks) as bindable flags, forwards navigation and mouse input to ReaderDataProxy,
 * and handles copying the selected text under the book's excerpt permission. Init must run first:
 * it subscribes to ReaderVO changes and to full-screen events, and readerClosed removes those same
 * subscriptions after RequestToCloseBook. Native locations returned by the SDK are released by the
 * method that obtained them.
 */
using System;
using System.Linq;
using System.Text;
using DE.Model;
using DE.Model.VO;
using DE.Utils;
using DE.Model.Events;
using System.ComponentModel;
using DE.Model.Utils;
using System.Windows;
using System.Windows.Input;

namespace DE.ViewModel
{
    #region Model
	/// <summary>
	/// ReadingViewModel
	/// </summary>
	public class ReadingViewModel:ViewModelBase
	{
        #region Events

        public event EventHandler<CancelEventArgs> BookClosed;

        #endregion

        /// <summary>
        /// Read through the proxy on every access, so it follows whatever ReaderVO the main reader
        /// proxy currently holds.
        /// </summary>
        private ReaderVO _reader
        {
            get { return _readerDataProxy.ReaderVO; }
        }

        private BookRecordVO _book
        {
            get { return _reader.CurrentBook; }
        }

        public IntPtr reader_handle
        {
            get { return _reader.Handle; }
        }

        /// <summary>
        /// These three flags start from the stored window settings; their setters write changes
        /// back to those settings.
        /// </summary>
        private bool _isNavPanelVisible = ConfigurableWindowSettings.Instance.ShowReadingLeftPanel;
        private bool _isNavPanelAutoHide = ConfigurableWindowSettings.Instance.HideTOCAfterUse;
        private bool _isBookmarkSidePanelAutoHide = ConfigurableWindowSettings.Instance.HideBookmarkAfterUse;
        private ReaderDataProxy _readerDataProxy = MainDataProxy.Instance.MainReaderDataProxy;

        /// <summary>
        /// Throws ArgumentNullException for a null book. The book itself is not stored; later
        /// access goes through the reader's CurrentBook.
        /// </summary>
        public ReadingViewModel(BookRecordVO book)
        {
            if (book == null) throw new ArgumentNullException("book");
        }

        /// <summary>
        /// Call once after construction. The bookmark and full-screen notifications make bindings
        /// read the initial state.
        /// </summary>
        public void Init()
        {
            _reader.PropertyChanged += readerVOPropertyChanged;
            FullScreenHelper.OnEnterFullScreen += FullScreenHelper_OnEnterFullScreen;
            FullScreenHelper.OnExitFullScreen += FullScreenHelper_OnExitFullScreen;

            OnPropertyChanged("IsEnableAddBookmark");

            RefreshFullScreenStatus();
        }

        public void GoToDocHome()
        {
            // Navigates only when not already at position 0, which avoids a redundant navigation.
            if (_reader.PagePosition > 0)
            {
                _readerDataProxy.NavigateToPagePosition(0);
            }
        }

        /// <summary>
        /// Targets PageCount - 0.1, just inside the last page. For example, with 12 pages it
        /// navigates to 11.9. Nothing happens without a current book or when the position already
        /// reaches PageCount.
        /// </summary>
        public void GoToDocEnd()
        {
            double pCount = _reader.PageCount;
            if (_reader.CurrentBook != null)
            {
                if (_reader.PagePosition < pCount)
                {
                    _readerDataProxy.NavigateToPagePosition(pCount - 0.1);
                }
            }
        }

        public void GoToTOCItem(IntPtr tocItem)
        {
            // The location is released after navigating, and only when the SDK returned a non-zero
            // one.
            IntPtr loc = RMSDK_API.tocItem_getLocation(tocItem); // loc need release
            if (loc != IntPtr.Zero)
            {
                string destination = ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
                {
                    RMSDK_API.location_getBookmark(loc, buffer, ref size);
                });
                _readerDataProxy.NavigateToBookmark(destination);
                RMSDK_API.location_release(loc);
            }
        }

        public TEXT_SIZE FontSize
        {
            // The reader's font size is cast through int to the TEXT_SIZE enum.
            get { return (TEXT_SIZE)(int)_reader.FontSize; }

            // Applies only to EPUB books. A value equal to the current size, or UNKNOWN, is not
            // sent to the reader, but the size check-marks are still refreshed in every EPUB case.
            set
            {
                if (_reader.CurrentBook.Type == RECORD_TYPE.EPUB)
                {
                    if (value != FontSize && value != TEXT_SIZE.UNKNOWN)
                    {
                        _readerDataProxy.SetFontSize((uint)value);
                    }

                    updateFontSizeControlStatus();
                }
            }
        }

        public bool IsPageNumberDisplay
        {
            get { return _reader.PageNumberVisible; }
            // Page numbers are toggled only for EPUB books. The menu header is re-read afterwards
            // because its text depends on this flag.
            set
            {
                if (_reader.CurrentBook.Type == RECORD_TYPE.EPUB)
                {
                    _readerDataProxy.ShowPageNumbers(value);
                    OnPropertyChanged("ShowPageNumbersMenuItemHeader");
                }
            }
        }

        public string ShowPageNumbersMenuItemHeader
        {
            get
            {
                if (IsPageNumberDisplay)
                {
                    return LocalResources.ReadingViewRes.STR_MENUITEM_PAGENUMBER_HIDE;
                }

                else
                {
                    return LocalResources.ReadingViewRes.STR_MENUITEM_PAGENUMBER_SHOW;
                }
            }
            set { }
        }

        /// <summary>
        /// The handler is attached before the close request, so a ReaderClosed event raised during
        /// RequestCloseReader is still caught.
        /// </summary>
        public void RequestToCloseBook()
        {
            _readerDataProxy.ReaderClosed += readerClosed;
            _readerDataProxy.RequestCloseReader();
        }

        /// <summary>
        /// Detaches itself and every subscription made in Init, then raises BookClosed with null
        /// event args.
        /// </summary>
        private void readerClosed(object sender, ReaderEventArgs e)
        {
            _readerDataProxy.ReaderClosed -= readerClosed;

            _reader.PropertyChanged -= readerVOPropertyChanged;

            FullScreenHelper.OnEnterFullScreen -= FullScreenHelper_OnEnterFullScreen;
            FullScreenHelper.OnExitFullScreen -= FullScreenHelper_OnExitFullScreen;

            if (BookClosed != null)
            {
                BookClosed(this, null);
            }
        }

        public string BookTitle
        {
            // Uses the trimmed title. When the title is null or only whitespace, it falls back to
            // the file name taken from the book's ContentURL.
            get
            {
                if (_book.Title != null && _book.Title.Trim() != "")
                {
                    return _book.Title.Trim();
                }

                return ModelUtils.GetFileName(_book.ContentURL);
            }
        }

        public GridLength NavPanelHeight
        {
            // 25 for a PDF in continuous scroll paging, otherwise 50. It is refreshed when
            // PagingMode changes.
            get
            {
                if (_readerDataProxy.ReaderVO.CurrentBook.Type == RECORD_TYPE.PDF 
                    && _readerDataProxy.ReaderVO.PagingMode == PAGING_MODE.PM_SCROLL_PAGES)
                {
                    return new GridLength(25);
                }
                else return new GridLength(50);
            }
        }

        #region checked element

        public bool IsReadBtnChecked
        {
            // True whenever the reader is in any status other than VIEW. HandleMouseEvent forwards
            // input only in VIEW.
            get
            {
                return _reader != null ? _reader.Status != READER_STATUS.VIEW : false;
            }
            set { }
        }

        /// <summary>
        /// The text-size flags are refreshed only from the FontSize setter; readerVOPropertyChanged
        /// does not relay font changes.
        /// </summary>
        public bool IsTextSizeSmallChecked
        {
            get
            {
                return FontSize == TEXT_SIZE.SMALL;
            }
            set { }
        }

        public bool IsTextSizeMediumChecked
        {
            get
            {
                return FontSize == TEXT_SIZE.MEDIUM;
            }
            set { }
        }

        public bool IsTextSizeLargeChecked
        {
            get
            {
                return FontSize == TEXT_SIZE.LARGE;
            }
            set { }
        }

        public bool IsTextSizeELargeChecked
        {
            get
            {
                return FontSize == TEXT_SIZE.EXTRA_LARGE;
            }
            set { }
        }

        public bool IsTextSizeULargeChecked
        {
            get
            {
                return FontSize == TEXT_SIZE.ULTRA_LARGE;
            }
            set { }
        }

        public bool IsSinglePageChecked
        {
            get
            {
                return _reader.PagingMode == PAGING_MODE.PM_HARD_PAGES;
            }
            set { }
        }

        public bool IsSinglePageContinueChecked
        {
            get
            {
                return _reader.PagingMode == PAGING_MODE.PM_SCROLL_PAGES;
            }
            set { }
        }

        public bool IsFitPageChecked
        {
            get
            {
                return _reader.ZoomName == ZOOM_NAME.FIT_PAGE;
            }
            set { }
        }

        public bool IsFitWidthChecked
        {
            get
            {
                return _reader.ZoomName == ZOOM_NAME.FIT_WIDTH;
            }
            set { }
        }

        public bool IsActualSizeChecked
        {
            get
            {
                return _reader.ZoomName == ZOOM_NAME.ONE;
            }
            set { }
        }

        public bool IsZoom1_5xChecked
        {
            get
            {
                return _reader.ZoomName == ZOOM_NAME.ONE_POINT_FIVE;
            }
            set { }
        }

        public bool IsZoom2xChecked
        {
            get
            {
                return _reader.ZoomName == ZOOM_NAME.TWO;
            }
            set { }
        }

        public bool IsZoom4xChecked
        {
            get
            {
                return _reader.ZoomName == ZOOM_NAME.FOUR;
            }
            set { }
        }

        public bool IsEnableAddBookmark
        {
            get
            {
                // True only when the book was opened from the library and the current page has no
                // bookmark yet. It is refreshed on CurrentPageBookmarkList changes.
                return _reader.IsLaunchfromLibrary && _reader.CurrentPageBookmarkList.Count == 0;
            }
        }
        #endregion

        #region Left Panel

        public bool IsNavPanelVisible
        {
            get
            {
                return _isNavPanelVisible;
            }
            // Stores the value, saves it to the window settings, and notifies the two properties
            // derived from it.
            set
            {
                _isNavPanelVisible = value;
                ConfigurableWindowSettings.Instance.ShowReadingLeftPanel = value;
                OnPropertyChanged("IsNavPanelVisible");
                OnPropertyChanged("NavPanelVisibility");
                OnPropertyChanged("ShowHideNavigationPanelHeader");
            }
        }

        public Visibility NavPanelVisibility
        {
            get
            {
                if (IsNavPanelVisible)
                {
                    return Visibility.Visible;
                }
                else
                {
                    // Hidden rather than Collapsed, so the panel keeps its layout space while
                    // invisible.
                    return Visibility.Hidden;
                }
            }
            set { }
        }

        public string ShowHideNavigationPanelHeader
        {
            get
            {
                if (IsNavPanelVisible)
                {
                    return LocalResources.ReadingViewRes.STR_MENUITEM_HIDENAVPANEL;
                }
                else
                {
                    return LocalResources.ReadingViewRes.STR_MENUITEM_SHOWNAVPANEL;
                }

            }
            set { }
        }

        public bool IsNavPanelAutoHide
        {
            get
            {
                return _isNavPanelAutoHide;
            }
            set
            {
                _isNavPanelAutoHide = value;
                ConfigurableWindowSettings.Instance.HideTOCAfterUse = value;
                OnPropertyChanged("IsNavPanelAutoHide");
            }
        }

        #endregion

        #region Full Screen

        public bool IsFullScreen
        {
            get
            {
                return FullScreenHelper.IsFullScreen;
            }
            set { }
        }

        public Visibility TitlePanelVisibility
        {
            get
            {
                // The title panel shows only in full screen, where it is Visible; otherwise it is
                // Collapsed.
                if (FullScreenHelper.IsFullScreen)
                {
                    return Visibility.Visible;
                }
                else return Visibility.Collapsed;
            }
            set { }
        }

        /// <summary>
        /// Called by both full-screen event handlers and by Init, because both properties read
        /// FullScreenHelper directly.
        /// </summary>
        private void RefreshFullScreenStatus()
        {
            OnPropertyChanged("IsFullScreen");
            OnPropertyChanged("TitlePanelVisibility");
        }

        void FullScreenHelper_OnExitFullScreen(object sender, EventArgs e)
        {
            RefreshFullScreenStatus();
        }

        void FullScreenHelper_OnEnterFullScreen(object sender, EventArgs e)
        {
            RefreshFullScreenStatus();
        }

        #endregion

        #region Book Mark

        public bool IsBookmarkSidePanelAutoHide
        {
            get
            {
                return _isBookmarkSidePanelAutoHide;
            }
            set
            {
                _isBookmarkSidePanelAutoHide = value;
                ConfigurableWindowSettings.Instance.HideBookmarkAfterUse = value;
                OnPropertyChanged("IsBookmarkSidePanelAutoHide");
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Maps ReaderVO property names to the view-model properties derived from them. "ZoomMode"
        /// and "Zoom" both refresh every zoom check-mark, and any other name is ignored.
        /// </summary>
        private void readerVOPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Status":
                    OnPropertyChanged("IsReadBtnChecked");
                    break;

                case "PagingMode":
                    OnPropertyChanged("NavPanelHeight");
                    OnPropertyChanged("IsSinglePageChecked");
                    OnPropertyChanged("IsSinglePageContinueChecked");
                    break;

                case "ZoomMode":
                case "Zoom":
                    OnPropertyChanged("IsFitPageChecked");
                    OnPropertyChanged("IsFitWidthChecked");
                    OnPropertyChanged("IsActualSizeChecked");
                    OnPropertyChanged("IsZoom1_5xChecked");
                    OnPropertyChanged("IsZoom2xChecked");
                    OnPropertyChanged("IsZoom4xChecked");
                    break;

                case "CurrentPageBookmarkList":
                    OnPropertyChanged("IsEnableAddBookmark");
                    break;
            }
        }

        /// <summary>
        /// Re-raises every paging and zoom check-mark at once, for callers that change PDF view
        /// settings outside the relayed ReaderVO notifications.
        /// </summary>
        public void UpdatePDFViewControlStatus()
        {
            OnPropertyChanged("IsSinglePageChecked");
            OnPropertyChanged("IsSinglePageContinueChecked");
            OnPropertyChanged("IsFitPageChecked");
            OnPropertyChanged("IsFitWidthChecked");
            OnPropertyChanged("IsActualSizeChecked");
            OnPropertyChanged("IsZoom1_5xChecked");
            OnPropertyChanged("IsZoom2xChecked");
            OnPropertyChanged("IsZoom4xChecked");
        }
        private void updateFontSizeControlStatus()
        {
            OnPropertyChanged("IsTextSizeSmallChecked");
            OnPropertyChanged("IsTextSizeMediumChecked");
            OnPropertyChanged("IsTextSizeLargeChecked");
            OnPropertyChanged("IsTextSizeELargeChecked");
            OnPropertyChanged("IsTextSizeULargeChecked");
        }

        private int m_mouseDownX;
        private int m_mouseDownY;

		/// <summary>
		/// In VIEW status only, forwards each event to the reader with its translated type, button
		/// and modifier. A down/up pair whose points differ by at most one pixel on each axis also
		/// produces a synthetic MOUSE_CLICK at the up point. For example, down at (100,50) and up
		/// at (101,49) gives dx -1 and dy 1, which is a click; an up at (103,50) gives dx -3, which
		/// is not.
		/// </summary>
		public void HandleMouseEvent(MouseEventArgs e, Point p, bool isMouseDown)
		{
            if (_reader != null && _reader.Status == READER_STATUS.VIEW)
            {
                MouseEventType type = getMouseEventType( e );
                ModifierFlags flags = getModifierFlag( e, isMouseDown );
                MouseButtonType btn = getMouseButtonType( e );
                _readerDataProxy.HandleMouseEvent(type, btn, flags, (int)p.X, (int)p.Y);
                // The down point is recorded after forwarding, so MOUSE_UP has something to
                // compare against. A MOUSE_UP with no earlier down compares against the last
                // stored point, which starts at (0,0).
                if (type == MouseEventType.MOUSE_DOWN)
                {
                    m_mouseDownX = (int)p.X;
                    m_mouseDownY = (int)p.Y;
                }
                if (type == MouseEventType.MOUSE_UP)
                {
                    int dx = m_mouseDownX - (int)p.X;
                    int dy = m_mouseDownY - (int)p.Y;
                    if (dx >= -1 && dx <= 1 && dy >= -1 && dy <= 1)
                    {
                        _readerDataProxy.HandleMouseEvent(MouseEventType.MOUSE_CLICK, btn, flags, (int)p.X, (int)p.Y);
                    }
                }

	       } //eof if status = view

		}
		/// <summary>
		/// 
		///  MouseEventType
		///    MOUSE_DOWN, MOUSE_MOVE, MOUSE_UP, MOUSE_CLICK, MOUSE_DBLCLICK, MOUSE_ENTER, MOUSE_EXIT
		/// 
		///  MouseButtonType
		///    RIGHT, LEFT, MIDDLE
		///  
		///  ModifierFlags
		///    MF_NULL, MF_LEFT, MF_RIGHT, MF_MIDDLE, MF_CTRL, MF_SHIFT, MF_ALT, MF_WINDOWS
		///  
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		private ModifierFlags getModifierFlag( MouseEventArgs e, bool isMouseDown )
		{
			// A button flag is set only on mouse-down, with left checked before middle and then
			// right. A single held modifier then replaces any button flag. Because the modifier
			// check uses equality, combinations such as Ctrl+Shift match none of the cases and
			// leave the button flag.
			ModifierFlags ret = ModifierFlags.MF_NULL;
			if( e.LeftButton == MouseButtonState.Pressed && isMouseDown)   //note if you are not using "isMouseDown" for decision
				ret = ModifierFlags.MF_LEFT;                               // then you will have 3 mouse down events all trigger
			else if( e.MiddleButton == MouseButtonState.Pressed && isMouseDown) // only one is actually pressed, the other 2 is "lifted"
				ret =  ModifierFlags.MF_MIDDLE;                                 // hence double mouse down event in your RMSDK
			else if( e.RightButton == MouseButtonState.Pressed && isMouseDown)
					 ret =  ModifierFlags.MF_RIGHT;
			
			if( Keyboard.Modifiers == ModifierKeys.Control)
				ret =  ModifierFlags.MF_CTRL;
			else if( Keyboard.Modifiers == ModifierKeys.Shift )
					ret = ModifierFlags.MF_SHIFT;
			else if( Keyboard.Modifiers == ModifierKeys.Alt )
				ret =  ModifierFlags.MF_ALT;

			return ret;
		}

		/// <summary>
		/// 
		///  MouseEventType
		///    MOUSE_DOWN, MOUSE_MOVE, MOUSE_UP, MOUSE_CLICK, MOUSE_DBLCLICK, MOUSE_ENTER, MOUSE_EXIT
		///
		// 	 MouseButtonType
  	    //     RIGHT, LEFT, MIDDLE
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		private MouseButtonType getMouseButtonType( MouseEventArgs e )
		{
			// Defaults to LEFT. Non-button events such as moves, and the middle button, also
			// report LEFT; only a right-button change reports RIGHT.
			MouseButtonType ret = MouseButtonType.LEFT;
			// Check the event is MouseButtonEvent   
			if( e is MouseButtonEventArgs )   
			{   
				MouseButtonEventArgs mbea = e as MouseButtonEventArgs;  

				if( mbea.ChangedButton == MouseButton.Left )
					ret = MouseButtonType.LEFT;
				else if( mbea.ChangedButton == MouseButton.Right )
					ret =  MouseButtonType.RIGHT;
				else if( mbea.ChangedButton == MouseButton.Middle )
				{
				}
			}

			return ret;
		}

		/// <summary>
		/// A.5.4.Mouse Event Type Flag Decodification
		/// 
			//MOUSE_DOWN = 0, -- mouse button pushed
			//MOUSE_MOVE = 1, -- mouse moving on surface
			//MOUSE_UP = 2, -- mouse button released
			//MOUSE_CLICK = 3, -- mouse single click
			//MOUSE_DBLCLICK = 4, -- mouse double click
			//MOUSE_ENTER = 5, -- mouse enter in surface (not common in C clients)
			//MOUSE_EXIT = 6 -- mouse exit from surface (not common in C clients) 
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		private MouseEventType getMouseEventType( MouseEventArgs e )
		{
            // Routed events that match none of the listed events, such as wheel or double-click,
            // are reported as MOUSE_MOVE.
            MouseEventType ret = MouseEventType.MOUSE_MOVE;

            if (e.RoutedEvent == System.Windows.Input.Mouse.MouseDownEvent
                || e.RoutedEvent == UIElement.MouseDownEvent
                || e.RoutedEvent == UIElement.MouseLeftButtonDownEvent
                || e.RoutedEvent == UIElement.MouseRightButtonDownEvent)
                ret = MouseEventType.MOUSE_DOWN;
            else if (e.RoutedEvent == System.Windows.Input.Mouse.MouseEnterEvent
                || e.RoutedEvent == UIElement.MouseEnterEvent)
                ret = MouseEventType.MOUSE_ENTER;
            else if (e.RoutedEvent == System.Windows.Input.Mouse.MouseLeaveEvent
                || e.RoutedEvent == UIElement.MouseLeaveEvent)
                ret = MouseEventType.MOUSE_EXIT;
            else if (e.RoutedEvent == System.Windows.Input.Mouse.MouseMoveEvent
                || e.RoutedEvent == UIElement.MouseMoveEvent)
                ret = MouseEventType.MOUSE_MOVE;
            else if (e.RoutedEvent == System.Windows.Input.Mouse.MouseUpEvent
                || e.RoutedEvent == UIElement.MouseLeftButtonUpEvent
                || e.RoutedEvent == UIElement.MouseRightButtonUpEvent)
                ret = MouseEventType.MOUSE_UP;

			return ret;
		}
        #endregion

        #region Copy and highlights in page

        /*
         * Text highlight and text copy only works in the current page,e.g. highlight text in page 1
         * and then switch to page 2, you cannot copy content of page 1
         */
        public bool IsTextsInCurrentPageSelected
        {
            get
            {
                // Only the first selection highlight, index 0, is tested against the visible
                // screen range; no selection returns false at once.
                int count = RMSDK_API.reader_getHighlightCount(reader_handle, HIGHLIGHT_TYPE.HT_SELECTION);

                if (count <= 0)
                {
                    return false;
                }

                IntPtr startLocation = RMSDK_API.reader_getScreenBeginning(reader_handle);
                IntPtr endLocation = RMSDK_API.reader_getScreenEnd(reader_handle);

                IntPtr selectionStart = IntPtr.Zero;
                IntPtr selectionEnd = IntPtr.Zero;
                RMSDK_API.reader_getHighlightRange(reader_handle, HIGHLIGHT_TYPE.HT_SELECTION, 0, ref selectionStart, ref selectionEnd);

                RangeVO pageRange = new RangeVO();
                pageRange.StartLocation = startLocation;
                pageRange.EndLocation = endLocation;

                RangeVO selectionRange = new RangeVO();
                selectionRange.StartLocation = selectionStart;
                selectionRange.EndLocation = selectionEnd;

                // A selection that overlaps the screen still counts as unselected when its text is
                // null or empty.
                bool isSelected = IsRangeIntersected(selectionRange, pageRange);

                // The value of the currently selected highlight can be retrieved by using the reader_getRangeText API function.
                if (isSelected)
                {
                    string selection = getRangeText(selectionRange);
                    isSelected = (selection != null && !selection.Equals(""));
                }

                pageRange.Dispose();
                selectionRange.Dispose();

                // All four SDK locations are released on every path past the count check,
                // including when the selection doesn't intersect.
                RMSDK_API.location_release(startLocation);
                RMSDK_API.location_release(endLocation);
                RMSDK_API.location_release(selectionStart);
                RMSDK_API.location_release(selectionEnd);

                return isSelected;
            }
            set { }
        }

        /// <summary>
        /// Whether range1 and range2 intersect
        /// </summary>
        /// <param name="range1"></param>
        /// <param name="range2"></param>
        /// <returns></returns>
        private bool IsRangeIntersected(RangeVO range1, RangeVO range2)
        {
            // Any null range or zero location counts as no intersection.
            if (range1 != null && range1.StartLocation != IntPtr.Zero && range1.EndLocation != IntPtr.Zero
                && range2 != null && range2.StartLocation != IntPtr.Zero && range2.EndLocation != IntPtr.Zero)
            {
                RET_CODE ret = RET_CODE.FAILED;
                int result = 0;

                /* The differences between reader_getScreenBeginning and reader_getPageBeginning
                 * 
                 * reader_getScreenBeginning:Get first content location in current window  
                 * reader_getPageBeginning:Get first content location in page   
                 * 
                 * They are different. ScreenBeginning is the "start location of a section" + "offset that user scrolled" of the selection,
                 * but PageBeginning is the "start location of a section"
                 * For most cases they are same, but for the case: a section of a chapter spans multiple pages,
                 * then PageBeginning is the start position of that section, but ScreenBeginning is the positon after user scrolls
                 * the page. 
                 */

                // range1.EndLocation < range2.StartLocation, no intersection
                ret = RMSDK_API.location_compare(range1.EndLocation, range2.StartLocation, ref result);
                // Intersection needs range1's end strictly after range2's start and range2's end
                // strictly after range1's start. Ranges that only touch (compare result 0), or a
                // failed compare, count as not intersecting. The shared result variable is
                // overwritten by the second compare.
                bool intersectWithFirstPart = ret == RET_CODE.SUCCESS && result > 0;

                // range2.EndLocation < range1.StartLocation, no intersection
                ret = RMSDK_API.location_compare(range2.EndLocation, range1.StartLocation, ref result);
                bool intersectWithSecondPart = ret == RET_CODE.SUCCESS && result > 0;

                return intersectWithFirstPart && intersectWithSecondPart;
            }
            return false;
        }

        /// <summary>
        /// Get the text in range
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        private string getRangeText(RangeVO range)
        {
            if (range != null && range.StartLocation != IntPtr.Zero && range.EndLocation != IntPtr.Zero)
            {
                // Tries a 256-byte buffer first. If the reported size is larger, it allocates
                // exactly that size and asks once more.
                byte[] buffer = new byte[256];
                uint size = (uint)buffer.Length;
                RET_CODE ret = RMSDK_API.reader_getRangeText(reader_handle, range.StartLocation, range.EndLocation, buffer, ref size);

                if (size > buffer.Length)
                {
                    buffer = new byte[size];
                    ret = RMSDK_API.reader_getRangeText(reader_handle, range.StartLocation, range.EndLocation, buffer, ref size);
                }

                if (ret == RET_CODE.SUCCESS)
                {
                    //The size field is set to the actual size of content while the return code is success
                    return Encoding.UTF8.GetString(buffer, 0, (int)size - 1);
                }
            }

            return null;
        }

        #endregion

        #region Copy

        /// <summary>
        /// Whether the CopyCommand is allowed.
        /// </summary>
        public bool IsCopyAllowed
        {
            get
            {
                // Needs both a visible non-empty selection and excerpt permission for the current
                // reader.
                return IsTextsInCurrentPageSelected && PermissionEnforceHelper.IsExcerptAllowed(_reader);
            }
        }

        /// <summary>
        /// Copy the text of selection to clipboard.
        /// </summary>
        public void CopyText()
        {
            // Starts as SUCCESS, so a book without permissions copies freely. Otherwise one
            // excerpt unit is consumed before copying, and a failed consume copies nothing.
            RET_CODE ret = RET_CODE.SUCCESS;

            if (_reader.CurrentBook.getPermissions() != null)
            {
                ExcerptPermissionVO excerptPermission = _reader.CurrentBook.getPermissions().ExcerptPermission;
                ret = PermissionEnforceHelper.consume(_reader, excerptPermission, 1);
            }

            if (ret == RET_CODE.SUCCESS)
            {
                string text = getSelectionText();

                // Null or empty text leaves the clipboard untouched.
                if (text != null && text != "")
                {
                    System.Windows.Clipboard.SetText(text);
                }
            }
        }

        /// <summary>
        /// Get the text of user's selection.
        /// </summary>
        /// <returns></returns>
        private string getSelectionText()
        {
            // Takes the first selection highlight and reads its text through GetMutableString.
            // Both locations are released once the text has been read.
            var readerHandle = _reader.Handle;
            int count = RMSDK_API.reader_getHighlightCount(readerHandle, HIGHLIGHT_TYPE.HT_SELECTION);

            if (count > 0)
            {
                IntPtr begin = IntPtr.Zero;
                IntPtr end = IntPtr.Zero;
                RMSDK_API.reader_getHighlightRange(readerHandle, HIGHLIGHT_TYPE.HT_SELECTION, 0, ref begin, ref end);

                string text = ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
                {
                    RMSDK_API.reader_getRangeText(readerHandle, begin, end, buffer, ref size);
                });
                RMSDK_API.location_release(begin);
                RMSDK_API.location_release(end);

                return text;
            }

            return null;
        }

        #endregion
	}
	#endregion
}
