/*
 * Runs the main window in two modes: a library mode (a bookshelf list beside a book list or tile
 * grid) and a reading mode, where a single ReadingView is placed in contentArea and the library
 * area is collapsed. The constructor attaches keyboard gestures to the shared commands, wires the
 * view-model events and restores the persisted layout; LibraryLoaded then decides whether a book
 * should reopen. Every open goes through OpenBook(bvm, force) for library books or
 * OpenBookWithoutLibrary for loose files, and reader error codes become dialogs, activation
 * workflows or passhash prompts that re-enter the same open path. Only one reading view exists at
 * a time, so a second open records what it wants (_isBookDropped, _isBookFulfilled or
 * BookToOpenPath), asks the current view to close, and leaves the BookClosed handlers to open it.
 * Sort state is shared between the column headers, the sort combo box, _lastSortDescription and
 * the persisted settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Printing;
using DE.Model;
using DE.View.Utils;
using DE.ViewModel;
using DE.ViewModel.Dialogs;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Automation.Peers;
using DE.Model.Utils;
using DE.Model.Events;
using DE.Model.Activation;
using DE.View.Passhash;
using DE.Utils;
using System.Windows.Media;
using DE.View;
using DE.Model.VO;
using System.Windows.Data;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections;

namespace DE
{
	public partial class MainWindow
	{
        /// <summary>
        /// The numeric values are used directly as comboBoxSort indices and are stored in the
        /// settings as the saved sort order of a shelf. Reordering or renumbering them changes
        /// which combo item a shortcut selects and how saved values are read back.
        /// </summary>
        private enum SortOrder
        {
            Title = 0,
            Author = 1,
            Publisher = 2,
            LastRead = 3,
            DateAdded = 4,
            LastPageRead = 5,
            Status = 6
        }

        /// <summary>
        /// Value written to _settings.LibraryContentView by SelectListView; at startup any stored
        /// value other than TILE_VIEW falls back to the list view.
        /// </summary>
        private const string LIST_VIEW = "List";
        private const string TILE_VIEW = "Tile";
        /// <summary>
        /// Title used in library mode. The reading-mode titles in OpenBook,
        /// OpenBookWithoutLibraryWhenReadingViewNotExist and currentReaderPropertyChanged repeat
        /// the same text as their own literal prefix rather than reading this constant.
        /// </summary>
        private const string WINDOW_TITLE = "Adobe Digital Editions";
        /// <summary>
        /// Set by the constructor; Timer_OnTick, OnBookClosed, HasAutomationPeer and
        /// listBoxBookshelves_GotFocus reach the window through it.
        /// </summary>
        public static MainWindow Instance;
        /// <summary>
        /// Indices 0 to 5 of listBoxBookshelves are the fixed system shelves handled one by one in
        /// ListBox_SelectionChanged (all items, not read, borrowed, purchased, recently read,
        /// recently added); any index above 5 is a user bookshelf (TagVO), which is the test every
        /// rename, filter and remove check uses.
        /// </summary>
        private const int systemBookshelfLastIndex = 5;

        private MainWindowViewModel _viewModel;

        /// <summary>
        /// Queue of files waiting to be fulfilled. Fulfill works on the head only, and FulfillNext
        /// removes the head and calls Fulfill again, so the queue drains one file per round trip.
        /// </summary>
        public List<string> fnames;
        /// <summary>
        /// Queue of books waiting to be copied. CopyBook copies the head only; CopyNext removes it
        /// and copies the next one with the same targetTag until the queue is empty.
        /// </summary>
        public List<BookViewModel> copyBooks;
        /// <summary>
        /// Tag handle kept for the whole copy batch so that CopyNext can hand the same destination
        /// shelf to each queued book; device copies store IntPtr.Zero.
        /// </summary>
        private IntPtr targetTag;
        public int fulfillmentCount;
        /// <summary>
        /// Queue length recorded when a copy batch starts, before any book has been removed from
        /// copyBooks.
        /// </summary>
        public int copyBookCount;

        /// <summary>
        /// Non-null exactly while a book is on screen. OpenBook returns early when it is set, and
        /// most CanExecute handlers test it to tell reading mode from library mode.
        /// </summary>
        private ReadingView _readingView;
        /// <summary>
        /// Book currently open from the library, or the book that must reopen after a passhash
        /// entry or a fulfillment. It is cleared on return to the library and when the passhash
        /// dialog is cancelled.
        /// </summary>
        private BookViewModel _bvm;
        /// <summary>
        /// Path of a loose file that waits until the current reading view closes or an activation
        /// completes. The empty string means nothing is pending, and every check compares against
        /// it.
        /// </summary>
        public string BookToOpenPath;
        /// <summary>
        /// Compared with the FulfillmentID of each added record in OnBookAddedToLibrary; a null or
        /// empty value means no added book is opened automatically.
        /// </summary>
        public string _fulfillmentID;
        /// <summary>
        /// Header the list is currently sorted by; SortClick compares the clicked header against it
        /// to decide between toggling the direction and applying the saved default.
        /// </summary>
        private GridViewColumnHeader _CurSortCol;
        /// <summary>
        /// Arrow adorner on _CurSortCol. Its Direction is the current sort direction that SortClick
        /// reads to toggle, and it is removed from the old header before a new one is added.
        /// </summary>
        private SortAdorner _CurAdorner;
        /// <summary>
        /// Set when the window close is turned into a reading-view close; the BookClosed handlers
        /// then clean up and shut the application down instead of showing the library.
        /// </summary>
        private bool _isCloseBookWindow;
        /// <summary>
        /// Re-entrancy guard. SortClick sets comboBoxSort.SelectedIndex, whose handler raises a
        /// Click on the same header in list view; with the flag set, that nested SortClick call
        /// does nothing.
        /// </summary>
        private bool _isSortColClicked;
        /// <summary>
        /// Starts true, so OpenBookWithoutLibrary refuses requests until LibraryLoaded clears it.
        /// After that it blocks a second loose-file open while one is still in progress.
        /// </summary>
        private bool _isOpeningBook;
        /// <summary>
        /// Last sort applied to listView.Items. Both BookClosed handlers add it back when the
        /// library is shown again.
        /// </summary>
        private SortDescription _lastSortDescription;
        /// <summary>
        /// Library book waiting for an activation workflow; ActivationWorkFlowDone opens it again
        /// with forceActivateIfFailed set to true and then clears it.
        /// </summary>
        private BookViewModel bookToOpen;
        /// <summary>
        /// Ensures LibArea_SizeChanged is attached only once, although both close handlers try to
        /// attach it.
        /// </summary>
        private bool _sizeListenerWired;
        private HighContrastDetector _highContrastDetector;
        /// <summary>
        /// Shelf item whose rename is in progress. ListBoxBookshelves_LostFocus only records the
        /// item when this is null and commits the name when it is already set, so every way of
        /// starting an edit resets it to null.
        /// </summary>
        private ListBoxItem currentEditItem;
        /// <summary>
        /// Last key pressed while a user shelf was selected. F2 starts a rename only if the
        /// previous key was not F2, so auto-repeat of a held F2 does not restart the edit.
        /// </summary>
        private Key preKey;
        /// <summary>
        /// Set on Loaded. Until then the position, size, state and sort-order handlers do not write
        /// the settings, so the layout pass during startup does not overwrite the saved values.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Set when a fulfilled book has to wait for the open reading view to close; the BookClosed
        /// handlers open _bvm and clear it.
        /// </summary>
        private bool _isBookFulfilled = false;
        /// <summary>
        /// Passed to PasshashDialog to tell a first prompt from a retry. Set to false once a dialog
        /// has been shown, and back to true after a cancel or a successful open.
        /// </summary>
        private bool _isFirstTryPasshashOpen = true;
        public readonly ConfigurableWindowSettings _settings;

        /// <summary>
        /// Order matters here: gestures are added before InitializeComponent, view-model events are
        /// subscribed before Init, controls are bound after Init, and the reading-mode layout is
        /// applied when the previous session ended with a book open. LibraryLoaded finishes that
        /// reopen once the library exists.
        /// </summary>
        public MainWindow()
        {
            fnames = new List<string>();
            copyBooks = new List<BookViewModel>();
            BookToOpenPath = "";
            _fulfillmentID = null;
            _CurSortCol = null;
            _CurAdorner = null;
            _isCloseBookWindow = false;
            _isSortColClicked = false;
            _isOpeningBook = true;
            bookToOpen = null;
            _sizeListenerWired = false;
            _highContrastDetector = HighContrastDetector.Instance;
            currentEditItem = null;
            preKey = Key.None;

            // Assigned before any other work, so static members and other code can reach the
            // window as soon as the constructor starts.
            MainWindow.Instance = this;
            // The commands are static, so these gestures apply wherever the commands are bound.
            // The constructor only adds them; the only removals are the Delete gestures that
            // ListBox_SelectionChanged and updateDelShortcut clear.
            Commands.AddBook.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control));
            Commands.CloseBook.InputGestures.Add(new KeyGesture(Key.W, ModifierKeys.Control));
            Commands.OpenItemInfo.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));
            // Delete is also bound to RemoveBook or RemoveFromBookshelf by
            // ListBox_SelectionChanged, depending on whether a system shelf or a user shelf is
            // selected; the CanExecute handlers decide which command is live.
            Commands.RemoveBookshelf.InputGestures.Add(new KeyGesture(Key.Delete));

            Commands.OpenExplorer.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control));
            Commands.ExitApp.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Control));

            // Ctrl+Right switches to the list view and Ctrl+Left to the tile view; both run only
            // while ViewLibrary_CanExecute sees no reading view.
            Commands.ViewasList.InputGestures.Add(new KeyGesture(Key.Right, ModifierKeys.Control));
            Commands.ViewasThumbnail.InputGestures.Add(new KeyGesture(Key.Left, ModifierKeys.Control));
            Commands.GoToDocHome.InputGestures.Add(new KeyGesture(Key.Home, ModifierKeys.Control));
            // Document start and end each take three gestures: Ctrl+Home or Ctrl+End,
            // Ctrl+Shift+PageUp or PageDown, and Ctrl+Shift+Up or Down.
            Commands.GoToDocHome.InputGestures.Add(new KeyGesture(Key.Prior, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.GoToDocHome.InputGestures.Add(new KeyGesture(Key.Up, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.GoToDocEnd.InputGestures.Add(new KeyGesture(Key.End, ModifierKeys.Control));
            Commands.GoToDocEnd.InputGestures.Add(new KeyGesture(Key.Next, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.GoToDocEnd.InputGestures.Add(new KeyGesture(Key.Down, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.GoToNext.InputGestures.Add(new KeyGesture(Key.Next));
            Commands.GoToPrevious.InputGestures.Add(new KeyGesture(Key.Prior));
            Commands.GoToPrevious.InputGestures.Add(new KeyGesture(Key.Space, ModifierKeys.Control));

            // Ctrl+Shift+1 through Ctrl+Shift+7 follow the SortOrder values in order: title,
            // author, publisher, last read, date added, pages, status.
            Commands.SortBookByTitle.InputGestures.Add(new KeyGesture(Key.D1, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.SortBookByAuthor.InputGestures.Add(new KeyGesture(Key.D2, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.SortBookByPublisher.InputGestures.Add(new KeyGesture(Key.D3, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.SortBookByLastRead.InputGestures.Add(new KeyGesture(Key.D4, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.SortBookByDateAdded.InputGestures.Add(new KeyGesture(Key.D5, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.SortBookByPages.InputGestures.Add(new KeyGesture(Key.D6, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.SortBookByStatus.InputGestures.Add(new KeyGesture(Key.D7, ModifierKeys.Control | ModifierKeys.Shift));

            // Ctrl+Shift+A clears the selection; it is separate from any select-all gesture.
            Commands.DeselectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control | ModifierKeys.Shift));

            // Space and Enter open a book. OpenBook_CanExecute allows this only with exactly one
            // selected book and no reading view, so in reading mode Space stays free for the
            // reading view.
            Commands.OpenBook.InputGestures.Add(new KeyGesture(Key.Space));
            Commands.OpenBook.InputGestures.Add(new KeyGesture(Key.Return));

            Commands.AddBookshelf.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));

            // Ctrl+0, Ctrl+1 and Ctrl+2 (main row or numpad) are the zoom commands; the Shift
            // variants of 1 and 2 are the sort shortcuts above.
            Commands.ZoomToFitPage.InputGestures.Add(new KeyGesture(Key.D0, ModifierKeys.Control));
            Commands.ZoomToFitPage.InputGestures.Add(new KeyGesture(Key.NumPad0, ModifierKeys.Control));
            Commands.ZoomToFitWidth.InputGestures.Add(new KeyGesture(Key.D2, ModifierKeys.Control));
            Commands.ZoomToFitWidth.InputGestures.Add(new KeyGesture(Key.NumPad2, ModifierKeys.Control));
            Commands.ZoomToActualSize.InputGestures.Add(new KeyGesture(Key.D1, ModifierKeys.Control));
            Commands.ZoomToActualSize.InputGestures.Add(new KeyGesture(Key.NumPad1, ModifierKeys.Control));

            Commands.AddBookmark.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));
            // The scroll commands are bound to wheel gestures rather than keys, through
            // MouseWheelGesture.
            Commands.ScrollUpScrollBar.InputGestures.Add(new MouseWheelGesture(MouseWheelAction.WheelUp));
            Commands.ScrollDownScrollBar.InputGestures.Add(new MouseWheelGesture(MouseWheelAction.WheelDown));

            Commands.Search.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            Commands.SearchForward.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control));
            // Ctrl+G searches forward and Ctrl+Shift+G backward; Ctrl+F opens the search itself.
            Commands.SearchBackward.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.CopyText.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
            Commands.Print.InputGestures.Add(new KeyGesture(Key.P, ModifierKeys.Control));

            Commands.ShowTOC.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control));
            Commands.ShowLinkList.InputGestures.Add(new KeyGesture(Key.F7, ModifierKeys.Control));
            // Ctrl+Shift+P opens the go-to-page window, while Ctrl+P above prints.
            Commands.ShowGoToPageWindow.InputGestures.Add(new KeyGesture(Key.P, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.ActivateComputer.InputGestures.Add(new KeyGesture(Key.U, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.ShowActivations.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.DeactivateComputer.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.LaunchHelp.InputGestures.Add(new KeyGesture(Key.F1));
            Commands.ShowPageNumbers.InputGestures.Add(new KeyGesture(Key.H, ModifierKeys.Control | ModifierKeys.Shift));

            // Ctrl+Shift+F is full screen; Ctrl+F without Shift is search.
            Commands.FullScreen.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control | ModifierKeys.Shift));

            Commands.SwitchToLibraryView.InputGestures.Add(new KeyGesture(Key.L, ModifierKeys.Control));
            Commands.SwitchToReadingView.InputGestures.Add(new KeyGesture(Key.R, ModifierKeys.Control));

            // Alt+Ctrl+E and Alt+Ctrl+C expand and collapse all table-of-contents entries; Ctrl+E
            // without Alt opens the file location.
            Commands.ExpandAllTocItem.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Alt | ModifierKeys.Control));
            Commands.CollapseAllTocItem.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Alt | ModifierKeys.Control));
            // Ctrl+Shift+O copies a loose file into the library; Ctrl+O adds books.
            Commands.CopyAndAddBookToLibrary.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.HighlightText.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Control));
            //Handle Go To Book List View in Reading View
            Commands.GoToBookListView.InputGestures.Add(new KeyGesture(Key.L, ModifierKeys.Control | ModifierKeys.Shift));
            // Speed has two gestures in each direction, for the main-row plus and minus keys and
            // the numpad ones; the read-aloud help text built in currentReaderPropertyChanged
            // describes these keys.
            Commands.IncSpeed.InputGestures.Add(new KeyGesture(Key.OemPlus, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.IncSpeed.InputGestures.Add(new KeyGesture(Key.Add, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.DecSpeed.InputGestures.Add(new KeyGesture(Key.OemMinus, ModifierKeys.Control | ModifierKeys.Shift));
            Commands.DecSpeed.InputGestures.Add(new KeyGesture(Key.Subtract, ModifierKeys.Control | ModifierKeys.Shift));
            // Escape with no modifier leaves read-aloud mode.
            Commands.ExitSpeaker.InputGestures.Add(new KeyGesture(Key.Escape));

            // Creates the named controls that the rest of the constructor binds and configures.
            InitializeComponent();

            _viewModel = new MainWindowViewModel();
            DataContext = _viewModel;
            // Fulfill is subscribed before LibraryLoaded, and a multicast delegate runs its
            // handlers in subscription order, so a queued fulfillment starts before LibraryLoaded
            // decides whether to reopen a book.
            _viewModel.LibraryLoaded += new MainWindowViewModel.LibraryEventHandler(Fulfill);
            _viewModel.LibraryLoaded += new MainWindowViewModel.LibraryEventHandler(LibraryLoaded);
            _viewModel.BookAdded += new MainWindowViewModel.LibraryEventHandler(BookAdded);
            _viewModel.BookAddedFailed += new MainWindowViewModel.LibraryEventHandler(BookAddedFailed);
            // Subscribed and given the settings before the library loads: the engine may report it
            // loaded within Init.
            _settings = ConfigurableWindowSettings.Instance;
            _viewModel.Init();

            // lblAllItems shows the view model's AllDataProperty through a binding with an
            // explicit Source, independent of DataContext.
            var lblBinding = new Binding("AllDataProperty");
            lblBinding.Source = _viewModel;
            lblAllItems.SetBinding(TextBlock.TextProperty, lblBinding);
            comboBoxSort.Opacity = 1;
            comboBoxSort.Background = Brushes.Transparent;
            // All of these lists are view-model collections shared by reference, so the view model
            // updates them in place and the controls follow.
            listView.ItemsSource = _viewModel.LibraryBooks;
            menuBookshelf.ItemsSource = _viewModel.Userbookshelves;
            mainMenuBookshelf.ItemsSource = _viewModel.MainMenuUserbookshelves;
            listBoxBookshelves.ItemsSource = _viewModel.LibraryTags;
            menuComputerDevice.ItemsSource = _viewModel.ComputerDevices;
            mainMenuComputerDevice.ItemsSource = _viewModel.ComputerDevices;
            // Added with handledEventsToo set to true, so Thumb_DragDelta still sees a
            // column-resize drag after another handler has marked the event handled.
            listView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);

            // Restores the list or tile choice saved by SelectTileView or SelectListView.
            if (_settings.LibraryContentView.Equals(TILE_VIEW))
            {
                SelectTileView();
            }
            else
            {
                SelectListView();
            }
            // Library mode starts with the reading and edit menus hidden; OpenBook shows them.
            readingMenu.Visibility = System.Windows.Visibility.Collapsed;
            editMenu.Visibility = System.Windows.Visibility.Collapsed;
			
            // Newly added books are selected and scrolled to through onLastAddedBooksChanged.
            _viewModel.LastAddedBooks.CollectionChanged += new NotifyCollectionChangedEventHandler(onLastAddedBooksChanged);

            _viewModel.TagAdded += new EventHandler<TagEventArgs>(onTagAdded);
            _viewModel.TagChanged += new EventHandler<TagEventArgs>(onTagChanged);
            _viewModel.TagRemoved += new EventHandler<TagEventArgs>(onTagRemoved);

            // Marks the point after which size, position, state and sort changes are saved.
            Loaded += delegate { _isLoaded = true; };

            // Size and position are applied before the window is shown.
            this.ApplySettings();

            // IsFirstRun is cleared only when the window closes, so ApplySettings keeps centring
            // and sizing the window on every start until one session has ended.
            Closed += delegate
            {
                if (ConfigurableWindowSettings.Instance.IsFirstRun)
                    ConfigurableWindowSettings.Instance.IsFirstRun = false;
            };

            // On logoff or shutdown the reading view is asked to close, so its own close handling
            // runs.
            Application.Current.SessionEnding += delegate(Object sender, SessionEndingCancelEventArgs e)
            {
                if (_readingView != null)
                {
                    _readingView.requestToClose();
                }
            };

            // A book was open at the end of the last session: reading layout is shown now, and
            // LibraryLoaded either reopens LastReadBook[0] or calls BacktoLibrary when there is
            // none.
            if (_settings.IsBookOpen)
            {
                libArea.Visibility = Visibility.Collapsed;
                libraryMenu.Visibility = System.Windows.Visibility.Collapsed;
                readingMenu.Visibility = System.Windows.Visibility.Visible;
                editMenu.Visibility = System.Windows.Visibility.Visible;
                Title = WINDOW_TITLE;                
            }
            else 
            {
                listView.Focus();
            }

            // The window accepts files dropped from the shell; see MainWindow_Drop.
            this.DragEnter += MainWindow_DragEnter;
            this.Drop += MainWindow_Drop;
            this.DragOver += MainWindow_DragOver;
            // Any key pressed in the list removes a leftover drag adorner.
            listView.PreviewKeyDown += MainWindow_KeyDown;

            // Drops of books onto a shelf or device come through this static event.
            DragDropHelper.ItemDropped += ListBox_Drop;
            // Applies the current contrast resources once, then again on every status change.
            UpdateHighContrast();
            _highContrastDetector.HighContrastStatusChanged += HighContrastChanged;

            // The menu panel is hidden while full screen is active and shown again afterwards.
            FullScreenHelper.MainWindow = this;
            FullScreenHelper.OnEnterFullScreen += FullScreenHelper_OnEnterFullScreen;
            FullScreenHelper.OnExitFullScreen += FullScreenHelper_OnExitFullScreen;
        }

        /// <summary>
        /// Brings back the menu panel hidden by FullScreenHelper_OnEnterFullScreen.
        /// </summary>
        void FullScreenHelper_OnExitFullScreen(object sender, EventArgs e)
        {
            MenuPanel.Visibility = Visibility.Visible;
        }

        void FullScreenHelper_OnEnterFullScreen(object sender, EventArgs e)
        {
            MenuPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Null in library mode.
        /// </summary>
        public ReadingView ReadingView
        {
            get { return _readingView; }
        }

        public MainWindowViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
        }
        /// <summary>
        /// Handles the head of fnames. Activate followed by setting Topmost on and off brings the
        /// window in front of others without leaving it always on top, and a minimized window
        /// returns to its saved state. BookRecordAdded is subscribed only when one file is left:
        /// with fnames = {a, b}, file a is fulfilled without it, FulfillNext removes a, and b is
        /// fulfilled with the subscription, so only the last file of a batch can open
        /// automatically.
        /// </summary>
        public void Fulfill()
        {
            // Cleared so that only books added by this fulfillment are selected afterwards.
            _viewModel.LastAddedBooks.Clear();
            if (fnames.Count > 0)
            {
                string adepath = fnames[0];
                Activate();
                this.Topmost = true;
                this.Topmost = false;
                if (this.WindowState == System.Windows.WindowState.Minimized)
                    this.WindowState = _settings.WindowState;

                _viewModel.Fulfill(adepath);
                // OnBookAddedToLibrary removes this handler on the first record added, so each
                // subscription fires once.
                if (fnames.Count == 1) _viewModel._mainDataProxy.BookRecordAdded += new EventHandler<BookRecordEventArgs>(OnBookAddedToLibrary);
            }
        }

        /// <summary>
        /// Copies the head of copyBooks into the destination library set earlier with
        /// SetDestLibrary; an empty queue ends the chain that CopyNext drives.
        /// </summary>
        public void CopyBook(IntPtr tagHandle)
        {
            if (copyBooks.Count > 0)
            {
                BookViewModel bvm = copyBooks[0];
                _viewModel.CopyBook(bvm, tagHandle);
            }
        }

        /// <summary>
        /// Runs once per subscription from Fulfill. It re-enables the window and, when the added
        /// record carries the expected fulfillment ID, opens the book. With a book already open,
        /// _isBookFulfilled is set and the reading view is asked to close, and OnBookClosed opens
        /// _bvm afterwards; otherwise it opens directly.
        /// </summary>
        private void OnBookAddedToLibrary(Object sender, BookRecordEventArgs e)
        {
            this.IsEnabled = true;
            // Removing a new delegate instance works because delegates compare equal when target
            // and method match.
            _viewModel._mainDataProxy.BookRecordAdded -= new EventHandler<BookRecordEventArgs>(OnBookAddedToLibrary);
            if (_fulfillmentID != null && _fulfillmentID != "" && _fulfillmentID.Equals(e.BookRecord.FulfillmentID)) 
            {
                _isBookFulfilled = true;
                _bvm = new BookViewModel(e.BookRecord);
                
                if (_readingView != null) _readingView.requestToClose();
                else
                {
                    OpenBook(_bvm);
                    _isBookFulfilled = false;
                }
            }
        }

        /// <summary>
        /// Drops the file just handled and fulfills the next one; Fulfill does nothing when the
        /// queue is empty.
        /// </summary>
        public void FulfillNext()
        {
            if (fnames.Count > 0)
            {
                fnames.RemoveAt(0);
            }
            Fulfill();
        }

        /// <summary>
        /// Drops the book just copied and copies the next one to the same targetTag.
        /// </summary>
        public void CopyNext()
        {
            if (copyBooks.Count > 0)
            {
                copyBooks.RemoveAt(0);
            }
            CopyBook(targetTag);
        }

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // A key press during or after a drag clears the drag adorner if one is shown.
            if (DragDropHelper.Instance.HasAdorner()) DragDropHelper.Instance.RemoveAdorner();
        }

        /// <summary>
        /// Offers Copy only for file drops and marks the event handled so no other handler changes
        /// the effect.
        /// </summary>
        private void MainWindow_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Decides only when the source allows Copy; otherwise the event is left unhandled with the
        /// source's effects.
        /// </summary>
        private void MainWindow_DragOver(object sender, DragEventArgs e)
        {
            if ((e.AllowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Set when a drop, or CopyAndAddBookToLibrary, brings in a book that should open as soon
        /// as it is added. BookAdded opens LastAddedBooks[0], or closes the current reading view
        /// first so OnBookClosed can open it; BookAddedFailed clears it.
        /// </summary>
        private bool _isBookDropped = false;
        /// <summary>
        /// Accepted only when this is the only window of the application, so nothing is added while
        /// a dialog is open. The flag is set if at least one file is a PDF or EPUB, but every
        /// dropped file is passed to AddBook.
        /// </summary>
        private void MainWindow_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && Application.Current.Windows.Count == 1)
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop) as String[];
                foreach (var file in files)
                {
                    if (ModelUtils.GetFileType(file) == FILE_TYPE.PDF || ModelUtils.GetFileType(file) == FILE_TYPE.EPUB)
                    {
                        _isBookDropped = true;
                        break;
                    }
                }

                // Clears the old additions and selection so that onLastAddedBooksChanged selects
                // just the newly added books.
                _viewModel.LastAddedBooks.Clear();
                listView.SelectedItems.Clear();
                // AddBook is queued at Background priority, so the drop handler returns to the
                // drag source before the import starts.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, (ThreadStart)(
                    () =>
                    {
                        _viewModel.AddBook(files);
                    }));
            }
        }

        /// <summary>
        /// Runs after Fulfill. The guard flag is cleared first because OpenBookWithoutLibrary
        /// returns early while it is set. A pending file path wins over reopening the last
        /// session's book.
        /// </summary>
        private void LibraryLoaded()
        {
            _isOpeningBook = false;
            if (BookToOpenPath != "")
            {
                OpenBookWithoutLibrary(BookToOpenPath);
            }
            else if (_settings.IsBookOpen)
            {
                if (_viewModel.LastReadBook.Count != 0)
                    OpenBook(_viewModel.LastReadBook[0]);
                else
                {
                    BacktoLibrary();
                }
            }
        }

        /// <summary>
        /// Only acts on books that arrived through a drop or a copy; other additions leave the open
        /// book alone.
        /// </summary>
        private void BookAdded()
        {
            if (_isBookDropped)
            {
                // With a book already on screen the view is closed first, and OnBookClosed opens
                // LastAddedBooks[0] from a timer and clears the flag.
                if (_readingView != null)
                    _readingView.requestToClose();
                else
                {
                    OpenBook(_viewModel.LastAddedBooks[0]);
                    _isBookDropped = false;
                }
            }
        }

        private void BookAddedFailed()
        {
            _isBookDropped = false;
        }

		/// <summary>
		/// The check runs later at Background priority and reads Left, Top and WindowState at that
		/// time, not when the event is raised.
		/// </summary>
		protected override void OnLocationChanged(System.EventArgs e)
		{
			// Store current window location in the settings if the window isn't minimized
			// or maximized.
            base.OnLocationChanged(e);
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (ThreadStart)(
                () =>
                {
                    if (_isLoaded && WindowState == WindowState.Normal)
                    {
                        Point location = new Point(this.Left, this.Top);
                        _settings.WindowLocation = location;
                    }
                }));
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo info)
		{
			// Store current window size in the settings if the window isn't minimized or
			// maximized.
			base.OnRenderSizeChanged(info);
			// Only a normal window stores its size, so a maximized size never becomes the restore
			// size.
			if (_isLoaded && WindowState == WindowState.Normal)
			{
				_settings.WindowSize = RenderSize;
			}
            // In library mode the tile list width depends on the window size; see
            // UpdateListViewWidth.
            if (_readingView == null) UpdateListViewWidth();
		}

		/// <summary>
		/// A minimized window is stored as Normal, so the next start never opens minimized.
		/// </summary>
		protected override void OnStateChanged(System.EventArgs e)
		{
			base.OnStateChanged(e);
			if (_isLoaded)
			{
                if (WindowState != WindowState.Minimized)
					_settings.WindowState = this.WindowState;
                else
                    _settings.WindowState = WindowState.Normal;
			}
		}

		/// <summary>
		/// On the first run the window is centred at 80 percent of the primary screen in each
		/// direction (1920 x 1080 gives 1536 x 864) and that size is saved. Otherwise the saved
		/// location is used, and the saved state is applied at SourceInitialized, once the native
		/// window exists.
		/// </summary>
		private void ApplySettings()
		{
			Size size = _settings.WindowSize;
			this.Width = size.Width;
			this.Height = size.Height;
			Point location = _settings.WindowLocation;
			if (_settings.IsFirstRun)
			{
				this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
				this.Height = SystemParameters.PrimaryScreenHeight * 0.8;
				this.Width = SystemParameters.PrimaryScreenWidth * 0.8;
				_settings.WindowSize = new Size(this.Width, this.Height);
			}
			else
			{
				this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
				this.Left = location.X;
				this.Top = location.Y;
				this.SourceInitialized += delegate
				{
					this.WindowState = _settings.WindowState;
				};
			}
		}

        /// <summary>
        /// Restores the saved all-items sort and selects the first shelf; the selection change runs
        /// ListBox_SelectionChanged, which applies the all-items filter.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            comboBoxSort.SelectedIndex = _settings.AllItemsSortOrder;
            listBoxBookshelves.SelectedIndex = 0;
        }

        /// <summary>
        /// Keeps column widths within limits while a header gripper is dragged: Title cannot go
        /// below 80, Thumbnail is fixed at 38, and any other column cannot go below 40. For
        /// example, dragging Author to 25 sets it back to 40. A drag that does not come from a
        /// header's thumb is ignored.
        /// </summary>
        void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Thumb senderthumb = e.OriginalSource as Thumb;
            GridViewColumnHeader thumbHeader = senderthumb.TemplatedParent as GridViewColumnHeader;
            if (thumbHeader != null)
            {
                if (thumbHeader.Tag.Equals("Title") && thumbHeader.Column.ActualWidth < 80)
                {
                    thumbHeader.Column.Width = 80;
                }
                else if (thumbHeader.Tag.Equals("Thumbnail"))
                {
                    thumbHeader.Column.Width = 38;
                }
                else if (thumbHeader.Column.ActualWidth < 40)
                {
                    thumbHeader.Column.Width = 40;
                }
            }
        }

        /// <summary>
        /// Selects each added book whose container already exists. StatusChanged is also subscribed
        /// so that books whose containers are generated later are selected by
        /// ItemContainerGenerator_StatusChanged.
        /// </summary>
        void onLastAddedBooksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                listView.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;

                ListViewItem listViewItem = null;
                foreach (Object item in e.NewItems)
                {
                    listViewItem = listView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                    if (listViewItem != null)
                    {
                        listViewItem.IsSelected = true;
                        // Scrolls to the first selected item, which is not always the item just
                        // selected.
                        listView.ScrollIntoView(listView.SelectedItem);
                        listViewItem.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// One-shot: it unsubscribes as soon as containers exist. It then selects every book in
        /// LastAddedBooks, or, with none (as after OnBookClosed), queues DelayedAction at Input
        /// priority to focus the already selected item.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (listView.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                ListViewItem listViewItem = null;

                listView.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;

                if (_viewModel.LastAddedBooks.Count != 0)
                {
                    foreach (BookViewModel item in _viewModel.LastAddedBooks)
                    {
                        listViewItem = listView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                        if (listViewItem != null)
                        {                            
                            listViewItem.IsSelected = true;
                            listView.ScrollIntoView(listView.SelectedItem);
                            listViewItem.Focus();                            
                        }
                    }
                }
                else
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(DelayedAction));
                }
            }
        }
        /// <summary>
        /// Focuses the selected item's container if one exists; with no selection or no container
        /// it does nothing.
        /// </summary>
        private void DelayedAction()
        {
            ListViewItem listViewItem = listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as ListViewItem;
            if (listViewItem != null) listViewItem.Focus();
        }

        /// <summary>
        /// A new shelf is the last entry of LibraryTags. Its container is selected now if it
        /// exists, and item_Loaded then focuses it and starts editing its name.
        /// BookshelfItemContainerGenerator_StatusChanged repeats these steps when the container is
        /// generated later.
        /// </summary>
        void onTagAdded(object sender, TagEventArgs e)
        {
            listBoxBookshelves.ItemContainerGenerator.StatusChanged += BookshelfItemContainerGenerator_StatusChanged;
            ListBoxItem listBoxItem = listBoxBookshelves.ItemContainerGenerator.ContainerFromIndex(_viewModel.LibraryTags.Count - 1) as ListBoxItem;
            if (listBoxItem != null)
            {
                listBoxItem.Loaded += new RoutedEventHandler(item_Loaded);
                
                // Reset so that the next LostFocus records the new item instead of committing a
                // rename.
                currentEditItem = null;
                listBoxItem.IsSelected = true;
                listBoxBookshelves.ScrollIntoView(listBoxBookshelves.SelectedItem);
            }
        }

        /// <summary>
        /// One-shot Loaded handler: focuses the new shelf item and switches its EditableTextBlock,
        /// found by name in the item's visual tree, into editing.
        /// </summary>
        private void item_Loaded(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)sender;
            item.Loaded -= new RoutedEventHandler(item_Loaded);
            item.Focus();
            EditableTextBlock listBoxItemText = FindByName("editableBookshelf", item) as EditableTextBlock;
            listBoxItemText.Editable = true;            
        }

        /// <summary>
        /// A shelf created through "new bookshelf" in the copy command gets the books selected then
        /// at its first change, when it is named. The flag is cleared in every case.
        /// </summary>
        private void onTagChanged(object sender, TagEventArgs e)
        {
            // The books were captured in CopyToBookshelf_Executed before the shelf was created.
            if (_isCopytoNewBookshelf)
            {
                foreach (BookViewModel item in _newBookshelfBooks)
                {
                    item.Book.AttachTag(e.Tag);
                }
            }
            _isCopytoNewBookshelf = false;
            // When a user shelf is selected, its filter runs again so that books just tagged
            // appear in the list.
            if (listBoxBookshelves.SelectedIndex > systemBookshelfLastIndex) _viewModel.FilterTag();
        }

        /// <summary>
        /// After a shelf is removed, the selection returns to the all-items shelf.
        /// </summary>
        void onTagRemoved(object sender, TagEventArgs e)
        {
            listBoxBookshelves.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs once after container generation, then selects and prepares the newest shelf as
        /// onTagAdded does.
        /// </summary>
        void BookshelfItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (listBoxBookshelves.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                listBoxBookshelves.ItemContainerGenerator.StatusChanged -= BookshelfItemContainerGenerator_StatusChanged;
                ListBoxItem listBoxItem = listBoxBookshelves.ItemContainerGenerator.ContainerFromIndex(_viewModel.LibraryTags.Count - 1) as ListBoxItem;
                if (listBoxItem != null)
                {
                    listBoxItem.Loaded += new RoutedEventHandler(item_Loaded);
                    currentEditItem = null;
                    listBoxItem.IsSelected = true;
                    listBoxBookshelves.ScrollIntoView(listBoxBookshelves.SelectedItem);
                }
            }

        }

        /// <summary>
        /// The device submenu is shown only when devices exist. With no selected book the event is
        /// marked handled, so no context menu opens.
        /// </summary>
        private void ListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (MainDataProxy.Instance.DeviceList.Count == 0)
                menuComputerDevice.Visibility = Visibility.Collapsed;
            else
                menuComputerDevice.Visibility = Visibility.Visible;
            if (listView.SelectedItem == null) e.Handled = true;
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to its ListViewItem, so a double click
        /// on a header or on empty space finds none and does nothing.
        /// </summary>
        public void ListView_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject source = (DependencyObject)e.OriginalSource;

            while (source != null && !(source is ListViewItem))
                source = VisualTreeHelper.GetParent(source);

            if (source == null) return;

            BookViewModel bvm = (BookViewModel)((ListViewItem)source).DataContext;
            OpenBook(bvm);
        }

        void ListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {            
            listView.Focus();            
        }

        /// <summary>
        /// On system shelves Delete removes books from the library instead of from a shelf.
        /// </summary>
        private void updateDelShortcut()
        {
            Commands.RemoveFromBookshelf.InputGestures.Clear();
            Commands.RemoveBook.InputGestures.Clear();
            Commands.RemoveBook.InputGestures.Add(new KeyGesture(Key.Delete));
        }

        /// <summary>
        /// Each system shelf applies its filter and sort; setting comboBoxSort.SelectedIndex runs
        /// ComboBoxSort_SelectionChanged, which re-sorts. All items, borrowed and purchased use the
        /// saved sort; not read, recently added and user shelves sort by date added, and recently
        /// read by last read. An index of -1 matches no branch and only clears selectedTag.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBoxBookshelves.SelectedIndex == 0)
            {
                _viewModel.NoFiltering();
                comboBoxSort.SelectedIndex = _settings.AllItemsSortOrder;
                updateDelShortcut();
            }
            if (listBoxBookshelves.SelectedIndex == 1)
            {
                _viewModel.FilterNotRead();
                comboBoxSort.SelectedIndex = (int)SortOrder.DateAdded;
                updateDelShortcut();

            }
            if (listBoxBookshelves.SelectedIndex == 2)
            {
                _viewModel.FilterBorrowed();
                comboBoxSort.SelectedIndex = _settings.BorrowedSortOrder;
                updateDelShortcut();
            }
            if (listBoxBookshelves.SelectedIndex == 3)
            {
                _viewModel.FilterPurchased();
                comboBoxSort.SelectedIndex = _settings.PurchasedSortOrder;
                updateDelShortcut();
            }
            if (listBoxBookshelves.SelectedIndex == 4)
            {
                _viewModel.FilterRecentlyRead();
                comboBoxSort.SelectedIndex = (int)SortOrder.LastRead;
                updateDelShortcut();
            }
            if (listBoxBookshelves.SelectedIndex == 5)
            {
                _viewModel.FilterRecentlyAdded();
                comboBoxSort.SelectedIndex = (int)SortOrder.DateAdded;
                updateDelShortcut();
            }
            // User shelves point Delete at RemoveFromBookshelf instead of RemoveBook.
            if (listBoxBookshelves.SelectedIndex > systemBookshelfLastIndex)
            {
                currentEditItem = null;
                _viewModel.selectedTag = listBoxBookshelves.SelectedItem as TagVO;
                _viewModel.FilterTag();
                comboBoxSort.SelectedIndex = (int)SortOrder.DateAdded;
                Commands.RemoveBook.InputGestures.Clear();
                Commands.RemoveFromBookshelf.InputGestures.Clear();
                Commands.RemoveFromBookshelf.InputGestures.Add(new KeyGesture(Key.Delete));
            }
            else
            {
                _viewModel.selectedTag = null;
            }
		
            // Keeps the selection, or the first book, in view after the filter has changed the
            // list.
            if (listView.SelectedItem != null) listView.ScrollIntoView(listView.SelectedItem);
            else if (listView.Items.Count > 0)
            {
                listView.ScrollIntoView(listView.Items[0]);
            }
            _viewModel.UpdateExpiration();
        }

        /// <summary>
        /// Closing handler. A disabled window (during a timed reopen, for example) refuses to
        /// close. In reading mode the close is cancelled and turned into a reading-view close with
        /// _isCloseBookWindow set; the BookClosed handler then cleans up and shuts down.
        /// </summary>
        private void WindowClose_Click(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsEnabled == false)
            {
                e.Cancel = true;
                return;
            }
            if (_readingView != null)
            {
                e.Cancel = true;
                _isCloseBookWindow = true;
                _readingView.requestToClose();
            }
            else _viewModel.CleanUp();
        }

        /// <summary>
        /// The reading view's navigation panel limit depends on the window width.
        /// </summary>
        void MainWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_readingView != null)
            {
                _readingView.UpdateNavPanelMaxWidth();
            }
        }

        public void SetDestLibrary(IntPtr libHandle)
        {
            _viewModel.SetDestLibrary(libHandle);
        }

        /// <summary>
        /// Brings this window and every other window except the one named AppWindow to the front,
        /// then opens without forcing activation.
        /// </summary>
        private void OpenBook(BookViewModel bvm)
        {
            Activate();
            this.Topmost = true;
            this.Topmost = false;

            foreach (Window item in Application.Current.Windows) 
            {
                if (item.Name != "AppWindow")
                {
                    item.Topmost = true;
                    item.Topmost = false;
                }
            }

            OpenBook(bvm, false);
        }

        /// <summary>
        /// Book handed from OnBookClosed to Timer_OnTick.
        /// </summary>
        BookViewModel timerBVM;

        /// <summary>
        /// Fires once: the timer is stopped and its handler removed, the window disabled by
        /// OnBookClosed is re-enabled, and the pending book is opened.
        /// </summary>
        private void Timer_OnTick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            (sender as DispatcherTimer).Tick -= new EventHandler(Timer_OnTick);
            Instance.IsEnabled = true;
            OpenBook(timerBVM, false);
        }

        /// <summary>
        /// Shows the library layout and records that no book is open, so the next start does not
        /// try to reopen one.
        /// </summary>
        private void BacktoLibrary()
        {
            libArea.Visibility = System.Windows.Visibility.Visible;
            libraryMenu.Visibility = System.Windows.Visibility.Visible;
            readingMenu.Visibility = System.Windows.Visibility.Collapsed;
            editMenu.Visibility = System.Windows.Visibility.Collapsed;
            Title = WINDOW_TITLE;
            _settings.IsBookOpen = false;
        }

        /// <summary>
        /// Three outcomes: the file is missing, the reader fails with an error code, or the reading
        /// view is created. On failure in reading mode the library is shown first, so the dialog
        /// appears over it. Activation and passhash failures call this method again later from
        /// their handlers.
        /// </summary>
        private void OpenBook(BookViewModel bvm, bool forceActivateIfFailed)
        {
            // Only books with an expiration and no permission error have their expiry refreshed;
            // the thumbnail banner is cleared so it is rebuilt from the new state.
            if (bvm.Book.Status.Permission != BOOK_STATUS_PERMISSION.ERROR && bvm.Book.Expiration.Ticks != 0)
            {
                bvm.Book.UpdateExpiration();
                bvm.ThumbnailBanner = null;
                bvm.ThumbnailBannerText = null;
            }

            if (!bvm.Book.CheckBookExist())
            {
                if (libArea.Visibility == Visibility.Collapsed)
                    BacktoLibrary();
                DE.View.Dialogs.DialogFactory.OpenMissingBook(bvm.Book.Title,bvm.Book.ContentURL);
                bvm.ThumbnailBanner = null;
                bvm.ThumbnailBannerText = null;
            }
            else if (!MainDataProxy.Instance.InitReader(bvm.Book))
            {
                if (libArea.Visibility == Visibility.Collapsed)
                {
                    BacktoLibrary();
                }
                // Without a reader proxy there is no error code to inspect, so the generic error
                // dialog is shown.
                if (MainDataProxy.Instance.MainReaderDataProxy == null)
                {
                    DE.View.Dialogs.DialogFactory.OpenErrorBook(bvm.Title, bvm.Book.ContentURL);
                }
                else
                {
                    switch (MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.ErrorCode)
                    {
                        // The account that issued the book is not activated here. When a workflow
                        // is created, the book is kept in bookToOpen and the method returns;
                        // ActivationWorkFlowDone retries with force set to true. Without a
                        // workflow the switch falls through to the banner reset below.
                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_USER_NOT_ACTIVATED:
                            bvm.Book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                            bvm.ThumbnailBanner = null;
                            bvm.ThumbnailBannerText = null;
                            string drmUserID = MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.DRMUserID;
                            ActivationWorkflow activationWorkFlow = ActivationManager.Instance.CreateOpenDRMBookActivationWorkflow(bvm.Book, drmUserID, forceActivateIfFailed);
                            if (activationWorkFlow != null)
                            {
                                this.bookToOpen = bvm;

                                activationWorkFlow.WorkFlowDone += new EventHandler(ActivationWorkFlowDone);
                                activationWorkFlow.WorkFlowFailed += new EventHandler(ActivationWorkFlowFailed);
                                activationWorkFlow.StartActivationWorkflow();
                                return;
                            }
                            break;

                        // The passhash dialog is modal; OK stores the passhash and reopens _bvm,
                        // and Cancel clears it. Later prompts for the same book are marked as
                        // retries.
                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_PASSHASH_NOT_FOUND:
                            _bvm = bvm;
                            bvm.Book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                            PasshashDialog passhashDlg = new PasshashDialog(bvm.Title, _isFirstTryPasshashOpen);
                            passhashDlg.FulfillOK += new EventHandler<UserPasswordEventArgs>(OpenPasshashBook_OK);
                            passhashDlg.FulfillCancel += new EventHandler(OpenPasshashBook_Cancel);
                            _isFirstTryPasshashOpen = false;
                            passhashDlg.ShowDialog();
                            break;

                        // Expired books are marked EXPIRED rather than ERROR, so the banner reset
                        // below does not apply to them.
                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_EXPIRED:
                            bvm.Book.Status.Permission = BOOK_STATUS_PERMISSION.EXPIRED;
                            DE.View.Dialogs.DialogFactory.OpenExpiredBook(bvm.Title, bvm);
                            break;

                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_WRONG_DEVICE:
                            bvm.Book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                            DE.View.Dialogs.DialogFactory.OpenBookWithInvalidDevice(bvm.Title);
                            break;

                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_WRONG_DEVICE_TYPE:
                            bvm.Book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                            DE.View.Dialogs.DialogFactory.OpenBookWithInvalidDeviceType(bvm.Title);
                            break;

                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_NO_LOAN_TOKENS_FOUND:
                            bvm.Book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                            DE.View.Dialogs.DialogFactory.OpenTransferLoanBook(bvm.Title);
                            break;

                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_LOAN_NOT_ON_RECORD:
                            bvm.Book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                            DE.View.Dialogs.DialogFactory.OpenReturnedBook(bvm.Title);
                            break;

                        // Unknown codes mark the book as missing.
                        default:
                            bvm.Book.Status.Exist = BOOK_STATUS_EXIST.MISSING;
                            DE.View.Dialogs.DialogFactory.OpenErrorBook(bvm.Title, bvm.Book.ContentURL);
                            break;
                    }
                    if (bvm.Book.Status.Permission == BOOK_STATUS_PERMISSION.ERROR)
                    {
                        bvm.ThumbnailBanner = null;
                        bvm.ThumbnailBannerText = null;
                    }
                }
            }
            else
            {
                // Never more than one reading view; a second open while reading does nothing.
                if (_readingView != null)
                {
                    return;
                }
                // A page count of "0" is taken as metadata never read, so metadata, permissions
                // and tags are loaded before the reading view uses them.
                if (bvm.Book != null && bvm.Book.PageCount == "0")
                {
                    bvm.Book.SetMetaData();
                    bvm.Book.UpdateMetaData();
                    bvm.Book.LoadPermissionData();
                    bvm.Book.SetTagList((MainDataProxy.Instance.CurrentLibrary.Handle));
                    bvm.Book.UpdateTagList();
                }
				
                if (bvm.Book.Type == RECORD_TYPE.EPUB)
                {
                    bvm.Book.UpdateThumbnail();
                }
				
                if (bvm.Book != null) bvm.Book.UpdateData();

                // Permission is reset to BORROWED or PERMANENT on a successful open, replacing any
                // ERROR or EXPIRED set by an earlier failed open.
                if (_viewModel.IsBorrowedItem(bvm))
                    bvm.Book.Status.Permission = BOOK_STATUS_PERMISSION.BORROWED;
                else
                    bvm.Book.Status.Permission = BOOK_STATUS_PERMISSION.PERMANENT;

                libArea.Visibility = Visibility.Collapsed;
                // The reading view is added to contentArea. OnBookClosed removes it and both event
                // subscriptions when the book closes.
                _readingView = new ReadingView(bvm.Book, readingMenu);
                contentArea.Children.Add(_readingView);
                _readingView.BookClosed += OnBookClosed;
                MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.PropertyChanged += currentReaderPropertyChanged;
                Title = "Adobe Digital Editions - " + bvm.Title;
                _readingView.Focus();
                _bvm = bvm;
                readingMenu.Visibility = System.Windows.Visibility.Visible;
                editMenu.Visibility = System.Windows.Visibility.Visible;
                libraryMenu.Visibility = System.Windows.Visibility.Collapsed;

                // Lets LibraryLoaded reopen this book on the next start; the passhash prompt state
                // is reset for the next book.
                _settings.IsBookOpen = true;
                _isFirstTryPasshashOpen = true;

                // Clear the LastAddBooks since the books were opened
                _viewModel.LastAddedBooks.Clear();

            }
        }

        /// <summary>
        /// Opens a file that is not in the library. The guard blocks re-entry until the open
        /// finishes. An invalid name shows a dialog. While a book is on screen the path is stored
        /// and the view is asked to close, and OnBookClosed or OnBookWithoutLibraryClosed then
        /// opens it; the flag stays set until that open clears it.
        /// </summary>
        public void OpenBookWithoutLibrary(String bookToOpenPath)
        {
            if (_isOpeningBook) return;
            _isOpeningBook = true;

            Activate();
            this.Topmost = true;
            this.Topmost = false;

            if (this.WindowState == System.Windows.WindowState.Minimized)
                this.WindowState = _settings.WindowState;

            string fileName = ModelUtils.GetFileName(bookToOpenPath);
            // The primary library's document folder comes from the native library API through
            // ModelUtils.GetMutableString, which supplies the buffer and size, and GetRawPath
            // converts the result.
            string path = ModelUtils.GetRawPath(ModelUtils.GetMutableString((byte[] buffer, ref uint size) => { RMSDK_API.library_getDocumentFolderURL(MainDataProxy.Instance.GetPrimaryLibrary().Handle, buffer, ref size); }));
            if (fileName == "" || !ModelUtils.CheckFileValid(fileName, path))
            {
                _isOpeningBook = false;
                if (_readingView == null)
                {
                    BacktoLibrary();
                }
                DE.View.Dialogs.DialogFactory.OpenInvalidNameBook(fileName);
            }
            else if (_readingView != null)
            {
                BookToOpenPath = bookToOpenPath;
                _readingView.requestToClose();
            }
            else
            {
                BookToOpenPath = "";
                OpenBookWithoutLibraryWhenReadingViewNotExist(bookToOpenPath);
            }
        }

        /// <summary>
        /// Creates a reader directly from the path. A null record means failure: a missing proxy, a
        /// password-protected file and each error code get their own dialog. Every branch clears
        /// _isOpeningBook except the activation branch, which leaves it to ActivationWorkFlowFailed
        /// or to the retry after ActivationWorkFlowDone.
        /// </summary>
        private void OpenBookWithoutLibraryWhenReadingViewNotExist(String bookToOpenPath)
        {
            BookRecordVO _bookVO = MainDataProxy.Instance.InitReaderWithBookPath(bookToOpenPath);
            if (_bookVO == null)
            {
                if (libArea.Visibility == Visibility.Collapsed)
                {
                    BacktoLibrary();
                }
                if (MainDataProxy.Instance.MainReaderDataProxy == null)
                {
                    DE.View.Dialogs.DialogFactory.OpenErrorBook(ModelUtils.GetFileName(bookToOpenPath), bookToOpenPath);
                    _isOpeningBook = false;
                }
                else if (MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.IsPasswordProtected)
                {
                    DE.View.Dialogs.DialogFactory.OpenPasswordProtectedBook(ModelUtils.GetFileName(bookToOpenPath));
                    _isOpeningBook = false;
                }
                else
                {
                    switch (MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.ErrorCode)
                    {
                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_USER_NOT_ACTIVATED:
                            string drmUserID = MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.DRMUserID;

                            // A temporary record built from the path stands in for a library book,
                            // and force is always true on this path.
                            BookRecordVO tempVO = new BookRecordVO(bookToOpenPath);

                            ActivationWorkflow activationWorkFlow = ActivationManager.Instance.CreateOpenDRMBookActivationWorkflow(tempVO, drmUserID, true);
                            // Start activation workflow
                            if (activationWorkFlow != null)
                            {
                                // Kept so ActivationWorkFlowDone can retry this path.
                                this.BookToOpenPath = bookToOpenPath;
                                activationWorkFlow.WorkFlowDone += new EventHandler(ActivationWorkFlowDone);
                                activationWorkFlow.WorkFlowFailed += new EventHandler(ActivationWorkFlowFailed);
                                activationWorkFlow.StartActivationWorkflow();
                                return;
                            }
                            break;

                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_PASSHASH_NOT_FOUND:
                            // Kept so OpenPasshashBookWithoutLibrary_OK can retry, or the cancel
                            // handler can clear it.
                            this.BookToOpenPath = bookToOpenPath;
                            PasshashDialog passhashDlg = new PasshashDialog(ModelUtils.GetFileName(bookToOpenPath), _isFirstTryPasshashOpen);
                            passhashDlg.FulfillOK += new EventHandler<UserPasswordEventArgs>(OpenPasshashBookWithoutLibrary_OK);
                            passhashDlg.FulfillCancel += new EventHandler(OpenPasshashBookWithoutLibrary_Cancel);
                            _isFirstTryPasshashOpen = false;
                            passhashDlg.ShowDialog();
                            break;

                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_EXPIRED:
                            DE.View.Dialogs.DialogFactory.OpenExpiredBookNotInLibrary(ModelUtils.GetFileName(bookToOpenPath));
                            break;

                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_WRONG_DEVICE:
                            DE.View.Dialogs.DialogFactory.OpenBookWithInvalidDevice(ModelUtils.GetFileName(bookToOpenPath));
                            break;

                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_WRONG_DEVICE_TYPE:
                            DE.View.Dialogs.DialogFactory.OpenBookWithInvalidDeviceType(ModelUtils.GetFileName(bookToOpenPath));
                            break;

                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_NO_LOAN_TOKENS_FOUND:
                            DE.View.Dialogs.DialogFactory.OpenTransferLoanBook(ModelUtils.GetFileName(bookToOpenPath));
                            break;

                        case DE.Model.Utils.RET_CODE.RET_RECORD_CORE_LOAN_NOT_ON_RECORD:
                            DE.View.Dialogs.DialogFactory.OpenReturnedBook(ModelUtils.GetFileName(bookToOpenPath));
                            break;

                        default:
                            DE.View.Dialogs.DialogFactory.OpenErrorBook(ModelUtils.GetFileName(bookToOpenPath), bookToOpenPath);
                            break;
                    }
                    _isOpeningBook = false;
                }
            }
            else
            {
                // A reading view opened in the meantime wins, and this request is dropped.
                if (_readingView != null)
                {
                    _isOpeningBook = false;
                    return;
                }
                else
                {
                    // Unlike OpenBook, this path does not set _bvm or _settings.IsBookOpen, and
                    // the view reports its close to OnBookWithoutLibraryClosed.
                    libArea.Visibility = Visibility.Collapsed;
                    _readingView = new ReadingView(_bookVO, readingMenu);
                    contentArea.Children.Add(_readingView);
                    _readingView.BookClosed += OnBookWithoutLibraryClosed;
                    MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.PropertyChanged += currentReaderPropertyChanged;
                    Title = "Adobe Digital Editions - " + ModelUtils.GetFileName(bookToOpenPath);
                    _readingView.Focus();

                    readingMenu.Visibility = System.Windows.Visibility.Visible;
                    editMenu.Visibility = System.Windows.Visibility.Visible;
                    libraryMenu.Visibility = System.Windows.Visibility.Collapsed;
                    _isOpeningBook = false;
                }
            }

        }

        /// <summary>
        /// Stores the passhash and retries the same book through the outer OpenBook; if it is still
        /// rejected, a new dialog opens marked as a retry.
        /// </summary>
        private void OpenPasshashBook_OK(object sender, UserPasswordEventArgs e)
        {
            MainDataProxy.Instance.FulfillmentDataProxy.AddPasshash(e.User, e.Password);
            this.OpenBook(_bvm);
        }

        /// <summary>
        /// The dialog was opened from inside the open path, so the guard flag may still be set; it
        /// is cleared so that OpenBookWithoutLibrary accepts the retry.
        /// </summary>
        private void OpenPasshashBookWithoutLibrary_OK(object sender, UserPasswordEventArgs e)
        {
            MainDataProxy.Instance.FulfillmentDataProxy.AddPasshash(e.User, e.Password);
            _isOpeningBook = false;
            OpenBookWithoutLibrary(BookToOpenPath);
        }

        /// <summary>
        /// Cancel abandons the pending book, and the next prompt counts as a first try again.
        /// </summary>
        private void OpenPasshashBook_Cancel(object sender, EventArgs e)
        {
            _bvm = null;
            _isFirstTryPasshashOpen = true;
        }

        private void OpenPasshashBookWithoutLibrary_Cancel(object sender, EventArgs e)
        {
            this.BookToOpenPath = "";
            _isFirstTryPasshashOpen = true;
        }
        /// <summary>
        /// After activation, data that could not be read before is loaded: metadata and permissions
        /// for a PDF, the thumbnail for an EPUB. Both handlers are removed, then either the library
        /// book is reopened with force set to true or the pending path is retried.
        /// </summary>
        private void ActivationWorkFlowDone(object sender, EventArgs e)
        {
            if (this.bookToOpen != null && this.bookToOpen.Book != null)
            {
                if (this.bookToOpen.Book.Type == RECORD_TYPE.PDF)
                {
                    this.bookToOpen.Book.SetMetaData();
                    this.bookToOpen.Book.UpdateMetaData();
                    this.bookToOpen.Book.LoadPermissionData();
                }
                else if (this.bookToOpen.Book.Type == RECORD_TYPE.EPUB)
                {
                    this.bookToOpen.Book.UpdateThumbnail();
                }
            }
            ActivationWorkflow activationWorkFlow = sender as ActivationWorkflow;
            activationWorkFlow.WorkFlowDone -= new EventHandler(ActivationWorkFlowDone);
            activationWorkFlow.WorkFlowFailed -= new EventHandler(ActivationWorkFlowFailed);
            if (this.bookToOpen != null)
            {
                OpenBook(bookToOpen, true);
                this.bookToOpen = null;
            }
            else if (BookToOpenPath != "")
            {
                OpenBookWithoutLibraryWhenReadingViewNotExist(BookToOpenPath);
                BookToOpenPath = "";
            }
        }

        /// <summary>
        /// Removes both handlers and releases the open guard; the book stays unopened.
        /// </summary>
        private void ActivationWorkFlowFailed(object sender, EventArgs e)
        {
            ActivationWorkflow activationWorkFlow = sender as ActivationWorkflow;

            activationWorkFlow.WorkFlowDone -= new EventHandler(ActivationWorkFlowDone);
            activationWorkFlow.WorkFlowFailed -= new EventHandler(ActivationWorkFlowFailed);
            _isOpeningBook = false;
        }

        /// <summary>
        /// Keeps the window title and automation text in line with read-aloud mode. The title is
        /// taken from the book being read, opened from the library or without it.
        /// </summary>
        private void currentReaderPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Status":
                    // The title is rebuilt from the reader's current book on each Status change,
                    // so it also works for files opened outside the library; other property names
                    // are ignored.
                    string bookTitle = new BookViewModel(MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.CurrentBook).Title;
                    switch (MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.Status)
                    {
                        case READER_STATUS.SPEAK:
                        case READER_STATUS.SPEAK_PLAYING:
                        case READER_STATUS.SPEAK_PAUSED:
                            Title = "Adobe Digital Editions - " + bookTitle + " (Read To Me)";
                            _viewModel.AutomationContent = Title + ". Press Spacebar to play and pause. " + "Press Ctrl + Shift + Plus to increase the speed. Press Ctrl + Shift + Minus to descrease the speed. Press Escape to exit";
                            break;
                        case READER_STATUS.VIEW:
                        default:
                            Title = "Adobe Digital Editions - " + bookTitle;
                            _viewModel.AutomationContent = Title;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Modal item info dialog. The second argument is true in reading mode, and the third only
        /// for a borrowed book that has not expired. ClosedToReadBook opens the chosen book through
        /// OpenItemInfoBook.
        /// </summary>
        private void ShowItemInfo(BookViewModel bvm)
        {
            BookRecordVO bookRecordVO = bvm.Book;
            ItemInfoView itemInfoView = new ItemInfoView(bookRecordVO, _readingView != null, _viewModel.IsBorrowedItem(bvm) && bvm.Book.Status.Permission != BOOK_STATUS_PERMISSION.EXPIRED);
            itemInfoView.ClosedToReadBook += new EventHandler<DE.View.Events.ItemInfoViewCloseEventArgs>(OpenItemInfoBook);
            itemInfoView.Owner = this;
            itemInfoView.ShowDialog();
        }

        /// <summary>
        /// Wraps the record from the dialog in a new view model and opens it with the window
        /// brought to the front.
        /// </summary>
        private void OpenItemInfoBook(object sender, DE.View.Events.ItemInfoViewCloseEventArgs e)
        {
            BookViewModel bvm = new BookViewModel(e.BookRecord);
            OpenBook(bvm);
        }

        void OnBookClosed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The application is closing: WindowClose_Click is removed first, otherwise Shutdown's
            // close would be cancelled again because _readingView is still set.
            if (_isCloseBookWindow)
            {
                _viewModel.CleanUp();
                this.Closing -= WindowClose_Click;
                Application.Current.Shutdown(0);
            }
            else
            {
                // Tears down the view and its two subscriptions before choosing what opens next.
                _readingView.BookClosed -= OnBookClosed;
                contentArea.Children.Remove(_readingView);
                _readingView = null;
                MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.PropertyChanged -= currentReaderPropertyChanged;
                DispatcherTimer timer;
                // The next book opens from a 50 ms DispatcherTimer with the window disabled, so it
                // is created after this close handler has returned; Timer_OnTick re-enables the
                // window.
                if (_isBookDropped)
                {
                    _isBookDropped = false;
                    Instance.IsEnabled = false;
                    timerBVM = _viewModel.LastAddedBooks[0];
                    timer = new DispatcherTimer();
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                    timer.Start();
                    timer.Tick += new EventHandler(Timer_OnTick);
                }
                else if (this._isBookFulfilled)
                {
                    this._isBookFulfilled = false;
                    Instance.IsEnabled = false;
                    timerBVM = _bvm;
                    timer = new DispatcherTimer();
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                    timer.Start();
                    timer.Tick += new EventHandler(Timer_OnTick);
                }
                else if (BookToOpenPath != "")
                {
                    OpenBookWithoutLibraryWhenReadingViewNotExist(BookToOpenPath);
                    BookToOpenPath = "";
                }
                else
                {
                    // First return to the library attaches the size listener that keeps the tile
                    // width in line.
                    if (!_sizeListenerWired)
                    {
                        libArea.SizeChanged += LibArea_SizeChanged;
                        _sizeListenerWired = true;
                    }
                    libArea.Visibility = Visibility.Visible;
                    Title = WINDOW_TITLE;

                    // After regeneration, ItemContainerGenerator_StatusChanged focuses the
                    // selected book, since LastAddedBooks is empty at this point.
                    listView.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;

                    int selectedIndex = listView.SelectedIndex;
                    // With no selection, focus goes to the first container, or to the list if that
                    // has no container.
                    if (selectedIndex < 0) selectedIndex = 0;
                    ListViewItem listViewItem = listView.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListViewItem;
                    if (listViewItem!=null)
                        listViewItem.Focus();
                    else
                        listView.Focus();
                    // The book view model is dropped only after the focus step above, and the
                    // saved sort is put back once the reading view is gone. The reading view
                    // reports its close through BookClosed, and that event lands here. The branches
                    // above pick what happens next, and the branches are tried in order: a
                    // dropped book, then a freshly fulfilled book, then a file path waiting to
                    // open, and only then a plain return to the library.
                    _bvm = null;
                    // Sorting is reset to the last applied sort.
                    listView.Items.SortDescriptions.Clear();
                    listView.Items.SortDescriptions.Add(_lastSortDescription);

                    // The not-read, recently-read and user-shelf lists are filtered again on
                    // return; the other shelves are not.
                    if (listBoxBookshelves.SelectedIndex == 1) _viewModel.FilterNotRead();
                    if (listBoxBookshelves.SelectedIndex == 4) _viewModel.FilterRecentlyRead();
                    if (listBoxBookshelves.SelectedIndex > systemBookshelfLastIndex) _viewModel.FilterTag();

                    readingMenu.Visibility = System.Windows.Visibility.Collapsed;
                    editMenu.Visibility = System.Windows.Visibility.Collapsed;
                    libraryMenu.Visibility = System.Windows.Visibility.Visible;
                    listView.ScrollIntoView(listView.SelectedItem);

                    _settings.IsBookOpen = false;
                }
            }
        }

        /// <summary>
        /// Same close sequence as OnBookClosed for files opened outside the library, except that a
        /// dropped or fulfilled book opens directly without a timer, no container-generation
        /// handler is attached, and user-shelf filters are not reapplied.
        /// </summary>
        void OnBookWithoutLibraryClosed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_isCloseBookWindow)
            {
                _viewModel.CleanUp();
                this.Closing -= WindowClose_Click;
                Application.Current.Shutdown(0);
            }
            else
            {
                _readingView.BookClosed -= OnBookWithoutLibraryClosed;
                contentArea.Children.Remove(_readingView);
                _readingView = null;
                MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.PropertyChanged -= currentReaderPropertyChanged;
                // The pending work is tried in the same order as in OnBookClosed: dropped book,
                // fulfilled book, file path, plain return.
                if (_isBookDropped)
                {
                    OpenBook(_viewModel.LastAddedBooks[0]);
                    _isBookDropped = false;
                }
                else if (this._isBookFulfilled)
                {
                    OpenBook(_bvm);
                    this._isBookFulfilled = false;
                }
				else if (BookToOpenPath != "")
                {
                    OpenBookWithoutLibraryWhenReadingViewNotExist(BookToOpenPath);
                    BookToOpenPath = "";
                }
                else
                {
                    if (!_sizeListenerWired)
                    {
                        libArea.SizeChanged += LibArea_SizeChanged;
                        _sizeListenerWired = true;
                    }
                    libArea.Visibility = Visibility.Visible;
                    Title = WINDOW_TITLE;
                    int selectedIndex = listView.SelectedIndex;
                    if (selectedIndex < 0) selectedIndex = 0;
                    ListViewItem listViewItem = listView.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListViewItem;
                    if (listViewItem != null)
                        listViewItem.Focus();
                    else
                        listView.Focus();
                    _bvm = null;
                    listView.Items.SortDescriptions.Clear();
                    listView.Items.SortDescriptions.Add(_lastSortDescription);
                    if (listBoxBookshelves.SelectedIndex == 1) _viewModel.FilterNotRead();
                    if (listBoxBookshelves.SelectedIndex == 4) _viewModel.FilterRecentlyRead();
                    readingMenu.Visibility = System.Windows.Visibility.Collapsed;
                    editMenu.Visibility = System.Windows.Visibility.Collapsed;
                    libraryMenu.Visibility = System.Windows.Visibility.Visible;
                    _settings.IsBookOpen = false;
                }
            }
        }

        /// <summary>
        /// Recomputes the tile width whenever the library area is resized.
        /// </summary>
        void LibArea_SizeChanged(Object sender, RoutedEventArgs e)
        {
            UpdateListViewWidth();
        }

        /// <summary>
        /// Sorts the list by the clicked header's Tag and keeps comboBoxSort, the arrow adorner,
        /// _lastSortDescription and the saved direction in step. Example: on all items with
        /// AllItemsSortDir = 1, a first click on Author sorts descending; a second click on Author
        /// takes the last branch, sees the arrow is not Ascending, stays Ascending and saves 0. On
        /// the not-read shelf, Date Added starts descending and the next click flips it to
        /// ascending.
        /// </summary>
        private void SortClick(object sender, RoutedEventArgs e)
        {
            if (!_isSortColClicked)
            {
                _isSortColClicked = true;

                GridViewColumnHeader column = sender as GridViewColumnHeader;
                // The Tag strings double as the property names given to SortDescription.
                string sortBy = column.Tag as string;

                if (sortBy.Equals("Title")) comboBoxSort.SelectedIndex = (int)SortOrder.Title;
                if (sortBy.Equals("Author")) comboBoxSort.SelectedIndex = (int)SortOrder.Author;
                if (sortBy.Equals("Publisher")) comboBoxSort.SelectedIndex = (int)SortOrder.Publisher;
                if (sortBy.Equals("LastRead")) comboBoxSort.SelectedIndex = (int)SortOrder.LastRead;
                if (sortBy.Equals("DateAdded")) comboBoxSort.SelectedIndex = (int)SortOrder.DateAdded;
                if (sortBy.Equals("LastPageRead")) comboBoxSort.SelectedIndex = (int)SortOrder.LastPageRead;
                if (sortBy.Equals("Status")) comboBoxSort.SelectedIndex = (int)SortOrder.Status;

                if (_CurSortCol != null)
                {
                    // The old arrow is removed before the sort is cleared and a new arrow is
                    // added.
                    AdornerLayer.GetAdornerLayer(_CurSortCol).Remove(_CurAdorner);
                }
                listView.Items.SortDescriptions.Clear();

                ListSortDirection newDir = ListSortDirection.Ascending;
                //if all books tab selected and it's not previous column
                if (listBoxBookshelves.SelectedIndex <= 0 && _CurSortCol != column)
                {
                    newDir = _settings.AllItemsSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending;
                }
                else if (listBoxBookshelves.SelectedIndex == 2 && _CurSortCol != column)
                {
                    newDir = _settings.BorrowedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending;
                }
                else if (listBoxBookshelves.SelectedIndex == 3 && _CurSortCol != column)
                {
                    newDir = _settings.PurchasedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending;
                }
                else
                {
                    //if we are sorting lastread or date added, regardless of whether it's new col or not,
                    // default sort order should be descending
                    if (sortBy.Equals("DateAdded") || sortBy.Equals("LastRead"))
                    {
                        newDir = ListSortDirection.Descending;
                        if (_CurSortCol == column && _CurAdorner.Direction == newDir)
                            newDir = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (_CurSortCol == column && _CurAdorner.Direction == newDir)
                            newDir = ListSortDirection.Descending;
                    }
                }

                _CurSortCol = column;
                _CurAdorner = new SortAdorner(_CurSortCol, newDir);
                AdornerLayer.GetAdornerLayer(_CurSortCol).Add(_CurAdorner);
                // Kept so the sort can be reapplied when a reading view closes.
                _lastSortDescription = new SortDescription(sortBy, newDir);
                listView.Items.SortDescriptions.Add(_lastSortDescription);

                // Cleared before the settings are written, which raise no click.
                _isSortColClicked = false;

                //save the direction user enters to settings
                if (listBoxBookshelves.SelectedIndex == 0)
                {
                    if (newDir == ListSortDirection.Ascending)
                        _settings.AllItemsSortDir = 0;
                    else
                        _settings.AllItemsSortDir = 1;
                }
                else if (listBoxBookshelves.SelectedIndex == 2)//borrowed
                {
                    if (newDir == ListSortDirection.Ascending)
                        _settings.BorrowedSortDir = 0;
                    else
                        _settings.BorrowedSortDir = 1;
                }
                else if (listBoxBookshelves.SelectedIndex == 3)//purchased
                {
                    if (newDir == ListSortDirection.Ascending)
                        _settings.PurchasedSortDir = 0;
                    else
                        _settings.PurchasedSortDir = 1;
                }
            }
        }
        /// <summary>
        /// Set only while a shelf created by the copy command waits for its first name change;
        /// onTagChanged tags the captured books and clears it.
        /// </summary>
        bool _isCopytoNewBookshelf = false;
        /// <summary>
        /// Books captured at the moment the new shelf was requested.
        /// </summary>
        List<BookViewModel> _newBookshelfBooks;

        void OpenBook_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Exactly one selected book and library mode; Space and Enter depend on this.
            e.CanExecute = listView.SelectedItems.Count == 1 && _readingView == null;
        }
        void OpenExplorer_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Also requires that the selected book's file is not marked missing.
            e.CanExecute = listView.SelectedItems.Count == 1 && _readingView == null && ((BookViewModel)listView.SelectedItem).Book.Status.Exist != BOOK_STATUS_EXIST.MISSING;
        }
        void RemoveBook_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = listView.SelectedItem != null;
        }
        /// <summary>
        /// The selected book is used when the list has focus; otherwise the last-read panel's book
        /// is opened.
        /// </summary>
        void OpenBook_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            BookViewModel bvm;
            if (IsListViewFocused())
            {
                bvm = (BookViewModel)listView.SelectedItem;
            }
            else
            {
                bvm = _viewModel.LastReadBook[0];
            }
            OpenBook(bvm);            
        }

        void AddBook_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _readingView == null;
        }

        /// <summary>
        /// The old additions and selection are cleared so that only the books from this add are
        /// selected afterwards.
        /// </summary>
        void AddBook_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.LastAddedBooks.Clear();
            listView.SelectedItems.Clear();
            _viewModel.AddBook();            
        }

        /// <summary>
        /// Only for a book opened from outside the library, with its reader still present.
        /// </summary>
        void CopyAndAddBookToLibrary_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _readingView != null && _readingView.IsEnabled && 
                        MainDataProxy.Instance.MainReaderDataProxy != null && 
                        !MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.IsLaunchfromLibrary;
        }

        /// <summary>
        /// Copies the open loose file into the library and opens the copy. When the confirmation
        /// dialog is on and the user declines, nothing happens; with it off, the dialog's view
        /// model confirms directly. An empty path from CopyBookToLibrary stops here. Setting
        /// _isBookDropped makes BookAdded close the current view and open the copy.
        /// </summary>
        void CopyAndAddBookToLibrary_Executed(Object sender, ExecutedRoutedEventArgs e)
        {

            if (CopyAndAddBookToLibraryDialogViewModel.IsShowDialog)
            {
                if (!DE.View.Dialogs.DialogFactory.CopyAndAddBookToLibrary(
                    ModelUtils.GetFileName(MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.CurrentBook.ContentURL)))
                {
                    return;
                }
            }
            else
            {
                CopyAndAddBookToLibraryDialogViewModel viewmodel = new CopyAndAddBookToLibraryDialogViewModel();
                viewmodel.Confirm();
            }

            string addedPath = MainDataProxy.Instance.CopyBookToLibrary(MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.CurrentBook.ContentURL);
            if (addedPath == "")
            {
                return;
            }
            string[] files = new string[1] { addedPath };
            _isBookDropped = true;

            _viewModel.LastAddedBooks.Clear();
            listView.SelectedItems.Clear();
            _viewModel.AddBook(files);
        }

        void All_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// In list view the header's Click runs SortClick, so repeating the shortcut toggles the
        /// direction. In tile view only the combo index is set, which re-sorts only when the index
        /// changes.
        /// </summary>
        void SortBookByTitle_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (btnListView.IsChecked == true)
                FindByName("titleHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            else
                comboBoxSort.SelectedIndex = (int)SortOrder.Title;
        }

        void SortBookByAuthor_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (btnListView.IsChecked == true)
                FindByName("authorHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            else
                comboBoxSort.SelectedIndex = (int)SortOrder.Author;
        }

        void SortBookByPublisher_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (btnListView.IsChecked == true)
                FindByName("publisherHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            else
                comboBoxSort.SelectedIndex = (int)SortOrder.Publisher;
        }

        void SortBookByDateAdded_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (btnListView.IsChecked == true)
                FindByName("dateAddedHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            else
                comboBoxSort.SelectedIndex = (int)SortOrder.DateAdded;
        }

        void SortBookByLastRead_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (btnListView.IsChecked == true)
                FindByName("lastReadHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            else
                comboBoxSort.SelectedIndex = (int)SortOrder.LastRead;
        }

        void SortBookByPages_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (btnListView.IsChecked == true)
                FindByName("lastPageReadHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            else
                comboBoxSort.SelectedIndex = (int)SortOrder.LastPageRead;
        }

        void SortBookByStatus_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (btnListView.IsChecked == true)
                FindByName("statusHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            else
                comboBoxSort.SelectedIndex = (int)SortOrder.Status;
        }

        /// <summary>
        /// Tears down the current view directly with BookClosed unsubscribed, so OnBookClosed's
        /// return to the library does not run. The first recent book whose title equals the
        /// parameter is opened; books with the same title resolve to the first match.
        /// </summary>
        void ReadRecentBook_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (_readingView != null)
            {
                _readingView.BookClosed -= OnBookClosed;
                _readingView.requestToClose();
                
                contentArea.Children.Remove(_readingView);
                _readingView = null;
                MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.PropertyChanged -= currentReaderPropertyChanged;
            }
            foreach (BookViewModel bvm in _viewModel.RecentReadBooks)
                if (e.Parameter.Equals(bvm.Title))
                {
                    OpenBook(bvm);
                    break;
                }
        }


        /// <summary>
        /// Two-phase: while confirmation is on and not yet given, only a dialog is shown (borrowed,
        /// plain or device variant). The removal itself happens on a later call, when isConfirmed
        /// is set or the dialog is off, and isConfirmed is reset after it.
        /// </summary>
        void RemoveBook_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            bool isBorrowed = false;
            if (RemoveBookDialogViewModel.isShowDialog && !RemoveBookDialogViewModel.isConfirmed)
            {
                if (IsListViewFocused())
                {
                    BookViewModel bvmlibrary = null;
                    // The borrowed dialog is chosen when any selected book is borrowed; the loop
                    // stops at the first one.
                    foreach (var item in listView.SelectedItems)
                    {
                        BookViewModel bvm = (BookViewModel)item;
                        bvmlibrary = bvm;
                        if (_viewModel.IsBorrowedItem(bvm))
                        {
                            isBorrowed = true;
                            break;
                        }
                    }
                    // The primary library has a null Name here; any named library is a device.
                    if (MainDataProxy.Instance.CurrentLibrary.Name == null)
                    {
                        if (isBorrowed)
                            DE.View.Dialogs.DialogFactory.RemoveBorrowedBook();
                        else
                            DE.View.Dialogs.DialogFactory.RemoveBook();
                    }
                    else
                    {
                        DE.View.Dialogs.DialogFactory.RemoveDeviceBook();
                        if (bvmlibrary != null && !IsBookLibraryExist(bvmlibrary))
                            listBoxBookshelves.Focus();
                    }
                }
                else
                {
                    BookViewModel bvm = _viewModel.LastReadBook[0];
                    if (_viewModel.IsBorrowedItem(bvm))
                    {
                        isBorrowed = true;
                    }
                    if (bvm.Book.LibHandle == MainDataProxy.Instance.GetPrimaryLibrary().Handle)
                        if (isBorrowed)
                            DE.View.Dialogs.DialogFactory.RemoveBorrowedBook();
                        else
                            DE.View.Dialogs.DialogFactory.RemoveBook();
                    else
                    {
                        DE.View.Dialogs.DialogFactory.RemoveDeviceBook();
                        if (!IsBookLibraryExist(bvm))
                            listBoxBookshelves.Focus();
                    }

                }
            }
            else
            {
                if (IsListViewFocused())
                {
                    // Books are copied to a list first, since removing them changes SelectedItems
                    // during the loop. Collection stops at the first book whose library is no
                    // longer connected, so books after it are not removed.
                    List<BookViewModel> list = new List<BookViewModel>();
                    foreach (var item in listView.SelectedItems)
                    {
                        BookViewModel bvm = (BookViewModel)item;
                        if (!IsBookLibraryExist(bvm))
                        {
                            break;
                        }
                        list.Add(bvm);
                    }
                    foreach (var bvm in list)
                    {
                        _viewModel.RemoveBook(bvm);
                    }
                }
                else
                {
                    BookViewModel bvm = _viewModel.LastReadBook[0];
                    if (IsBookLibraryExist(bvm))
                    {
                        _viewModel.RemoveBook(bvm);
                    }
                }
                // Reset so the next delete asks again.
                RemoveBookDialogViewModel.isConfirmed = false;
            }
        }

        /// <summary>
        /// Linear search of the connected libraries by handle; false when the book's library is
        /// gone.
        /// </summary>
        public bool IsBookLibraryExist(BookViewModel bvm)
        {
            foreach (var item in MainDataProxy.Instance.ApplicationVO.DeviceLibraryList)
            {
                if (item.Handle == bvm.Book.LibHandle)
                {
                    return true;
                }
            }

            return false;
        }

        void DeselectAll_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            listView.SelectedItems.Clear();
        }

        void OpenItemInfo_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Only while reading a book that came from the library.
            e.CanExecute = _readingView != null && MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.IsLaunchfromLibrary;
        }

        /// <summary>
        /// In reading mode the open book's _bvm is shown; otherwise the selected or last-read book.
        /// </summary>
        void OpenItemInfo_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            BookViewModel bvm;
            if (_readingView != null)
            {
                bvm = _bvm;
            }
            else if (IsListViewFocused())
            {
                bvm = (BookViewModel)listView.SelectedItem;
            }
            else
            {
                bvm = _viewModel.LastReadBook[0];
            }
            ShowItemInfo(bvm);
        }

        void OpenExplorer_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            BookViewModel bvm;
            if (IsListViewFocused())
            {
                bvm = (BookViewModel)listView.SelectedItem;
            }
            else
            {
                bvm = _viewModel.LastReadBook[0];
            }
            _viewModel.OpenExplorer(bvm);
        }

        void CloseBook_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _readingView != null;
        }

        void CloseBook_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            _readingView.requestToClose();
        }

        void SwitchToReadingView_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Goes through the last-read button's handler, which ignores its arguments and opens only
        /// in library mode when a last-read book exists.
        /// </summary>
        void SwitchToReadingView_Executed(Object sender, ExecutedRoutedEventArgs e)
        {       
                BtnLastRead_Click(null, null);            
        }

        void SwitchToLibraryView_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _readingView != null;
        }

        void SwitchToLibraryView_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
             _readingView.requestToClose();   
        }

        void RemoveFromBookshelf_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = listBoxBookshelves.SelectedIndex >systemBookshelfLastIndex;
        }

        /// <summary>
        /// The selection is copied first, since removing a book from the shelf filters it out of
        /// the list and changes SelectedItems.
        /// </summary>
        void RemoveFromBookshelf_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            List<BookViewModel> list = new List<BookViewModel>();
            foreach (BookViewModel item in listView.SelectedItems)
                list.Add(item);
            foreach (BookViewModel bvm in list)
                _viewModel.RemoveFromBookshelf(bvm, listBoxBookshelves.SelectedItem as TagVO);
        }

        void ExitApp_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        void ViewLibrary_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _readingView == null;
        }

        void ViewasThumbnail_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            SelectTileView();
        }

        void ViewasList_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            SelectListView();
        }
        void ReturnBorrowedItem_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Exactly one selected book, and it must be borrowed.
            if (listView.SelectedItems.Count == 1 && _viewModel.IsBorrowedItem((BookViewModel)listView.SelectedItem))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        void LastRead_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _viewModel.LastReadBook.Count > 0;
        }

        void ReturnLastRead_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            if (_viewModel.LastReadBook.Count > 0 && _viewModel.IsBorrowedItem(_viewModel.LastReadBook[0]))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Same two-phase confirmation as RemoveBook_Executed: the dialog first, the return on a
        /// later confirmed call, then the flag is reset.
        /// </summary>
        void ReturnBorrowedItem_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            BookViewModel bvm;
            if (IsListViewFocused())
            {
                bvm = (BookViewModel)listView.SelectedItem;
            }
            else
            {
                bvm = _viewModel.LastReadBook[0];
            }
            if (ReturnBookDialogViewModel.isShowDialog && !ReturnBookDialogViewModel.isConfirmed)
            {
                DE.View.Dialogs.DialogFactory.ReturnBook(bvm.Book.Title);
            }
            else
            {
                _viewModel.ReturnBorrowedItem(bvm.Book);
                ReturnBookDialogViewModel.isConfirmed = false;
            }
        }

        public void ReturnBorrowedItem(BookRecordVO item)
        {
            _viewModel.ReturnBorrowedItem(item);
        }

        void ActivateComputer_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_readingView == null  && ActivationManager.Instance.IsNeedActivate());
        }

        /// <summary>
        /// Existing anonymous activations are upgraded; otherwise a new activation starts.
        /// </summary>
        void ActivateComputer_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (ActivationManager.Instance.HasAnonymousActivations())
            {
                ActivationManager.Instance.UpgradeAnonymousOnDemand();
            }
            else
            {
                ActivationManager.Instance.ActivateOnDemand();
            }
        }
        void DeactivateComputer_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_readingView == null && ActivationManager.Instance.HasActivations());
        }

        void DeactivateComputer_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            ActivationManager.Instance.Deactivate();
        }

        void ShowActivations_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ActivationManager.Instance.HasIDActivations() );
        }

        void ShowActivations_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            ActivationManager.Instance.ShowActivationInfo();
        }
        void AddBookshelf_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_readingView == null);
        }

        /// <summary>
        /// The next default name is set before the shelf is added, and onTagAdded then starts
        /// editing it.
        /// </summary>
        void AddBookshelf_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.SetNextTagName();
            _viewModel.AddBookshelf();
        }

        void RemoveBookshelf_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = listBoxBookshelves.SelectedIndex > systemBookshelfLastIndex;            
        }

        /// <summary>
        /// Two-phase confirmation again: dialog first, removal on a later confirmed call.
        /// </summary>
        void RemoveBookshelf_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            TagVO tag = listBoxBookshelves.SelectedItem as TagVO;
            if (RemoveBookshelfDialogViewModel.isShowDialog && !RemoveBookshelfDialogViewModel.isConfirmed)
            {
                DE.View.Dialogs.DialogFactory.RemoveBookshelf(tag.Name);
            }
            else
            {
                _viewModel.RemoveBookshelf(tag);
                RemoveBookshelfDialogViewModel.isConfirmed = false;
            }
        }

        /// <summary>
        /// Starts a rename on the selected shelf. currentEditItem is reset because the first
        /// LostFocus after editing starts, when focus moves into the edit box, should only record
        /// the item.
        /// </summary>
        void RenameBookshelf_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            ListBoxItem item = listBoxBookshelves.ItemContainerGenerator.ContainerFromItem(listBoxBookshelves.SelectedItem) as ListBoxItem;
            currentEditItem = null;
            listBoxBookshelves.ScrollIntoView(item);
            item.Focus();
            EditableTextBlock listBoxItemText = FindByName("editableBookshelf", item) as EditableTextBlock;
            listBoxItemText.Editable = true;
        }

        void Print_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Only for library books, and only when the reader's permissions allow printing.
            e.CanExecute = _readingView != null && MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.IsLaunchfromLibrary    
                && DE.Model.Utils.PermissionEnforceHelper.IsPrintAllowed(MainDataProxy.Instance.MainReaderDataProxy.ReaderVO);
        }

        void Print_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            MainDataProxy.Instance.PrintDataProxy.OpenPrintDialog(MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.CurrentBook);
        }
        /// <summary>
        /// True when the list or any generated item container has keyboard focus; false for an
        /// empty list.
        /// </summary>
        private bool IsListViewFocused()
        {
            ListViewItem listViewItem = null;
            if (listView.IsFocused)
            {
                return true;
            }
            else
            {
                foreach (BookViewModel item in listView.Items)
                {
                    listViewItem = listView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                    if (listViewItem != null && listViewItem.IsFocused)
                    {
                        return true;
                    }
                }

                if (listView.Items.Count > 0)
                {
                    listViewItem = listView.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
                    return listViewItem != null && listViewItem.IsFocused;
                }
                else return false;
            }            
        }

        /// <summary>
        /// The last-read panel selects its book while focused and drops the selection on LostFocus,
        /// so its highlight follows focus.
        /// </summary>
        private void GridLastRead_GotFocus(object sender, RoutedEventArgs e)
        {            
            if (_viewModel.LastReadBook.Count != 0)
            {
                if (gridLastRead.SelectedIndex == -1)
                    gridLastRead.SelectedIndex = 0;
            }
        }

        private void GridLastRead_LostFocus(object sender, RoutedEventArgs e)
        {
            gridLastRead.SelectedIndex = -1;
        }

        /// <summary>
        /// In list view, once its visual tree exists, the matching header Click runs SortClick,
        /// which owns the direction and arrow. Otherwise a SortDescription is built: all items,
        /// borrowed and purchased use their saved direction, other shelves use fixed defaults with
        /// last read and date added descending. Example: purchased shelf, Author, PurchasedSortDir
        /// = 1, so Author descending. An index of -1 keeps the previous _lastSortDescription.
        /// </summary>
        private void ComboBoxSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            // FindByName can only find headers after the list's template has built its visual
            // children.
            if (btnListView.IsChecked == true && VisualTreeHelper.GetChildrenCount(listView) > 0)
            {
                
                if (comboBoxSort.SelectedIndex == (int)SortOrder.Title) FindByName("titleHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                if (comboBoxSort.SelectedIndex == (int)SortOrder.Author) FindByName("authorHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                if (comboBoxSort.SelectedIndex == (int)SortOrder.Publisher) FindByName("publisherHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                if (comboBoxSort.SelectedIndex == (int)SortOrder.LastRead) FindByName("lastReadHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                if (comboBoxSort.SelectedIndex == (int)SortOrder.DateAdded) FindByName("dateAddedHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                if (comboBoxSort.SelectedIndex == (int)SortOrder.LastPageRead) FindByName("lastPageReadHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                if (comboBoxSort.SelectedIndex == (int)SortOrder.Status) FindByName("statusHeader", listView).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
            else
            {
                listView.Items.SortDescriptions.Clear();
                
                if (listBoxBookshelves.SelectedIndex == 0)
                {
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Title)
                        _lastSortDescription = new SortDescription("Title",
                            _settings.AllItemsSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Author) 
                        _lastSortDescription = new SortDescription("Author",
                            _settings.AllItemsSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Publisher) 
                        _lastSortDescription = new SortDescription("Publisher",
                            _settings.AllItemsSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.LastRead) 
                        _lastSortDescription = new SortDescription("LastRead",
                            _settings.AllItemsSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.DateAdded) 
                        _lastSortDescription = new SortDescription("DateAdded",
                            _settings.AllItemsSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.LastPageRead) 
                        _lastSortDescription = new SortDescription("LastPageRead",
                            _settings.AllItemsSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Status) 
                        _lastSortDescription = new SortDescription("Status",
                            _settings.AllItemsSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                }
                else if (listBoxBookshelves.SelectedIndex == 2)
                {
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Title) 
                        _lastSortDescription = new SortDescription("Title",
                            _settings.BorrowedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Author)
                        _lastSortDescription = new SortDescription("Author",
                            _settings.BorrowedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Publisher)
                        _lastSortDescription = new SortDescription("Publisher",
                            _settings.BorrowedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.LastRead) 
                        _lastSortDescription = new SortDescription("LastRead",
                            _settings.BorrowedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.DateAdded)
                        _lastSortDescription = new SortDescription("DateAdded",
                            _settings.BorrowedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.LastPageRead) 
                        _lastSortDescription = new SortDescription("LastPageRead",
                            _settings.BorrowedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Status) 
                        _lastSortDescription = new SortDescription("Status",
                            _settings.BorrowedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                }
                else if (listBoxBookshelves.SelectedIndex == 3)
                {
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Title)
                        _lastSortDescription = new SortDescription("Title",
                            _settings.PurchasedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Author) 
                        _lastSortDescription = new SortDescription("Author",
                            _settings.PurchasedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Publisher) 
                        _lastSortDescription = new SortDescription("Publisher",
                            _settings.PurchasedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.LastRead)
                        _lastSortDescription = new SortDescription("LastRead",
                            _settings.PurchasedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.DateAdded)
                        _lastSortDescription = new SortDescription("DateAdded",
                            _settings.PurchasedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.LastPageRead) 
                        _lastSortDescription = new SortDescription("LastPageRead",
                            _settings.PurchasedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Status)
                        _lastSortDescription = new SortDescription("Status",
                            _settings.PurchasedSortDir == 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
                }
                else
                {
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Title)
                        _lastSortDescription = new SortDescription("Title", ListSortDirection.Ascending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Author)
                        _lastSortDescription = new SortDescription("Author", ListSortDirection.Ascending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Publisher)
                        _lastSortDescription = new SortDescription("Publisher", ListSortDirection.Ascending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.LastRead)
                        _lastSortDescription = new SortDescription("LastRead", ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.DateAdded)
                        _lastSortDescription = new SortDescription("DateAdded", ListSortDirection.Descending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.LastPageRead)
                        _lastSortDescription = new SortDescription("LastPageRead", ListSortDirection.Ascending);
                    if (comboBoxSort.SelectedIndex == (int)SortOrder.Status)
                        _lastSortDescription = new SortDescription("Status", ListSortDirection.Ascending);
                }
                listView.Items.SortDescriptions.Add(_lastSortDescription);
            }
            // The order is saved only for the three shelves with stored sorts, and only after
            // Loaded. The direction is saved here only in tile view, since SortClick saves it in
            // list view.
            if (_isLoaded && listBoxBookshelves.SelectedIndex == 0)
            {
                _settings.AllItemsSortOrder = comboBoxSort.SelectedIndex;
                if (btnTileView.IsChecked == true)
                    if (_lastSortDescription.Direction == ListSortDirection.Ascending)
                        _settings.AllItemsSortDir = 0;
                    else
                        _settings.AllItemsSortDir = 1;
            }
            else if (_isLoaded && listBoxBookshelves.SelectedIndex == 2)
            {
                _settings.BorrowedSortOrder = comboBoxSort.SelectedIndex;
                if (btnTileView.IsChecked == true)
                    if (_lastSortDescription.Direction == ListSortDirection.Ascending)
                        _settings.BorrowedSortDir = 0;
                    else
                        _settings.BorrowedSortDir = 1;
            }
            else if (_isLoaded && listBoxBookshelves.SelectedIndex == 3)
            {
                _settings.PurchasedSortOrder = comboBoxSort.SelectedIndex;
                if (btnTileView.IsChecked == true)
                    if (_lastSortDescription.Direction == ListSortDirection.Ascending)
                        _settings.PurchasedSortDir = 0;
                    else
                        _settings.PurchasedSortDir = 1;
            }
            _viewModel.UpdateExpiration();
        }

        /// <summary>
        /// Opens the last-read book when one exists.
        /// </summary>
        private void GridLastRead_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(_viewModel.LastReadBook!= null && _viewModel.LastReadBook.Count != 0)
                OpenBook(_viewModel.LastReadBook[0]);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||: the first book is selected when nothing is selected
        /// and either no Ctrl or Shift key is held or Tab is down. Shift+Tab into the list
        /// therefore selects it, while a Ctrl+click does not.
        /// </summary>
        private void ListView_GotFocus(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedIndex == -1 &&
                (!Keyboard.IsKeyDown(Key.LeftCtrl) &&
                !Keyboard.IsKeyDown(Key.LeftShift) &&
                !Keyboard.IsKeyDown(Key.RightCtrl) &&
                !Keyboard.IsKeyDown(Key.RightShift) ||
                Keyboard.IsKeyDown(Key.Tab)))
                listView.SelectedIndex = 0;
        }

        /// <summary>
        /// Depth-first search of the visual tree with an explicit stack, visiting only
        /// FrameworkElement children; it returns the first element with the name, or null if none.
        /// </summary>
        private FrameworkElement FindByName(string name, FrameworkElement root)
        {
            Stack<FrameworkElement> tree = new Stack<FrameworkElement>();
            tree.Push(root);

            while (tree.Count > 0)
            {
                FrameworkElement current = tree.Pop();
                if (current.Name == name)
                    return current;

                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; ++i)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is FrameworkElement)
                        tree.Push((FrameworkElement)child);
                }
            }

            return null;
        }

        /// <summary>
        /// Restores the saved left column width and sizes the last-read column to match.
        /// </summary>
        private void gridLeftColumn_Loaded(object sender, RoutedEventArgs e)
        {
            leftCol.Width = new GridLength(_settings.LibraryLeftColumnWidth, GridUnitType.Pixel);
            lastReadCol.Width = leftCol.ActualWidth;
        }

        private void BtnTileView_Click(object sender, RoutedEventArgs e)
        {
            SelectTileView();
        }

        private void BtnListView_Click(object sender, RoutedEventArgs e)
        {
             SelectListView();
        }

        /// <summary>
        /// Updates the toolbar toggles and menu checks together, saves the choice, and recomputes
        /// the width, since only the tile view gets an explicit width when maximized.
        /// </summary>
        private void SelectTileView()
        {
            btnListView.IsChecked = false;
            btnTileView.IsChecked = true;
            listView.View = gridRightColumn.FindResource("TileView") as ViewBase;

            menuViewasList.IsChecked = false;
            menuViewasThumbnail.IsChecked = true;

            _settings.LibraryContentView = TILE_VIEW;
            UpdateListViewWidth();

            _viewModel.UpdateExpiration();
        }

        /// <summary>
        /// A maximized window in library mode gives the list an explicit width: libArea width minus
        /// the saved left column, such as 1600 - 300 = 1300. A result of zero or less, and every
        /// other state, uses NaN, which means automatic width.
        /// </summary>
        private void UpdateListViewWidth()
        {
            if (WindowState == System.Windows.WindowState.Maximized && _readingView == null)
            {
                double newWidth = libArea.ActualWidth - _settings.LibraryLeftColumnWidth;
                if (newWidth > 0)
                    listView.Width = newWidth;
                else
                    listView.Width = Double.NaN;
            }
            else
            {
                listView.Width = Double.NaN;
            }
        }

        private void SelectListView()
        {
            btnTileView.IsChecked = false;
            btnListView.IsChecked = true;
            listView.View = gridRightColumn.FindResource("GridView") as GridView;

            menuViewasList.IsChecked = true;
            menuViewasThumbnail.IsChecked = false;

            _settings.LibraryContentView = LIST_VIEW;

            _viewModel.UpdateExpiration();
        }

        /// <summary>
        /// Caps the left column at 525, keeps the last-read column matched, and saves the width
        /// only while at least 10 pixels of libArea remain (libArea 1000 and column 995 is not
        /// saved). Only the tile view gets the maximized width formula here.
        /// </summary>
        private void GridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (leftCol.Width.Value > 525)
                leftCol.Width = new GridLength(525);
            lastReadCol.Width = leftCol.ActualWidth;
            if (leftCol.ActualWidth < libArea.ActualWidth - 10)
            {
                _settings.LibraryLeftColumnWidth = lastReadCol.Width;
            }
            if (WindowState == System.Windows.WindowState.Maximized
                && (btnTileView.IsChecked == true && _readingView == null))
            {
                double newWidth = libArea.ActualWidth - _settings.LibraryLeftColumnWidth;
                if (newWidth > 0)
                    listView.Width = newWidth;
                else
                    listView.Width = Double.NaN;
            }
            else
            {
                listView.Width = Double.NaN;
            }
        }

        /// <summary>
        /// Narrow right column: below 250 the sort combo and label are hidden, below 99 the view
        /// buttons too. At 150 the combo is hidden but the buttons stay.
        /// </summary>
        private void GridRightColumn_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (gridRightColumn.ActualWidth < 250)
            {
                comboBoxSort.Visibility = Visibility.Collapsed;
                lblAllItems.Visibility = Visibility.Collapsed;
            }
            else
            {
                comboBoxSort.Visibility = Visibility.Visible;
                lblAllItems.Visibility = Visibility.Visible;
            }

            if (gridRightColumn.ActualWidth < 99)
            {
                btnTileView.Visibility = Visibility.Collapsed;
                btnListView.Visibility = Visibility.Collapsed;
                
            }
            else
            {
                btnTileView.Visibility = Visibility.Visible;
                btnListView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Ignores its arguments, which lets SwitchToReadingView_Executed call it with nulls.
        /// </summary>
        private void BtnLastRead_Click(object sender, RoutedEventArgs e)
        {
            if (_readingView == null && _viewModel.LastReadBook != null && _viewModel.LastReadBook.Count != 0)
                OpenBook(_viewModel.LastReadBook[0]);            
        }

        private void HighContrastChanged(Object sender, HighContrastEventArgs e)
        {
            UpdateHighContrast();
        }

        /// <summary>
        /// Swaps gridOptions' resources for the normal, black or white high-contrast set; a new
        /// dictionary replaces the old one on each change.
        /// </summary>
        private void UpdateHighContrast()
        {
            ResourceDictionary dictionary = new ResourceDictionary();

            switch (_highContrastDetector.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    dictionary.Source = new Uri("View\\Resources\\ReadingViewResourcesNormal.xaml", UriKind.Relative);
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                    dictionary.Source = new Uri("View\\Resources\\ReadingViewResourcesHCBlack.xaml", UriKind.Relative);
                    break;

                case HIGH_CONTRAST_STATUS.WHITE:
                    dictionary.Source = new Uri("View\\Resources\\ReadingViewResourcesHCWhite.xaml", UriKind.Relative);
                    break;

            }
            gridOptions.Resources = dictionary;
        }

        /// <summary>
        /// Commits or abandons a shelf rename when focus leaves the list. The first LostFocus after
        /// an edit starts only records the item. Empty text restores the stored name after Enter or
        /// ends the edit otherwise. Escape restores the name and returns. Unchanged text ends the
        /// edit. An invalid name shows a dialog and reverts; a valid one is applied and saved.
        /// </summary>
        private void ListBoxBookshelves_LostFocus(Object sender, RoutedEventArgs e)
        {
            if (listBoxBookshelves.SelectedIndex > systemBookshelfLastIndex)
            {
                ListBoxItem selectedListBoxItem = listBoxBookshelves.ItemContainerGenerator.ContainerFromItem(listBoxBookshelves.SelectedItem) as ListBoxItem;
                if (currentEditItem == null)
                {
                    currentEditItem = selectedListBoxItem;
                }
                else
                {
                    // Reset so the next F2 can start a rename.
                    preKey = Key.None;
                    EditableTextBlock listBoxItemText = FindByName("editableBookshelf", selectedListBoxItem) as EditableTextBlock;
                    if (listBoxItemText.ContentTextBox.Text.Trim() == String.Empty)
                    {
                        if (listBoxItemText.IsEnterPressed)
                        {
                           
                            listBoxItemText.Text = (listBoxBookshelves.SelectedItem as TagVO).Name;
                            listBoxItemText.ContentTextBlock.Text = listBoxItemText.Text;
                            listBoxItemText.IsEnterPressed = false;
                        }
                        else
                        {
                            listBoxItemText.IsApplyText = false;
                            listBoxItemText.Editable = false;
                        }
                    }
                    else
                    {
                        // After Enter, Text holds the stored name again, so the comparison below
                        // measures the typed text against the current shelf name.
                        if (listBoxItemText.IsEnterPressed)
                        {
                            listBoxItemText.Text = (listBoxBookshelves.SelectedItem as TagVO).Name;
                            listBoxItemText.IsEnterPressed = false;
                        }

                        if (listBoxItemText.IsEscPressed)
                        {
                            listBoxItemText.Editable = true;
                            listBoxItemText.Text = (listBoxBookshelves.SelectedItem as TagVO).Name;
                            listBoxItemText.ContentTextBlock.Text = listBoxItemText.Text;
                            listBoxItemText.IsEscPressed = false;
                            return;
                        }

                        if (listBoxItemText.ContentTextBox.Text.Trim() == listBoxItemText.Text.Trim())
                        {
                            listBoxItemText.IsApplyText = false;
                            listBoxItemText.Editable = false;
                            return;
                        }

                        bool canRename = _viewModel.IsValidTagName(listBoxItemText.ContentTextBox.Text.Trim());
                        if (!canRename)
                        {
                            DE.View.Dialogs.DialogFactory.RenameBookshelf(listBoxItemText.ContentTextBox.Text.Trim());
                            listBoxItemText.IsApplyText = false;
                            listBoxItemText.Editable = false;
                            listBoxItemText.ContentTextBox.Text = listBoxItemText.Text;
                            return;
                        }

                        // IsApplyText is set off and then on, so the assignment is always a
                        // change; the name given to the view model is read from Text after that.
                        listBoxItemText.IsApplyText = false;
                        listBoxItemText.IsApplyText = true;
                        listBoxItemText.Editable = false;
                        _viewModel.RenameBookshelf(listBoxBookshelves.SelectedItem as TagVO, listBoxItemText.Text.Trim());
                        (listBoxBookshelves.SelectedItem as TagVO).AutoName = listBoxItemText.Text.Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking a user shelf starts editing. currentEditItem is cleared unless that same
        /// item is already being edited, so the next LostFocus is treated as the move into the edit
        /// box.
        /// </summary>
        private void ListBoxBookshelves_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listBoxBookshelves.SelectedIndex > systemBookshelfLastIndex)
            {
                ListBoxItem selectedListBoxItem = listBoxBookshelves.ItemContainerGenerator.ContainerFromItem(listBoxBookshelves.SelectedItem) as ListBoxItem;
                EditableTextBlock listBoxItemText = FindByName("editableBookshelf", selectedListBoxItem) as EditableTextBlock;
                if (currentEditItem != selectedListBoxItem ||
                    (currentEditItem == selectedListBoxItem && !listBoxItemText.Editable)) currentEditItem = null;
                listBoxItemText.Editable = true;
            }
        }

        /// <summary>
        /// Hit-tests the point and walks up the visual tree until an element maps to an item
        /// through ItemFromContainer. Returns null when nothing was hit or the walk reaches the
        /// list box itself.
        /// </summary>
        static object GetDataFromListBox(ListBox source, Point point)
        {
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (element != null && data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }
                    if (element == source)
                    {
                        return null;
                    }
                }
                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Handles books dropped by DragDropHelper: the bookshelf list is tested first, then the
        /// device list. Only the keys of the dragged dictionary are used.
        /// </summary>
        private void ListBox_Drop(Object sender, DragDropEventArgs e)
        {
            
            ListBox targetListBox = listBoxBookshelves;
                Object data = GetDataFromListBox(targetListBox, e.MouseEvtArgs.GetPosition(targetListBox));
                if (data != null)
                {
                    TagVO destTag = data as TagVO;
                    // System shelves of the primary library take no drops.
                    if (destTag.ID == "SystemBookshelf" && MainDataProxy.Instance.CurrentLibrary == MainDataProxy.Instance.GetPrimaryLibrary()) return;
                    Dictionary<BookViewModel, string> draggedBooks = e.Content as Dictionary<BookViewModel, string>;
                    targetTag = destTag.Handle;
                    
                    // From a device library the books are queued for copying into the primary
                    // library (null destination) with the shelf's tag; in the primary library the
                    // tag is attached directly.
                    if (MainDataProxy.Instance.CurrentLibrary != MainDataProxy.Instance.GetPrimaryLibrary())
                    {
                        foreach (BookViewModel bvm in draggedBooks.Keys)
                        {
                            copyBooks.Add(bvm);
                        }
                        copyBookCount = copyBooks.Count;
                        _viewModel.SetDestLibrary((string)null);
                        CopyBook(destTag.Handle);
                    }
                    else
                    {
                        foreach (BookViewModel bvm in draggedBooks.Keys)
                        {
                            bvm.Book.AttachTag(destTag);
                        }
                    }
                    
                }
                else
                {
                    // A drop on a device queues the books for copying to that device's library,
                    // with no tag.
                    targetListBox = viewDevices.listBoxDevices;
                    data = GetDataFromListBox(targetListBox, e.MouseEvtArgs.GetPosition(targetListBox));
                    if (data != null)
                    {
                        Dictionary<BookViewModel, string> draggedBooks = e.Content as Dictionary<BookViewModel, string>;
                        foreach (BookViewModel bvm in draggedBooks.Keys)
                        {
                            copyBooks.Add(bvm);
                        }
                        copyBookCount = copyBooks.Count;
                        _viewModel.SetDestLibrary((data as DeviceVO).LibHandle);
                        targetTag = IntPtr.Zero;
                        CopyBook(IntPtr.Zero);
                    }
                }

        }

        /// <summary>
        /// Registered with handledEventsToo, so the wheel scrolls the shelf area even after an
        /// inner control has handled it.
        /// </summary>
        void instScroll_Loaded(object sender, RoutedEventArgs e)
        {
            gridBookshelf.AddHandler(Grid.MouseWheelEvent, new RoutedEventHandler(BookshelfMouseWheel), true);
        }

        /// <summary>
        /// A positive Delta (wheel up) reduces the offset: offset 300 with Delta 120 becomes 180.
        /// </summary>
        private void BookshelfMouseWheel(object sender, RoutedEventArgs e)
        {
            MouseWheelEventArgs eArg = (MouseWheelEventArgs)e;
            double change = eArg.Delta;
            double pos = svBookshelf.VerticalOffset;
            svBookshelf.ScrollToVerticalOffset(pos - change);
        }

        /// <summary>
        /// In the primary library the selection is tagged with the chosen shelf, or a new shelf is
        /// created and named first. From a device the books are queued for copying to the primary
        /// library with the matching primary-library shelf tag.
        /// </summary>
        private void CopyToBookshelf_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            if (MainDataProxy.Instance.CurrentLibrary == MainDataProxy.Instance.GetPrimaryLibrary())
            {
                if (e.Parameter.Equals(DE.Properties.Resources.STR_NEWBOOKSHELF))
                {
                    // Taken before the new shelf is selected, which filters the books out of the
                    // selection, and before it is named, which sends the tag change.
                    _newBookshelfBooks = listView.SelectedItems.Cast<BookViewModel>().ToList();
                    _isCopytoNewBookshelf = true;
                    _viewModel.AddBookshelf();
                }
                else
                {
                    foreach (var item in listView.SelectedItems)
                    {
                        BookViewModel bvmlibrary = (BookViewModel)item;
                        bvmlibrary.Book.AttachTag(_viewModel.FindTag((String)e.Parameter));
                    }
                }
            }
            else // copy from computer to tablet
            {
                foreach (var item in listView.SelectedItems)
                {
                    BookViewModel bvm = (BookViewModel)item;
                    copyBooks.Add(bvm);
                }
                copyBookCount = copyBooks.Count;
                _viewModel.SetDestLibrary((string)null);
                targetTag = _viewModel.FindPrimaryLibTag((String)e.Parameter).Handle;
                CopyBook(targetTag);
            }
        }

        /// <summary>
        /// Enabled when at least one selected book lacks the tag, so an empty selection disables
        /// it. A new shelf cannot be the target while a device library is shown.
        /// </summary>
        private void CopyToBookshelf_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            foreach (var item in listView.SelectedItems)
            {
                BookViewModel bvm = (BookViewModel)item;
                if (!bvm.Book.HasTag(_viewModel.FindTag((String)e.Parameter)))
                    e.CanExecute = true;
            }
            if (MainDataProxy.Instance.CurrentLibrary != MainDataProxy.Instance.GetPrimaryLibrary() && e.Parameter == DE.Properties.Resources.STR_NEWBOOKSHELF)
                e.CanExecute = false;
        }

        /// <summary>
        /// The parameter is the destination library's name; the books are copied without a tag.
        /// </summary>
        private void CopyToComputerDevice_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var item in listView.SelectedItems)
            {
                BookViewModel bvm = (BookViewModel)item;
                copyBooks.Add(bvm);
            }
            copyBookCount = copyBooks.Count;
            _viewModel.SetDestLibrary((string)e.Parameter);
            targetTag = IntPtr.Zero;
            CopyBook(IntPtr.Zero);
        }

        /// <summary>
        /// Disabled for the library currently shown, and for the computer while the primary library
        /// is shown.
        /// </summary>
        private void CopyToComputerDevice_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (MainDataProxy.Instance.CurrentLibrary.Name != (String)e.Parameter)
                e.CanExecute = true;
            if (MainDataProxy.Instance.CurrentLibrary == MainDataProxy.Instance.GetPrimaryLibrary() && (String)e.Parameter == DE.Properties.Resources.STR_COMPUTER)
                e.CanExecute = false;
        }

        private void ShowAbout_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            Window aboutWindow = new AboutDialog();
            aboutWindow.ShowDialog();
        }

        private void LaunchHelp_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Opens the help address with the system's default handler; a failure is written to the
        /// console and otherwise ignored.
        /// </summary>
        private void LaunchHelp_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://help.digitaleditions.example/go/digital-editions-1.8-help");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        void GoToBookListView_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _readingView == null;
        }

        void GoToBookListView_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            listView.Focus();
        }

        /// <summary>
        /// Ctrl+Shift+N in the list copies the selection to a new shelf. The modifier tests are bit
        /// checks, so extra modifiers such as Alt still match; Ctrl+N without Shift is
        /// AddBookshelf.
        /// </summary>
        void listView_OnKeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.N && (Keyboard.Modifiers & ModifierKeys.Control) != 0 && (Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                Commands.CopyToBookshelf.Execute(DE.Properties.Resources.STR_NEWBOOKSHELF, null);
            }
        }

        /// <summary>
        /// Queued at Background priority; then the same activate, Topmost toggle and restore steps
        /// as in Fulfill.
        /// </summary>
        public void BringtoFront()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (ThreadStart)(
                () =>
                {
                    Activate();
                    this.Topmost = true;
                    this.Topmost = false;

                    if (this.WindowState == System.Windows.WindowState.Minimized)
                        this.WindowState = _settings.WindowState;
                }));
        }

        /// <summary>
        /// FromElement returns a peer only if one already exists for the window, so this reports
        /// whether UI Automation has already created one.
        /// </summary>
        public static bool HasAutomationPeer()
        {
            AutomationPeer p = UIElementAutomationPeer.FromElement(MainWindow.Instance);
            return p != null;
        }

        /// <summary>
        /// preKey is tracked only on user shelves; see the preKey field.
        /// </summary>
        private void listBoxBookshelves_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && preKey != Key.F2)
            {
                Commands.RenameBookshelf.Execute(null, null);            			
            }
            if(listBoxBookshelves.SelectedIndex > systemBookshelfLastIndex) preKey = e.Key;
        }

        /// <summary>
        /// When a device library is shown (non-null Name), focusing the shelf list switches back to
        /// the primary library: the book list is refilled, the all-items shelf is selected if
        /// nothing is, the device selection is cleared, and the current library is reset.
        /// </summary>
        private void listBoxBookshelves_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_viewModel.PrimaryLibraryBooks != null && MainDataProxy.Instance.ApplicationVO.CurrentDeviceLibrary.Name != null)
            {
                _viewModel.LibraryBooks.Clear();
                foreach (BookViewModel bvm in _viewModel.PrimaryLibraryBooks)
                {
                    _viewModel.LibraryBooks.Add(bvm);
                }

                if (listBoxBookshelves.SelectedIndex == -1) listBoxBookshelves.SelectedIndex = 0;

                ListBox deviceslist = Instance.viewDevices.FindName("listBoxDevices") as ListBox;
                deviceslist.SelectedIndex = -1;
                _viewModel._deviceLibraryVO = MainDataProxy.Instance.GetPrimaryLibrary();
                MainDataProxy.Instance.ApplicationVO.CurrentDeviceLibrary = MainDataProxy.Instance.GetPrimaryLibrary();
            }
        }

        /// <summary>
        /// Shows the device entry of the main menu only when devices exist, as
        /// ListView_ContextMenuOpening does for the context menu.
        /// </summary>
        private void FileMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (MainDataProxy.Instance.DeviceList.Count == 0)
                mainMenuComputerDevice.Visibility = Visibility.Collapsed;
            else
                mainMenuComputerDevice.Visibility = Visibility.Visible;
        }
     
     }
}
