/*
 * Hosts the reading screen for one open PDF or EPUB book. The constructor creates a
 * ReadingViewModel, binds the keyboard gestures that suit the book type, subscribes to the shared
 * reader data proxy, the high-contrast detector and the content renderer's mouse events, and
 * builds the table-of-contents tree from RMSDK_API handles. Most members are routed-command
 * CanExecute/Executed pairs that forward to the view model, the data proxy, the navigation and
 * search panels or the speaker view. The content area's InitCompleted event starts view-model and
 * panel initialisation. Closing runs through requestToClose, which unsubscribes handlers, releases
 * TOC handles and waits for the view model's BookClosed event before bookClosed disposes child
 * controls and raises this view's own BookClosed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using DE.Model;
using DE.Model.Utils;
using DE.Model.VO;
using DE.Model.Events;
using DE.ViewModel;
using DE.View.Utils;
using DE.View.Dialogs;
using DE.Utils;
using CursorType = DE.Model.Utils.CursorType;

namespace DE.View
{
    public partial class ReadingView : UserControl
    {
        /// <summary>
        /// Resource keys of the four ControlTemplates that UpdatePDFOptionIcon swaps onto the
        /// PDFOptions button: fit page, actual size, fit width, and one shared template for every
        /// other zoom.
        /// </summary>
        const string PDFOPTIONTEMPLATE_PDFSingleFitPage = "PDFSingleFitPage";
        const string PDFOPTIONTEMPLATE_PDFSingleContActualSize = "PDFSingleContActualSize";
        const string PDFOPTIONTEMPLATE_PDFSingleContFitWidth = "PDFSingleContFitWidth";
        const string PDFOPTIONTEMPLATE_PDFSingleContZoom = "PDFSingleContZoom";
        /// <summary>
        /// Raised from bookClosed after the content area, search panel and bookmark list are
        /// disposed, with this view as sender and null event args.
        /// </summary>
        public event EventHandler<CancelEventArgs> BookClosed;        

        #region Private Fields
        /// <summary>
        /// Pixel widths for the nav panel layout. ZERO collapses the panel and its splitter, MIN
        /// and MAX bound the panel, and CONTENTVIEW_WIDTH_MIN is the content width held back when
        /// UpdateNavPanelMaxWidth computes the panel's maximum.
        /// </summary>
        readonly GridLength NAVPANEL_WIDTH_ZERO = new GridLength(0, GridUnitType.Pixel);
        readonly GridLength NAVPANEL_WIDTH_MIN = new GridLength(300, GridUnitType.Pixel);  //300 pixel
        readonly GridLength NAVPANEL_WIDTH_MAX = new GridLength(500, GridUnitType.Pixel); //500 pixel
        readonly GridLength NAVPANELSPLITTER_WIDTH_DEFAULT = new GridLength(6, GridUnitType.Pixel); //6 pixel
        readonly GridLength CONTENTVIEW_WIDTH_MIN = new GridLength(300, GridUnitType.Pixel); //300 pixel
        /// <summary>
        /// Remembered nav panel width. It holds the last visible width while the panel is hidden so
        /// showNavPanel can restore it, and it is written to settings on close; a value of 0 or
        /// less makes showNavPanel fall back to getDefaultNavPanelWidth.
        /// </summary>
        GridLength _navPanelWidth = new GridLength(0, GridUnitType.Pixel);

        /// <summary>
        /// Created in the constructor and set to null at the end of bookClosed, once the close has
        /// finished.
        /// </summary>
        DE.ViewModel.ReadingViewModel _viewModel;
        /// <summary>
        /// Non-null only while a speaker is open: set in StartSpeaker_Executed and cleared in
        /// speakerViewClosed and bookClosed. Every speaker command's CanExecute starts from this
        /// null check.
        /// </summary>
        SpeakerView _speakerView;

        /// <summary>
        /// Shared reader state taken from the MainDataProxy singleton. The view reads ReaderVO
        /// (zoom, book type, bookmarks, launch source) from it and sends zoom, paging, bookmark and
        /// navigation requests to it.
        /// </summary>
        ReaderDataProxy _readerDataProxy = MainDataProxy.Instance.MainReaderDataProxy;
        /// <summary>
        /// The six zoom steps used by the zoom commands. updateZoomOrder refreshes the two fit
        /// entries and sorts by value, so positions shift; named commands look entries up with
        /// FindReaderZoomByName, and only the zoom-in/out stepping uses indexes, always right after
        /// a sort.
        /// </summary>
        List<ReaderZoom> zoomList = new List<ReaderZoom>();
        HighContrastDetector _highContrastDetector = HighContrastDetector.Instance;
        /// <summary>
        /// Root TOC handle from RMSDK_API.reader_getRootTOCItem, kept so releaseToc can release it;
        /// it stays IntPtr.Zero when the reader returns no TOC.
        /// </summary>
        IntPtr tocRootItem = IntPtr.Zero;
        /// <summary>
        /// Nav panel tab last chosen, either tocTab or bookMarkTab; UpdateHighContrast selects it
        /// again after swapping the resource dictionary.
        /// </summary>
        TabItem selectedNavPanelItem = null;
        /// <summary>
        /// Set once by requestToClose so its teardown runs a single time; nothing in this class
        /// sets it back to false.
        /// </summary>
        bool isClosing = false;
  
        /// <summary>
        /// Left-button state passed with every HandleMouseEvent call: true after a left press on
        /// the renderer, false after a left release on it.
        /// </summary>
        bool IsMouseDown = false;
        /// <summary>
        /// Last pointer position forwarded on move, in whole pixels, used by ContentArea_MouseMove
        /// to throttle moves; both start at 0.
        /// </summary>
        int m_mouseMoveX = 0;
        int m_mouseMoveY = 0;

        GridLength NavPanelWidth
        {
            get { return _navPanelWidth; }
            set { _navPanelWidth = value; }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Builds the view for one book. Order matters: InitializeComponent must come before any
        /// named element is touched, and _viewModel must exist before UpdatePDFOptionIcon and
        /// initNavPanel, which read ViewModel.
        /// </summary>
        public ReadingView(BookRecordVO book, MenuItem m) 
        {
            // Creates the named XAML elements (RedBookmarkFlag, ContentArea, FontSizeSelector and
            // the rest), so it has to run before any of them is used.
            InitializeComponent();
            this.RedBookmarkFlag.BackgroundNormal = DE.Model.Resources.DEResources.BookmarkFlag_Normal;
            this.RedBookmarkFlag.BackgroundOver = DE.Model.Resources.DEResources.BookmarkFlag_Over;
            this.RedBookmarkFlag.BackgroundPress = DE.Model.Resources.DEResources.BookmarkFlag_Over;

            // Content_OnInitCompleted calls _viewModel.Init, so it relies on the view model
            // created just below.
            ContentArea.InitCompleted += new EventHandler(Content_OnInitCompleted);

            _viewModel = new ReadingViewModel(book);

            // The passed menu item gets the same view model as its DataContext, so its bindings
            // and this view's bindings resolve against one ReadingViewModel.
            this.DataContext = _viewModel;
            m.DataContext = _viewModel;

            //initializa ReaderZoom list
            zoomList.Add(new ReaderZoom(ZOOM_NAME.ONE, 1.0 * _readerDataProxy.ReaderVO.PixelsPerUnit_X, ZOOM_MODE.FIT_ZOOM));
            // Fixed steps scale ReaderVO.PixelsPerUnit_X by their factor; with PixelsPerUnit_X at
            // 1.25 the steps are 1.25, 1.875, 2.5 and 5.0.
            zoomList.Add(new ReaderZoom(ZOOM_NAME.ONE_POINT_FIVE, 1.5 * _readerDataProxy.ReaderVO.PixelsPerUnit_X, ZOOM_MODE.FIT_ZOOM));
            zoomList.Add(new ReaderZoom(ZOOM_NAME.TWO, 2.0 * _readerDataProxy.ReaderVO.PixelsPerUnit_X, ZOOM_MODE.FIT_ZOOM));
            zoomList.Add(new ReaderZoom(ZOOM_NAME.FOUR, 4.0 * _readerDataProxy.ReaderVO.PixelsPerUnit_X, ZOOM_MODE.FIT_ZOOM));
            // Both fit entries start at 0 and get their real values from ReaderVO.ZoomForFitPage
            // and ZoomForFitWidth each time updateZoomOrder or a fit command runs.
            zoomList.Add(new ReaderZoom(ZOOM_NAME.FIT_PAGE, 0.0, ZOOM_MODE.FIT_PAGE));
            zoomList.Add(new ReaderZoom(ZOOM_NAME.FIT_WIDTH, 0, ZOOM_MODE.FIT_WIDTH));


            // Ctrl with plus or minus, on the main keys or the keypad, drives zoom for PDF and
            // font size for EPUB; the other pair's gestures are cleared so each key goes to one
            // command only.
            if (book.Type.Equals(RECORD_TYPE.PDF)) //only either option for PDF file
            {
                Commands.IncFontSize.InputGestures.Clear();
                Commands.DecFontSize.InputGestures.Clear();
                Commands.ZoomIn.InputGestures.Add(new KeyGesture(Key.Add, ModifierKeys.Control));
                Commands.ZoomIn.InputGestures.Add(new KeyGesture(Key.OemPlus, ModifierKeys.Control));
                Commands.ZoomOut.InputGestures.Add(new KeyGesture(Key.Subtract, ModifierKeys.Control));
                Commands.ZoomOut.InputGestures.Add(new KeyGesture(Key.OemMinus, ModifierKeys.Control));

                // Only PDF views watch ReaderVO changes, to swap the option icon when Zoom or
                // ZoomMode changes. requestToClose removes this handler for both book types, and
                // in C# removing a handler that was never added does nothing.
                this._readerDataProxy.ReaderVO.PropertyChanged += new PropertyChangedEventHandler(readerVOPropertyChanged);
                UpdatePDFOptionIcon();
                // Disabling the selector and setting its width to 0 hides it without taking layout
                // space; the EPUB branch does the same to PDFOptions.
                this.FontSizeSelector.IsEnabled = false;
                this.FontSizeSelector.Width = 0;
            }
            else if (book.Type.Equals(RECORD_TYPE.EPUB))  //only either option for epub
            {
                Commands.ZoomIn.InputGestures.Clear();
                Commands.ZoomOut.InputGestures.Clear();
                Commands.IncFontSize.InputGestures.Add(new KeyGesture(Key.Add, ModifierKeys.Control));
                Commands.IncFontSize.InputGestures.Add(new KeyGesture(Key.OemPlus, ModifierKeys.Control));
                Commands.DecFontSize.InputGestures.Add(new KeyGesture(Key.Subtract, ModifierKeys.Control));
                Commands.DecFontSize.InputGestures.Add(new KeyGesture(Key.OemMinus, ModifierKeys.Control));

                this.PDFOptions.IsEnabled = false;
                this.PDFOptions.Width = 0;
            }

            // Applies the current theme dictionary now, and again each time the detector reports a
            // change.
            UpdateHighContrast();
            _highContrastDetector.HighContrastStatusChanged += new EventHandler<HighContrastEventArgs>(HighContrastChanged);

            // These two subscriptions and the high-contrast one are removed in requestToClose.
            _readerDataProxy.CursorChanged += new EventHandler<CursorEventArgs>(CursorChanged);
            _readerDataProxy.ScreenPositionChanged += new EventHandler(Reader_ScreenPositionChanged);

            // The handlers sit on ContentRenderer, the inner rendering element, so every reported
            // position is in its coordinates; requestToClose removes all five.
            ContentArea.ContentRenderer.MouseLeftButtonDown += new MouseButtonEventHandler(ContentArea_MouseDown);
            ContentArea.ContentRenderer.MouseLeftButtonUp += new MouseButtonEventHandler(ContentArea_MouseUp);
            ContentArea.ContentRenderer.MouseMove += new MouseEventHandler(ContentArea_MouseMove);
            ContentArea.ContentRenderer.MouseLeave += new MouseEventHandler(ContentArea_MouseLeave);
            ContentArea.ContentRenderer.MouseEnter += new MouseEventHandler(ContentArea_MouseEnter);

            // Without a library launch, bookmarks are unavailable: the bookmark switch is disabled
            // here, initNavPanel selects the TOC tab, and the add-bookmark, highlight and note
            // commands report CanExecute false.
            if (!_readerDataProxy.ReaderVO.IsLaunchfromLibrary)
            {
                BookmarkPanelSwitch.IsEnabled = false;
            }
            // initNavPanel reads ViewModel.IsNavPanelVisible and builds the TOC from
            // _viewModel.reader_handle, so it must run after the view model exists.
            initNavPanel();
            // The toolbar for books opened outside the library gets a 50-pixel column; for library
            // books the column collapses to 0 and the toolbar is hidden.
            if (_readerDataProxy.ReaderVO.IsLaunchfromLibrary)
            {
                NotInLibraryToolBarColumn.Width = new GridLength(0);
                NotInLibraryToolBar.Visibility = Visibility.Hidden;
            }
            else
            {
                NotInLibraryToolBarColumn.Width = new GridLength(50);
                NotInLibraryToolBar.Visibility = Visibility.Visible;
            }
        }

       /// <summary>
       /// Caps the nav panel so the content keeps CONTENTVIEW_WIDTH_MIN (300) pixels, never
       /// allowing more than 500. A main window 700 wide gives min(400, 500) = 400; one 1200 wide
       /// gives 500.
       /// </summary>
       public void UpdateNavPanelMaxWidth()
        {
            if (null != NavPanelColumn)
            {
                NavPanelColumn.MaxWidth = Math.Min(MainWindow.Instance.Width - this.CONTENTVIEW_WIDTH_MIN.Value, NAVPANEL_WIDTH_MAX.Value);
            }
        }

        /// <summary>
        /// Only Zoom and ZoomMode changes refresh the PDF option icon; every other property name is
        /// ignored.
        /// </summary>
        private void readerVOPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ZoomMode":
                case "Zoom":
                    UpdatePDFOptionIcon();
                    break;
            }
        }

        /// <summary>
        /// Maps the reader engine's cursor type to a WPF cursor on the content renderer.
        /// CT_PROGRESS, CT_COL_RESIZE, CT_ROW_RESIZE and CT_CELL leave the current cursor
        /// unchanged, and any type not listed falls back to the arrow.
        /// </summary>
        private void CursorChanged(Object sender, CursorEventArgs e)
        {
            switch (e.cType)
            {
                case CursorType.CT_NONE:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.None;
                        break;
                    }
                case CursorType.CT_CROSSHAIR:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.Cross;
                        break;
                    }
                case CursorType.CT_WAIT:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.Wait;
                        break;
                    }
                case CursorType.CT_PROGRESS:
                    {
                        break;
                    }
                case CursorType.CT_POINTER:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.Hand;
                        break;
                    }
                case CursorType.CT_TEXT:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.IBeam;
                        break;
                    }
                case CursorType.CT_VERTICAL_TEXT:
                    {
                        // Takes the Cursor of the TextBlock stored under the CursorGrab key in the
                        // current theme dictionary; the cast requires that resource to be a
                        // TextBlock.
                        this.ContentArea.ContentRenderer.Cursor = ((TextBlock)this.Resources["CursorGrab"]).Cursor;
                        break;
                    }
                case CursorType.CT_MOVE:
                case CursorType.CT_ALL_SCROLL:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.ScrollAll;
                        break;
                    }

                // East, west and east-west resizing all map to the horizontal scroll cursor, just
                // as the north and south cases below share SizeNS.
                case CursorType.CT_E_RESIZE:
                case CursorType.CT_EW_RESIZE:
                case CursorType.CT_W_RESIZE:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.ScrollWE;
                        break;
                    }

                case CursorType.CT_COL_RESIZE:
                    {
                        break;
                    }
                case CursorType.CT_N_RESIZE:
                case CursorType.CT_NS_RESIZE:
                case CursorType.CT_S_RESIZE:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.SizeNS;
                        break;
                    }
                case CursorType.CT_ROW_RESIZE:
                    {
                        break;
                    }
                case CursorType.CT_NE_RESIZE:
                case CursorType.CT_NESW_RESIZE:
                case CursorType.CT_SW_RESIZE:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.SizeNESW;
                        break;
                    }
                case CursorType.CT_NW_RESIZE:
                case CursorType.CT_NWSE_RESIZE:
                case CursorType.CT_SE_RESIZE:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.SizeNWSE;
                        break;
                    }
                case CursorType.CT_HELP:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.Help;
                        break;
                    }

                case CursorType.CT_NO_DROP:
                case CursorType.CT_NOT_ALLOWED:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.No;
                        break;
                    }
                case CursorType.CT_CELL:
                    {
                        break;
                    }
                default:
                    {
                        this.ContentArea.ContentRenderer.Cursor = Cursors.Arrow;
                        break;
                    }
            }
        }

        private void backBtn_Click(Object sender, RoutedEventArgs e)
        {
            requestToClose();
        }

        /// <summary>
        /// Public entry point for closing, also used by the back button. It disables the view,
        /// leaves full screen, unsubscribes handlers, releases TOC handles, stops the speaker,
        /// saves the nav width and asks the view model to close; final disposal waits for
        /// bookClosed.
        /// </summary>
        public void requestToClose()
        {
            // A second call during a close returns at once, so handlers are not removed twice and
            // the view model is not asked twice.
            if (this.isClosing)
                return;

            // Disabling the control stops user input and command handling during teardown.
            this.IsEnabled = false;
            this.isClosing = true;
            FullScreenHelper.ExitFullScreen();
            //unregister some events
            _highContrastDetector.HighContrastStatusChanged -= new EventHandler<HighContrastEventArgs>(HighContrastChanged);
            // Removing with a new delegate instance works because C# delegates compare equal when
            // their target and method match.
            _readerDataProxy.CursorChanged -= new EventHandler<CursorEventArgs>(CursorChanged);
            _readerDataProxy.ScreenPositionChanged -= new EventHandler(Reader_ScreenPositionChanged);

            this._readerDataProxy.ReaderVO.PropertyChanged -= new PropertyChangedEventHandler(readerVOPropertyChanged);
            ContentArea.ContentRenderer.MouseLeftButtonDown -= new MouseButtonEventHandler(ContentArea_MouseDown);
            ContentArea.ContentRenderer.MouseLeftButtonUp -= new MouseButtonEventHandler(ContentArea_MouseUp);
            ContentArea.ContentRenderer.MouseMove -= new MouseEventHandler(ContentArea_MouseMove);
            ContentArea.ContentRenderer.MouseLeave -= new MouseEventHandler(ContentArea_MouseLeave);
            ContentArea.ContentRenderer.MouseEnter -= new MouseEventHandler(ContentArea_MouseEnter);
           

            //release all toc items
            releaseToc();

            // The close can complete inside RequestToCloseBook and clear _speakerView, so the
            // speaker is stopped first.
            if (_speakerView != null)
            {
                _speakerView.Exit();
            }
            if (_viewModel != null)
            {
                // When the panel is visible, the live column width is saved, including any size
                // the user dragged with the splitter; when hidden, NavPanelWidth already holds the
                // width saved by hideNavPanel.
                if (_viewModel.IsNavPanelVisible)
                {
                    NavPanelWidth = NavPanelColumn.Width;
                }
                // Saved in pixels; initNavPanel reads it on the next open and treats 0 as no saved
                // width.
                ConfigurableWindowSettings.Instance.ReadingViewLeftColumnWidth = NavPanelWidth.Value;

                // Subscribed just before RequestToCloseBook so bookClosed runs once the view model
                // reports the book closed; bookClosed removes this subscription itself.
                _viewModel.BookClosed += new EventHandler<CancelEventArgs>(bookClosed);
                _viewModel.RequestToCloseBook();
            }
            
        }

        /// <summary>
        /// Completes the close: disposes the content area, search panel and bookmark list, unhooks
        /// itself, raises this view's BookClosed and then drops the view model and speaker
        /// references.
        /// </summary>
        private void bookClosed(object sender, CancelEventArgs e)
        {
            ContentArea.Dispose();
            this.SearchPanel.Dispose();
            this.TOCBookmarkList.Dispose();
            _viewModel.BookClosed -= new EventHandler<CancelEventArgs>(bookClosed);
            // An event with no subscribers is null, so it is raised only when someone is
            // listening.
            if (null != BookClosed)
            {
                BookClosed(this, null);
            }
            
            _viewModel = null;
            _speakerView = null;
        }


        /// <summary>
        /// Runs once the content area has finished initialising: focuses the renderer, then
        /// initialises the view model and navigation panel. The bookmark list is initialised only
        /// for library launches, matching the bookmark switch disabled in the constructor
        /// otherwise.
        /// </summary>
        private void Content_OnInitCompleted(Object sender, EventArgs e)
        {
            ContentArea.ContentRenderer.Focus();
            this._viewModel.Init();
            this.NavigationPanel.Init();
            if (_readerDataProxy.ReaderVO.IsLaunchfromLibrary)
            {
                this.TOCBookmarkList.Init();
            }
        }

        public DE.ViewModel.ReadingViewModel ViewModel
        {
            get { return _viewModel; }
        }

        #endregion

        #region Command Handler

        #region Go To

        private void ShowGoToPageWindow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// ShowDialog blocks until the window closes; the dialog gets no data from this view.
        /// </summary>
        private void ShowGoToPageWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GoToPageWindow dialog = new GoToPageWindow();
            dialog.ShowDialog();
        }

        #endregion

        #region Text Speaker

        private void StartSpeaker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only one speaker may be open at a time.
            e.CanExecute = this._speakerView == null;
        }

        /// <summary>
        /// Creates the speaker, hooks its close event, forwards this view's mouse moves to it and
        /// adds it to speakerArea; the content area and renderer stop taking focus while it is
        /// open. speakerViewClosed undoes each step.
        /// </summary>
        private void StartSpeaker_Executed(object sender, ExecutedRoutedEventArgs e)
        {
                this._speakerView = new SpeakerView();
                this._speakerView.speakerClosed += new EventHandler(speakerViewClosed);
                this.MouseMove += new MouseEventHandler(this._speakerView.Parent_MouseMove);
                speakerArea.Children.Add(this._speakerView);

            ContentArea.Focusable = false;
            ContentArea.ContentRenderer.Focusable = false;
        }

        /// <summary>
        /// Runs when the speaker raises speakerClosed; it undoes StartSpeaker_Executed and clears
        /// _speakerView so StartSpeaker becomes executable again.
        /// </summary>
        private void speakerViewClosed(object sender, EventArgs e)
        {
            this._speakerView.speakerClosed -= new EventHandler(speakerViewClosed);
            this.MouseMove -= new MouseEventHandler(this._speakerView.Parent_MouseMove);
            speakerArea.Children.Remove(this._speakerView);
            ContentArea.Focusable = true;
            ContentArea.ContentRenderer.Focusable = true;
            this._speakerView = null;
        }

        private void ExitSpeaker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._speakerView != null;
        }

        /// <summary>
        /// The remaining cleanup happens in speakerViewClosed when the speaker raises
        /// speakerClosed.
        /// </summary>
        private void ExitSpeaker_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this._speakerView != null)
            {
                this._speakerView.Exit();
            }
        }

        private void PlaySpeaker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Play and Pause both call PlayPauseResume; their CanExecute checks decide which one
            // is offered, Play when not playing and Pause when playing.
            e.CanExecute = _speakerView != null && this._speakerView.ViewModel != null && !this._speakerView.ViewModel.IsPlaying;
        }

        private void PlaySpeaker_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this._speakerView != null)
            {
                this._speakerView.PlayPauseResume();
            }
        }

        private void PauseSpeaker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _speakerView != null && this._speakerView.ViewModel != null && this._speakerView.ViewModel.IsPlaying;
        }

        private void PauseSpeaker_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this._speakerView != null)
            {
                this._speakerView.PlayPauseResume();
            }
        }

        private void IncSpeed_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Speed changes are offered only while the speaker is open and not playing; DecSpeed
            // uses the same rule.
            e.CanExecute = this._speakerView != null && this._speakerView.ViewModel != null && !this._speakerView.ViewModel.IsPlaying;
        }

        private void IncSpeed_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this._speakerView != null)
            {
                this._speakerView.IncSpeed();
            }
        }

        private void DecSpeed_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._speakerView != null && this._speakerView.ViewModel != null && !this._speakerView.ViewModel.IsPlaying;
        }

        private void DecSpeed_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this._speakerView != null)
            {
                this._speakerView.DecSpeed();
            }
        }

        #endregion


        #region For Reading Surpport/Setting

        private void SetFontSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Font size commands apply to EPUB only; PDF books use the zoom commands.
            e.CanExecute = IsEpub;
        }

        private void SetFontSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter must be a TEXT_SIZE value, because the unboxing cast fails on
            // anything else.
            TEXT_SIZE size = (TEXT_SIZE)e.Parameter;
            this.ViewModel.FontSize = size;
        }

        private void DecFontSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled at SMALL, the lower end; IncFontSize is disabled at ULTRA_LARGE, the upper
            // end.
            e.CanExecute = IsEpub && this.ViewModel.FontSize != TEXT_SIZE.SMALL;
        }

        private void DecFontSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TEXT_SIZE newValue = TextSizeUtil.getPrevious(this.ViewModel.FontSize);
            // An UNKNOWN result is ignored, leaving the size as it is; IncFontSize_Executed
            // handles getNext the same way.
            if (newValue != TEXT_SIZE.UNKNOWN)
            {
                this.ViewModel.FontSize = newValue;
            }
        }

        private void IncFontSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsEpub && this.ViewModel.FontSize != TEXT_SIZE.ULTRA_LARGE;
        }

        private void IncFontSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TEXT_SIZE newValue = TextSizeUtil.getNext(this.ViewModel.FontSize);
            if (newValue != TEXT_SIZE.UNKNOWN)
            {
                this.ViewModel.FontSize = newValue;
            }
        }

        private void ShowPageNumbers_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsEpub;
        }

        private void ShowPageNumbers_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles page number display on each run.
            this.ViewModel.IsPageNumberDisplay = !this.ViewModel.IsPageNumberDisplay;
        }

        private void GoToDocHome_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void GoToDocHome_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ViewModel.GoToDocHome();
        }

        private void GoToDocEnd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void GoToDocEnd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ViewModel.GoToDocEnd();
        }

        private void GoToPrevious_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Mirrors the navigation panel's button state so the keyboard command and the button
            // agree; GoToNext does the same with NextBtn.
            e.CanExecute = this.NavigationPanel.PrevBtn.IsEnabled;
        }

        private void GoToPrevious_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.NavigationPanel.PrevScreen();
        }

        private void GoToNext_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.NavigationPanel.NextBtn.IsEnabled;
        }

        private void GoToNext_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.NavigationPanel.NextScreen();
        }

        private void ScrollUpScrollBar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ScrollUpScrollBar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Scroll commands are always enabled and passed straight to the content area's
            // handlers.
            this.ContentArea.ScrollUpCommandHandler();
        }

        private void ScrollDownScrollBar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ScrollDownScrollBar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ContentArea.ScrollDownCommandHandler();
        }

        private void ScrollLeftScrollBar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ScrollLeftScrollBar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ContentArea.ScrollLeftCommandHandler();
        }

        private void ScrollRightScrollBar_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ScrollRightScrollBar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ContentArea.ScrollRightCommandHandler();
        }


        #endregion

        #region For Search

        private void Search_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

        }

        private void Search_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Puts keyboard focus into the search box.
            this.SearchPanel.FocusSearch();
        }

        private void SearchForward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.SearchPanel.SearchForwardBtn.IsEnabled;
        }

        private void SearchForward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Focus returns to the page only when Search returns true; otherwise it stays where it
            // was. SearchBackward follows the same rule.
            if (this.SearchPanel.Search(true))
            {
                this.ContentArea.ContentRenderer.Focus();
            }
        }

        private void SearchBackward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.SearchPanel.SearchBackwardBtn.IsEnabled;
        }

        private void SearchBackward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.SearchPanel.Search(false))
            {
                this.ContentArea.ContentRenderer.Focus();
            }
        }

        #endregion

        #region For PDF&EPub
        private void ShowLinkList_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The link list is offered only for EPUB books.
            e.CanExecute = _readerDataProxy.ReaderVO.CurrentBook.Type == RECORD_TYPE.EPUB;
        }

        private void ShowLinkList_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            LinkListDialog dialog = new LinkListDialog();
            dialog.ShowDialog();
        }

        private void ZoomToFitPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsPDF;
        }

        /// <summary>
        /// Refreshes the FIT_PAGE entry from ReaderVO.ZoomForFitPage before applying it, then has
        /// the view model update its PDF control state; ZoomToFitWidth does the same with the width
        /// value.
        /// </summary>
        private void ZoomToFitPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //refresh FIT PAGE value
            ReaderZoom zoomFitPage = this.FindReaderZoomByName(ZOOM_NAME.FIT_PAGE);
            zoomFitPage.Value = _readerDataProxy.ReaderVO.ZoomForFitPage.Value;

            _readerDataProxy.SetZoom(zoomFitPage);

            _viewModel.UpdatePDFViewControlStatus();
        }

        private void ZoomToFitWidth_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsPDF;
        }

        private void ZoomToFitWidth_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //refresh FIT WIDTH value
            ReaderZoom zoomFitWidth = this.FindReaderZoomByName(ZOOM_NAME.FIT_WIDTH);
            zoomFitWidth.Value = _readerDataProxy.ReaderVO.ZoomForFitWidth.Value;

            _readerDataProxy.SetZoom(zoomFitWidth);

            _viewModel.UpdatePDFViewControlStatus();
        }

        private void ZoomToActualSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsPDF;
        }

        private void ZoomToActualSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // ZOOM_NAME.ONE is the 1.0 step, PixelsPerUnit_X times one.
            _readerDataProxy.SetZoom(this.FindReaderZoomByName(ZOOM_NAME.ONE));

            _viewModel.UpdatePDFViewControlStatus();
        }

        private void ZoomToSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsPDF;
        }

        private void ZoomToSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a ZOOM_NAME; FindReaderZoomByName returns null for a name not
            // in zoomList, and that result is passed to SetZoom as is.
            _readerDataProxy.SetZoom(this.FindReaderZoomByName((ZOOM_NAME)e.Parameter));

            _viewModel.UpdatePDFViewControlStatus();
        }

        /// <summary>
        /// Zoom in is disabled when the current zoom exactly equals the largest value after
        /// sorting, which may be a fit entry. With fit page 0.8, fit width 4.5 and PixelsPerUnit_X
        /// 1, the order is 0.8, 1, 1.5, 2, 4, 4.5, so it is disabled only at 4.5.
        /// </summary>
        private void ZoomIn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsPDF)
            {
                e.CanExecute = false;
            }
            else
            {
                // This refreshes and resorts zoomList on each WPF requery, not just when a zoom
                // command runs.
                updateZoomOrder();
                if (_readerDataProxy.ReaderVO.Zoom == zoomList[zoomList.Count - 1].Value)
                {
                    e.CanExecute = false;
                }
                else
                    e.CanExecute = true;
            }
        }

        private void ZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            updateZoomOrder();
            double currZoomValue = _readerDataProxy.ReaderVO.Zoom;

            // Walks the ascending list to the first step strictly above the current zoom. With the
            // order 0.8, 1, 1.5, 2, 4, 4.5 and a current zoom of 1.2, it picks 1.5; at or above
            // 4.5 nothing changes. The bound 6 matches the six entries added in the constructor.
            for (int index = 0; index < 6; index++)
            {
                if (currZoomValue < zoomList[index].Value)
                {
                    _readerDataProxy.SetZoom(zoomList[index]);
                    return;
                }
            }
        }

        private void ZoomOut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!this.IsPDF)
            {
                e.CanExecute = false;
            }
            else
            {
                updateZoomOrder();
                // Disabled only when the current zoom exactly equals the smallest sorted value.
                if (_readerDataProxy.ReaderVO.Zoom == zoomList[0].Value)
                {
                    e.CanExecute = false;
                }
                else
                    e.CanExecute = true;
            }
        }

        private void ZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            updateZoomOrder();
            double currZoomValue = _readerDataProxy.ReaderVO.Zoom;
            // Reversing puts the largest step first, so the loop picks the largest step strictly
            // below the current zoom: at 1.2 in the order above it picks 1. The list stays
            // reversed until the next updateZoomOrder sort, and each index-based use here sorts
            // first.
            zoomList.Reverse();
            for (int index = 0; index < 6; index++)
            {
                if (currZoomValue > zoomList[index].Value)
                {
                    _readerDataProxy.SetZoom(zoomList[index]);
                    return;
                }
            }
        }

        private void DisplaySinglePage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paging modes are kept for PDF only; both paging commands share this check.
            e.CanExecute = this.IsPDF;
        }

        private void DisplaySinglePage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Hard pages show one page at a time; the continuous command below sets scroll pages.
            _readerDataProxy.SetPagingMode(PAGING_MODE.PM_HARD_PAGES);
        }

        private void DisplaySinglePageContinue_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _readerDataProxy.SetPagingMode(PAGING_MODE.PM_SCROLL_PAGES);
        }

        /// <summary>
        /// Picks the template for the first true flag, in the order actual size, fit page, fit
        /// width; any other zoom, such as 1.5, 2, 4 or a stepped value, gets the generic zoom
        /// template.
        /// </summary>
        private void UpdatePDFOptionIcon()
        {
            if (this.ViewModel.IsActualSizeChecked)
            {
                this.PDFOptions.Template = (ControlTemplate)this.Resources[PDFOPTIONTEMPLATE_PDFSingleContActualSize];
            }
            else if (this.ViewModel.IsFitPageChecked)
            {
                this.PDFOptions.Template = (ControlTemplate)this.Resources[PDFOPTIONTEMPLATE_PDFSingleFitPage];
            }
            else if (this.ViewModel.IsFitWidthChecked)
            {
                this.PDFOptions.Template = (ControlTemplate)this.Resources[PDFOPTIONTEMPLATE_PDFSingleContFitWidth];
            }
            else
            {
                this.PDFOptions.Template = (ControlTemplate)this.Resources[PDFOPTIONTEMPLATE_PDFSingleContZoom];
            }
        }

        private void FitPage_Checked(object sender, RoutedEventArgs e)
        {
            // These menu Checked handlers repeat the zoom commands, and the IsPDF guard leaves
            // EPUB books unchanged.
            if (this.IsPDF)
            {
                //refresh FIT PAGE value
                ReaderZoom zoomFitPage = this.FindReaderZoomByName(ZOOM_NAME.FIT_PAGE);
                zoomFitPage.Value = _readerDataProxy.ReaderVO.ZoomForFitPage.Value;

                _readerDataProxy.SetZoom(zoomFitPage);
                _viewModel.UpdatePDFViewControlStatus();
            }
        }

        private void FitWidth_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsPDF)
            {
                //refresh FIT WIDTH value
                ReaderZoom zoomFitWidth = this.FindReaderZoomByName(ZOOM_NAME.FIT_WIDTH);
                zoomFitWidth.Value = _readerDataProxy.ReaderVO.ZoomForFitWidth.Value;

                _readerDataProxy.SetZoom(zoomFitWidth);
                _viewModel.UpdatePDFViewControlStatus();
            }
        }

        private void ActualSize_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsPDF)
            {
                _readerDataProxy.SetZoom(this.FindReaderZoomByName(ZOOM_NAME.ONE));
                _viewModel.UpdatePDFViewControlStatus();
            }
        }

        private void Zoom1_5_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsPDF)
            {
                // ONE_POINT_FIVE, TWO and FOUR map to the fixed 1.5, 2 and 4 steps built in the
                // constructor.
                _readerDataProxy.SetZoom(this.FindReaderZoomByName(ZOOM_NAME.ONE_POINT_FIVE));
                _viewModel.UpdatePDFViewControlStatus();
            }
        }

        private void Zoom2_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsPDF)
            {
                _readerDataProxy.SetZoom(this.FindReaderZoomByName(ZOOM_NAME.TWO));
                _viewModel.UpdatePDFViewControlStatus();
            }
        }

        private void Zoom4_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsPDF)
            {
                _readerDataProxy.SetZoom(this.FindReaderZoomByName(ZOOM_NAME.FOUR));
                _viewModel.UpdatePDFViewControlStatus();
            }
        }
        #endregion

        #region focus

        private void SetFocusToContentArea_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SetFocusToContentArea_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ContentArea.ContentRenderer.Focus();
        }
        #endregion

        #region Bookmark & Annotation

        #region Bookmark

        private void AddBookmark_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Bookmarks can be added only for books launched from the library.
            e.CanExecute = this._readerDataProxy.ReaderVO.IsLaunchfromLibrary;
        }

        private void AddBookmark_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The bookmark marks the start of the current screen; the location handle from
            // RMSDK_API is released right after AddBookmark and not used again here.
            IntPtr beginLocation = RMSDK_API.reader_getScreenBeginning(this._readerDataProxy.ReaderVO.Handle);

            this._readerDataProxy.AddBookmark(beginLocation);
            RMSDK_API.location_release(beginLocation);

            //fly in bookmark flag
            this.RedBookmarkFlag.FlyIn();
        }

        private void RemoveCurrentPageBookmark_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Removes every bookmark on the current screen; the flag flies out only if the page's
        /// bookmark list is empty afterwards.
        /// </summary>
        private void RemoveCurrentPageBookmark_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this._readerDataProxy.RemoveAllBookmarksInCurrentScreen();

            //fly out bookmark flag
            if (this._readerDataProxy.ReaderVO.CurrentPageBookmarkList.Count == 0)
            {
                this.RedBookmarkFlag.FlyOut();
            }
        }

        private void RemoveSelectedBookmark_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            IList selectedItems = this.TOCBookmarkList.SelectedItems;
            // Enabled when at least one bookmark list item is selected.
            e.CanExecute = (selectedItems != null && selectedItems.Count != 0) ? true : false;
        }

        private void RemoveSelectedBookmark_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IList selectedItems = this.TOCBookmarkList.SelectedItems;
            List<BookmarkVOBase> bookmarks = new List<BookmarkVOBase>();
            // Each selected item must be a BookmarkItemViewModel, because the foreach casts every
            // one; all are removed in one RemoveBookmarks call.
            foreach (BookmarkItemViewModel item in selectedItems)
            {
                bookmarks.Add(item.Bookmark);
            }
            this._readerDataProxy.RemoveBookmarks(bookmarks);

            //fly out bookmark flag
            if (this._readerDataProxy.ReaderVO.CurrentPageBookmarkList.Count == 0)
            {
                this.RedBookmarkFlag.FlyOut();
            }
        }

        private void RenameBookmark_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            IList selectedItems = this.TOCBookmarkList.SelectedItems;
            // Renaming needs exactly one selected item.
            e.CanExecute = selectedItems != null && selectedItems.Count == 1;
        }

        private void RenameBookmark_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.TOCBookmarkList.RenameBookmark(this.TOCBookmarkList.SelectedItems[0] as BookmarkItemViewModel);
        }

        #endregion

        #region Annotation

        /// <summary>
        /// Edit note needs exactly one selected item, and it must be an annotation; plain bookmarks
        /// have no note.
        /// </summary>
        private void EditNote_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            IList selectedItems = this.TOCBookmarkList.SelectedItems;
            if (selectedItems != null && selectedItems.Count == 1)
            {
                BookmarkItemViewModel vm = this.TOCBookmarkList.SelectedItems[0] as BookmarkItemViewModel;
                e.CanExecute = vm != null && vm.Bookmark != null && vm.Bookmark.Type == BOOKMARK_TYPE.ANNOTATION;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void EditNote_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.TOCBookmarkList.EditAnnotationNote(this.TOCBookmarkList.SelectedItems[0] as BookmarkItemViewModel);
        }

        #endregion

        #endregion

        #region Text Select

        private void CopyText_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copying follows the view model's IsCopyAllowed flag.
            e.CanExecute = this.ViewModel.IsCopyAllowed;
        }

        private void CopyText_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ViewModel.CopyText();
        }

        private void HighlightText_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Highlights and notes need a library launch and text selected on the current page;
            // AddNoteToSelection uses the same rule.
            e.CanExecute = this._readerDataProxy.ReaderVO.IsLaunchfromLibrary && this.ViewModel.IsTextsInCurrentPageSelected;
        }

        private void HighlightText_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _readerDataProxy.AddHighlightToSelection();
        }

        private void AddNoteToSelection_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this._readerDataProxy.ReaderVO.IsLaunchfromLibrary && this.ViewModel.IsTextsInCurrentPageSelected;
        }

        private void AddNoteToSelection_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _readerDataProxy.AddNoteToSelection();
        }

        #endregion

        #region Others

        /// <summary>
        /// Uses the annotation last right-clicked in the content area, and is offered only while
        /// that annotation's note is not already visible.
        /// </summary>
        private void ShowNotePanel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!_readerDataProxy.ReaderVO.IsLaunchfromLibrary)
            {
                e.CanExecute = false;
            }
            else
            {
                AnnotationVO anno = ContentArea.RightClickedAnnotation;
                e.CanExecute = anno != null && !anno.IsVisible;
            }
        }

       

        private void ShowNotePanel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AnnotationVO anno = ContentArea.RightClickedAnnotation;
            if (anno != null && !anno.IsVisible)
            {
                // The editing flag is set before Activate is called.
                anno.IsNoteEditing = true;

                anno.Activate();
            }
        }

        #endregion

        #region For Toc
        #region ExpandAllTOCItem
        private void ExpandAllTocItem_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // WPF IsVisible is false when the panel is hidden or collapsed, or when an ancestor is
            // not shown, so expand and collapse are offered only while the panel is on screen.
            e.CanExecute = NavPanel.IsVisible;
        }

        private void ExpandAllTocItem_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Runs ExpandedTree on each top-level item, which recurses through every level; the
            // collapse command below does the same with false.
            ItemCollection childItems = this.TocTreeView.Items;
            if (childItems != null)
            {
                for (int i = 0; i < childItems.Count; i++)
                {
                    TreeViewItem childItem = childItems[i] as TreeViewItem;
                    ExpandedTree(childItem, true);
                }
            }
        }
        #endregion ExpandAllTOCItem

        #region CollapseAllTOCItem
        private void CollapseAllTocItem_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = NavPanel.IsVisible;
        }

        private void CollapseAllTocItem_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            ItemCollection childItems = this.TocTreeView.Items;
            if (childItems != null)
            {
                for (int i = 0; i < childItems.Count; i++)
                {
                    TreeViewItem childItem = childItems[i] as TreeViewItem;
                    ExpandedTree(childItem, false);
                }
            }
        }
        #endregion CollapseAllTOCItem
        #endregion For Toc

        #endregion Command Handler

        #region For Pdf Zoom

        /// <summary>
        /// Refreshes both fit entries from ReaderVO, then sorts by value. With PixelsPerUnit_X 1.0,
        /// fit page 0.8 and fit width 1.75, the order becomes FIT_PAGE, ONE, ONE_POINT_FIVE,
        /// FIT_WIDTH, TWO, FOUR. It must run before any index-based use of zoomList.
        /// </summary>
        private void updateZoomOrder()
        {
            //update the FitPage Value
            this.FindReaderZoomByName(ZOOM_NAME.FIT_PAGE).Value = _readerDataProxy.ReaderVO.ZoomForFitPage.Value;
            this.FindReaderZoomByName(ZOOM_NAME.FIT_WIDTH).Value = _readerDataProxy.ReaderVO.ZoomForFitWidth.Value;
            zoomList.Sort(ReaderZoom.CompareReaderZoomByValue);
        }

        /// <summary>
        /// Linear search returning the first entry with the name, or null; each of the six names
        /// added in the constructor is always found, since entries are sorted or reversed but never
        /// removed.
        /// </summary>
        private ReaderZoom FindReaderZoomByName(ZOOM_NAME name)
        {
            foreach (ReaderZoom readerZoom in zoomList)
            {
                if (readerZoom.Name == name)
                {
                    return readerZoom;
                }
            }
            return null;
        }

        #endregion

        #region for epub Font

        /// <summary>
        /// Maps the sending menu item to a TEXT_SIZE by reference; any sender other than the five
        /// size items changes nothing.
        /// </summary>
        private void FontSizeItem_Checked(Object sender, RoutedEventArgs e)
        {
            MenuItem m = sender as MenuItem;
            if (m == SmallTextItem)
            {
                this.ViewModel.FontSize = TEXT_SIZE.SMALL;
            }
            else if (m == MediumTextItem)
            {
                this.ViewModel.FontSize = TEXT_SIZE.MEDIUM;
            }
            else if (m == LargeTextItem)
            {
                this.ViewModel.FontSize = TEXT_SIZE.LARGE;
            }
            else if (m == ELargeTextItem)
            {
                this.ViewModel.FontSize = TEXT_SIZE.EXTRA_LARGE;
            }
            else if (m == ULargeTextItem)
            {
                this.ViewModel.FontSize = TEXT_SIZE.ULTRA_LARGE;
            }
        }

        #endregion

        #region for NavPanel
        /// <summary>
        /// Space plays or pauses the speaker when one is open and otherwise moves to the next
        /// screen; Escape leaves full screen only when in it. Neither key is marked handled, so the
        /// event keeps routing.
        /// </summary>
        private void ReadingView_KeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                if (this._speakerView != null)
                {
                    this._speakerView.PlayPauseResume();
                }
                else
                {
                    NavigationPanel.NextScreen();
                }
            }

            if (e.Key == Key.Escape)
            {
                if (FullScreenHelper.IsFullScreen) 
                {
                    FullScreenHelper.ExitFullScreen();
                }

            }
        }
        #region Content area keys
        private void ContentArea_KeyDown(Object sender, KeyEventArgs e)
        {
            // FromElement returns an existing automation peer without creating one; arrow keys
            // with no modifiers scroll the content here only when no peer exists yet.
            AutomationPeer peer = UIElementAutomationPeer.FromElement(this);
            if (peer == null)
            {
                if (e.Key == Key.Left && Keyboard.Modifiers == ModifierKeys.None)
                {
                    ContentArea.ScrollLeftCommandHandler();
                }
                else if (e.Key == Key.Right && Keyboard.Modifiers == ModifierKeys.None)
                {
                    ContentArea.ScrollRightCommandHandler();
                }
                else if (e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.None)
                {
                    ContentArea.ScrollDownCommandHandler();
                }
                else if (e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.None)
                {
                    ContentArea.ScrollUpCommandHandler();
                }
            }
            
        }
        #endregion
        #endregion
        #region Helper Methods

        /// <summary>
        /// Both properties read the type of ReaderVO.CurrentBook from the shared proxy, not the
        /// book passed to the constructor.
        /// </summary>
        private bool IsPDF
        {
            get { return _readerDataProxy.ReaderVO.CurrentBook.Type == RECORD_TYPE.PDF; }
        }

        private bool IsEpub
        {
            get { return _readerDataProxy.ReaderVO.CurrentBook.Type == RECORD_TYPE.EPUB; }
        }
        #endregion

        #region HighContrast support
        private void HighContrastChanged(object sender, HighContrastEventArgs e)
        {
            UpdateHighContrast();
        }

        /// <summary>
        /// Builds a fresh ResourceDictionary from a relative URI chosen by the detector's status
        /// and installs it as this view's resources.
        /// </summary>
        private void UpdateHighContrast()
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            switch (_highContrastDetector.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                default:
                    dictionary.Source = new Uri("View\\Resources\\ReadingViewResourcesNormal.xaml", UriKind.Relative);
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                    dictionary.Source = new Uri("View\\Resources\\ReadingViewResourcesHCBlack.xaml", UriKind.Relative);
                    break;
                case HIGH_CONTRAST_STATUS.WHITE:
                    dictionary.Source = new Uri("View\\Resources\\ReadingViewResourcesHCWhite.xaml", UriKind.Relative);
                    break;
            }
            // This replaces the whole dictionary; a custom theme (UNKNOW) takes the normal one. The
            // PDF option templates and the CursorGrab resource must exist in all three theme files.
            this.Resources = dictionary;

            // Selects the remembered nav tab again after the dictionary swap.
            this.NavPanelTabControl.SelectedItem = selectedNavPanelItem;
        }
        #endregion // HighContrast support

        #region Mouse Input

        /// <summary>
        /// Each mouse handler forwards the position relative to ContentRenderer and the current
        /// button state. Down sets the flag before forwarding and up clears it first, so the view
        /// model sees the state after the event.
        /// </summary>
        private void ContentArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsMouseDown = true;
            Point p = e.GetPosition(this.ContentArea.ContentRenderer);
            this.ViewModel.HandleMouseEvent(e, p, IsMouseDown);
        }

        private void ContentArea_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IsMouseDown = false;
            Point p = e.GetPosition(this.ContentArea.ContentRenderer);
            this.ViewModel.HandleMouseEvent(e, p, IsMouseDown); 
        }

        /// <summary>
        /// Forwards a move only when the pointer has moved 5 pixels or more on either axis from the
        /// last forwarded point. From (100,100), a move to (103,104) is dropped, while (105,101) is
        /// forwarded and becomes the new reference. The int casts drop fractional positions.
        /// </summary>
        private void ContentArea_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(this.ContentArea.ContentRenderer);

            int dx = m_mouseMoveX - (int)p.X;
            int dy = m_mouseMoveY - (int)p.Y;
            if (Math.Abs(dx) >= 5 || Math.Abs(dy) >= 5)
            {
                m_mouseMoveX = (int)p.X;
                m_mouseMoveY = (int)p.Y;
                this.ViewModel.HandleMouseEvent(e, p,IsMouseDown);
            }
        }

        /// <summary>
        /// Enter and leave are always forwarded and do not update the move-throttle reference.
        /// </summary>
        private void ContentArea_MouseEnter(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(this.ContentArea.ContentRenderer);
            this.ViewModel.HandleMouseEvent(e, p, IsMouseDown);
        }

        private void ContentArea_MouseLeave(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(this.ContentArea.ContentRenderer);
            this.ViewModel.HandleMouseEvent(e, p, IsMouseDown);
        }

        #endregion

        #region NavPanel

        /// <summary>
        /// Restores the saved width, sets the max width, sizes the columns according to
        /// IsNavPanelVisible, builds the TOC and picks the starting tab. It runs from the
        /// constructor, before the view has been laid out.
        /// </summary>
        private void initNavPanel()
        {
            double navPanelWidthValue = ConfigurableWindowSettings.Instance.ReadingViewLeftColumnWidth;
            NavPanelWidth = new GridLength(navPanelWidthValue, GridUnitType.Pixel);

            UpdateNavPanelMaxWidth();

            if (this.ViewModel.IsNavPanelVisible)
            {
                NavPanelColumn.MinWidth = NAVPANEL_WIDTH_MIN.Value;
                if (navPanelWidthValue == 0)
                {
                    // BodyArea.ActualWidth is still 0 before layout, so this yields the 300-pixel
                    // minimum.
                    NavPanelWidth = getDefaultNavPanelWidth();
                }
                NavPanelColumn.Width = NavPanelWidth;
                NavPanelSplitterColumn.Width = NAVPANELSPLITTER_WIDTH_DEFAULT;
            }
            else
            {
                NavPanelColumn.MinWidth = NAVPANEL_WIDTH_ZERO.Value;
                NavPanelColumn.Width = NAVPANEL_WIDTH_ZERO;
                NavPanelSplitterColumn.Width = NAVPANEL_WIDTH_ZERO;
            }
            this.buildToc();

            // The TOC tab is chosen when bookmarks are unavailable or when the user last picked
            // the TOC; otherwise the bookmark tab is.
            if (!_readerDataProxy.ReaderVO.IsLaunchfromLibrary || ConfigurableWindowSettings.Instance.SelectTOC)
            {
                this.TocPanelSwitch.IsChecked = true;
                selectedNavPanelItem = tocTab;
            }
            else
            {
                this.BookmarkPanelSwitch.IsChecked = true;
                selectedNavPanelItem = bookMarkTab;
            }
            
            this.NavPanelTabControl.SelectedItem = selectedNavPanelItem;
        }
  
        /// <summary>
        /// Applies the view model's flag as it stands when the click arrives: true shows the panel
        /// and false hides it. ShowTOC_Executed, by contrast, flips the current state.
        /// </summary>
        private void navPaneButton_Click(Object sender, RoutedEventArgs e)
        {
            if (_viewModel.IsNavPanelVisible)
            {
                showNavPanel();
            }
            else
            {
                hideNavPanel();
            }
        }

       
        /// <summary>
        /// A quarter of the body width, clamped to 300–500 pixels. A body 800 wide gives 200,
        /// raised to 300; 1600 gives 400; 2400 gives 600, capped at 500.
        /// </summary>
        private GridLength getDefaultNavPanelWidth()
        {
            double d;
            if ((this.BodyArea.ActualWidth / 4) < NAVPANEL_WIDTH_MIN.Value)
                d = NAVPANEL_WIDTH_MIN.Value;
            else
                d = Math.Min(NAVPANEL_WIDTH_MAX.Value, (BodyArea.ActualWidth / 4));

            return new GridLength(d, GridUnitType.Pixel);
        }

        private void showNavPanel()
        {
            // Restores MinWidth first, so the user cannot drag the shown panel below 300 pixels.
            NavPanelColumn.MinWidth = NAVPANEL_WIDTH_MIN.Value;

            System.Console.WriteLine("column before show note panel " + NavPanelWidth.Value);

            // A saved width of 0 or less, from a first open or a hidden start, is replaced by the
            // default width.
            if (NavPanelWidth.Value <= 0)
            {
                NavPanelWidth = getDefaultNavPanelWidth();
            }

            System.Console.WriteLine("column after show note panel " + NavPanelWidth.Value);

            NavPanel.Visibility = Visibility.Visible;

            NavPanelColumn.Width = NavPanelWidth;
            NavPanelSplitterColumn.Width = NAVPANELSPLITTER_WIDTH_DEFAULT;
            this.ViewModel.IsNavPanelVisible = true;
        }

        /// <summary>
        /// Saves the live column width before zeroing it so showNavPanel can restore it. MinWidth
        /// is dropped first because a 300-pixel MinWidth would keep the column from shrinking to 0.
        /// </summary>
        private void hideNavPanel()
        {
            NavPanelColumn.MinWidth = NAVPANEL_WIDTH_ZERO.Value;

            NavPanelWidth = NavPanelColumn.Width;

            NavPanel.Visibility = Visibility.Hidden;

            NavPanelColumn.Width = NAVPANEL_WIDTH_ZERO;
            NavPanelSplitterColumn.Width = NAVPANEL_WIDTH_ZERO;

            this.ViewModel.IsNavPanelVisible = false;
        }

        /// <summary>
        /// Adds one top-level TreeViewItem per child of the root TOC item and recurses for deeper
        /// levels. Each item's Tag holds its RMSDK_API handle, which selectItem uses for navigation
        /// and releaseTocTree releases; titles are trimmed for display.
        /// </summary>
        private void buildToc()
        {
            IntPtr toc = RMSDK_API.reader_getRootTOCItem(_viewModel.reader_handle);
            if (toc != IntPtr.Zero)
            {
                tocRootItem = toc;
                int subItemsCount = RMSDK_API.tocItem_getSubItemCount(toc);
                for (int i = 0; i < subItemsCount; i++)
                {
                    IntPtr subItem = RMSDK_API.tocItem_getSubItem(toc, i);
                    string title = getTitle(subItem);
                    TreeViewItem item = new TreeViewItem();
                    item.MinHeight = 24;
                    item.Header = title.Trim();
                    item.Tag = subItem;
                    TocTreeView.Items.Add(item);
                    buildTocTree(subItem, item);
                }
            }
        }

        /// <summary>
        /// Depth-first recursion that adds a TreeViewItem per TOC child under the given tree item;
        /// recursion depth equals the TOC's depth.
        /// </summary>
        private void buildTocTree(IntPtr item, TreeViewItem treeviewItem) 
        {
            int subItemsCount = RMSDK_API.tocItem_getSubItemCount(item);
            for (int i = 0; i < subItemsCount; i++) 
            {
                IntPtr subItem = RMSDK_API.tocItem_getSubItem(item, i);
                string title = getTitle(subItem);
                TreeViewItem newItem = new TreeViewItem();
                newItem.MinHeight = 24;
                newItem.Header = title.Trim();
                newItem.Tag = subItem;
                treeviewItem.Items.Add(newItem);
                buildTocTree(subItem, newItem);
            }
            
        }

        /// <summary>
        /// ModelUtils.GetMutableString hands the delegate a buffer and a size by ref, which are
        /// passed to tocItem_getTitle, and it returns the resulting string.
        /// </summary>
        private string getTitle(IntPtr item)
        {
            return ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
            {
                RMSDK_API.tocItem_getTitle(item, buffer, ref size);
            });
        }
         
        /// <summary>
        /// Releases the root handle, then walks every tree item depth first to release the handle
        /// in its Tag; called from requestToClose.
        /// </summary>
        private void releaseToc() 
        {
            if (this.tocRootItem != IntPtr.Zero)
            {
                RMSDK_API.tocItem_release(this.tocRootItem);
            }
            
            ItemCollection childItems = this.TocTreeView.Items;    
            if (childItems != null)
            {
                for (int i = 0; i < childItems.Count; i++) 
                {
                    TreeViewItem childItem = childItems[i] as TreeViewItem;
                    releaseTocTree(childItem);
                }
            }

        }

        private void releaseTocTree(TreeViewItem tree)
        {
            if (tree != null)
            {
                // Each item built by buildToc or buildTocTree carries its handle as a boxed IntPtr
                // in Tag.
                IntPtr item = (IntPtr)tree.Tag;
                RMSDK_API.tocItem_release(item);

                ItemCollection childItems = tree.Items;
                if (childItems != null)
                {
                    for (int i = 0; i < childItems.Count; i++)
                    {
                        TreeViewItem childItem = childItems[i] as TreeViewItem;
                        releaseTocTree(childItem);
                    }
                }
            }
        }

        #region for nav panel switch
        /// <summary>
        /// Records the tab choice in SelectTOC, which initNavPanel reads on the next open;
        /// bookMarkButton_Click stores false.
        /// </summary>
        void tocButton_Click(object sender, RoutedEventArgs e)
        {
            selectedNavPanelItem = tocTab;
            this.NavPanelTabControl.SelectedItem = selectedNavPanelItem;
            ConfigurableWindowSettings.Instance.SelectTOC = true;
        }

        void bookMarkButton_Click(object sender, RoutedEventArgs e)
        {
            selectedNavPanelItem = bookMarkTab;
            this.NavPanelTabControl.SelectedItem = selectedNavPanelItem;
            ConfigurableWindowSettings.Instance.SelectTOC = false;
        }
        #endregion
        #endregion
        #region for toc navigation

        private void TocTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks that do not come from a TreeViewItem give null, which selectItem ignores.
            TreeViewItem treeViewItem = e.Source as TreeViewItem;
            selectItem(treeViewItem);
        }

        private void TocTreeView_KeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TreeViewItem treeViewItem = (TreeViewItem)this.TocTreeView.SelectedItem;
                selectItem(treeViewItem);
            }
        }

        /// <summary>
        /// Selects the item if needed, navigates through the handle in its Tag and hides the panel
        /// when auto-hide is on.
        /// </summary>
        private void selectItem(TreeViewItem treeViewItem)
        {
            if (treeViewItem != null)
            {
                if (!treeViewItem.IsSelected)
                {
                    treeViewItem.IsSelected = true;
                }
                IntPtr item = (IntPtr)treeViewItem.Tag;
                _viewModel.GoToTOCItem(item);

                if (this.ViewModel.IsNavPanelAutoHide)
                {
                    hideNavPanel();
                }
            }
        }

       /// <summary>
       /// Sets the state on items that have children and recurses into them; leaf items are left as
       /// they are because HasItems is false for them.
       /// </summary>
       private void ExpandedTree(TreeViewItem tree, bool IsExpanded)
        {
            if (tree != null && tree.HasItems )
            {
                tree.IsExpanded = IsExpanded;
                ItemCollection childItems = tree.Items;
                if (childItems != null)
                {
                    for (int i = 0; i < childItems.Count; i++)
                    {
                        TreeViewItem childItem = childItems[i] as TreeViewItem;
                        ExpandedTree(childItem, IsExpanded);
                    }
                }
            }
        }

        #endregion for toc navigation

        #region Bookmark / Annotation

        /// <summary>
        /// With one bookmark on the page, or with the removal dialog turned off, the page's
        /// bookmarks are removed directly; otherwise a dialog lets the user choose. Focus then
        /// moves to the add button, while AddBookmarkBtn_Click moves it back to the flag.
        /// </summary>
        private void RedBookmarkFlag_Click(object sender, RoutedEventArgs e)
        {
            if (this._readerDataProxy.ReaderVO.CurrentPageBookmarkList.Count == 1
                || !this._readerDataProxy.ReaderVO.IsShowRemoveBookmarkDialog)
            {
                //One bookmark in this page, bypass showing the dialog
                Commands.RemoveCurrentPageBookmark.Execute(null, null);
            }
            else
            {
                DialogFactory.RemoveMultiBookmark();
            }
            
            this.AddBookmarkBtn.Focus();
        }

        private void AddBookmarkBtn_Click(object sender, RoutedEventArgs e)
        {
            // CanExecute is checked first, so nothing is added for books not launched from the
            // library.
            if (Commands.AddBookmark.CanExecute(null, null))
            {
                Commands.AddBookmark.Execute(null, null);
            }
            this.RedBookmarkFlag.Focus();
        }

        /// <summary>
        /// On each change of screen position, the flag is shown when the current page has bookmarks
        /// and hidden when it has none.
        /// </summary>
        void Reader_ScreenPositionChanged(Object sender, EventArgs e)
        {
            if (_readerDataProxy.ReaderVO.CurrentPageBookmarkList.Count == 0)
            {
                this.RedBookmarkFlag.Hide();
            }
            else
            {
                this.RedBookmarkFlag.Show();
            }
        }

        #endregion Bookmark / Annotation

        #region ShowTOC
        private void ShowTOC_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowTOC_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles the nav panel from its current state.
            if (_viewModel.IsNavPanelVisible)
            {
                hideNavPanel();
            }
            else
            {
                showNavPanel();
            }
        }


        #endregion

        #region FullScreen

        private void FullScreen_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void FullScreen_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
          
            // Toggles full screen; the toolbar button below does the same.
            if (FullScreenHelper.IsFullScreen)
            {
                FullScreenHelper.ExitFullScreen();
            }
            else
            {
                FullScreenHelper.EnterFullScreen();
            }

        }

        private void fullScreenButton_Click(Object sender, RoutedEventArgs e)
        {
            if (FullScreenHelper.IsFullScreen)
            {
                FullScreenHelper.ExitFullScreen();
            }
            else
            {
                FullScreenHelper.EnterFullScreen();
            }

        }

        #endregion

        #region bookmark panel

        private void TOCBookmarkList_KeyDown(Object sender, KeyEventArgs e)
        {
            // Delete removes the selected bookmarks, F2 renames the selected one, and Return or
            // Right navigates to the first selected item.
            if (e.Key == Key.Delete)
            {
                Commands.RemoveSelectedBookmark.Execute(null, null);
            }
            else if (e.Key == Key.F2)
            {
                Commands.RenameBookmark.Execute(null, null);
            }
            else if (e.Key == Key.Return || e.Key == Key.Right)
            {
                NavigateToSelectedBookmark();
            }
        }

        /// <summary>
        /// Returns early when nothing is selected or the first selection is not a
        /// BookmarkItemViewModel.
        /// </summary>
        private void NavigateToSelectedBookmark()
        {
            IList selectedItems = this.TOCBookmarkList.SelectedItems;
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return;
            }

            BookmarkItemViewModel item = this.TOCBookmarkList.SelectedItems[0] as BookmarkItemViewModel;
            if (item == null)
            {
                return;
            }

            NavigateToBookmark(item);
        }

        /// <summary>
        /// Walks the visual parents from the clicked element up to its ListViewItem and navigates
        /// to that item's bookmark; clicks outside any item reach the root and do nothing.
        /// </summary>
        private void TOCBookmarkList_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;

            while (dep != null)
            {
                if (dep is ListViewItem)
                {
                    NavigateToBookmark((dep as ListViewItem).DataContext as BookmarkItemViewModel);
                    break;
                }
                else
                {
                    dep = VisualTreeHelper.GetParent(dep);
                    continue;
                }
            }
        }

        /// <summary>
        /// Item must not be null. Only bookmarks whose IsVaild is true move the reader, plain ones
        /// to their page position and annotations to the annotation, while auto-hide closes the
        /// panel in every case.
        /// </summary>
        private void NavigateToBookmark(BookmarkItemViewModel item)
        {
            if (item.Bookmark.IsVaild)
            {
                if (item.Bookmark.Type == BOOKMARK_TYPE.BOOKMARK)
                {
                    _readerDataProxy.NavigateToPagePosition(item.Bookmark.Position);
                }
                else if (item.Bookmark.Type == BOOKMARK_TYPE.ANNOTATION)
                {
                    _readerDataProxy.NavigateToAnnotation(item.Bookmark as AnnotationVO);
                }
            }

            if (this.ViewModel.IsBookmarkSidePanelAutoHide)
            {
                hideNavPanel();
            }
        }

        #endregion

        #region toolbar navigation

        private void ToolBar_KeyDown(Object sender, KeyEventArgs e)
        {
            // Up or Down with no modifiers swaps focus between the TOC and bookmark switches; the
            // key is marked handled even when neither switch has focus.
            if ((e.Key == Key.Up || e.Key == Key.Down) && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (this.TocPanelSwitch.IsFocused)
                {
                    this.BookmarkPanelSwitch.Focus();
                }
                else if (this.BookmarkPanelSwitch.IsFocused)
                {
                    this.TocPanelSwitch.Focus();
                }

                e.Handled = true;
            }
        }

        #endregion

        private void CopyAndAddBookToLibraryBtn_Click(Object sender, RoutedEventArgs e)
        {
            // Sends the copy-and-add routed command from the focused element.
            Commands.CopyAndAddBookToLibrary.Execute(null, null);
        }
    }
}
