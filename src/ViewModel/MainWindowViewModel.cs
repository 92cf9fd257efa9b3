/*
 * Mirrors the library held by the shared MainDataProxy into observable collections the main window
 * binds to: library books, system and user bookshelves, the last-read and recently read books,
 * recently added books, shelf menu entries and device names. The constructor subscribes to the
 * proxy's events, Init asks the proxy to load a library, and OnLibraryLoaded then fills the
 * collections and raises LibraryLoaded. Filtering sets a predicate on the default collection view
 * of LibraryBooks. The AllDataProperty heading string both shows and records the active filter,
 * and several handlers search it to apply the current filter again after books change. Files
 * picked in the add dialog are queued in BooksToAdded and added one per tick of a dispatcher
 * timer, and the window stays disabled until that queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using Window = System.Windows.Window;
using Dispatcher = System.Windows.Threading.Dispatcher;
using ICommand = System.Windows.Input.ICommand;
using Keyboard = System.Windows.Input.Keyboard;
using DE.Model;
using DE.Model.Fulfillment;
using DE.Model.Events;
using DE.Model.VO;
using DE.Model.Copy;
using DE.Model.Utils;
using DE.View;
using DE.ViewModel.Dialogs;
using Forms = System.Windows.Forms;

namespace DE.ViewModel
{
    public class MainWindowViewModel : ViewModelBase
    {
        #region Declarations
        /// <summary>
        /// Age limit for the recently read and recently added filters, compared with the whole days
        /// of a TimeSpan by strict less-than: 6 days 23 hours gives Days 6 and passes, while
        /// exactly 7 days gives Days 7 and fails.
        /// </summary>
        private const int RECENTLY_DAYS_NUMBER = 7;
        /// <summary>
        /// ID given to every built-in shelf created in AddSystemBookshelves. RefreshUserbookshelf
        /// leaves tags with this ID out of the user shelf menus.
        /// </summary>
        public const string SYSTEM_BOOKSHELF = "SystemBookshelf";
        public const string DEVICE = "Device";
        /// <summary>
        /// The proxy singleton. Loading, adding, removing and tag operations all go through it, and
        /// its events drive most of this class.
        /// </summary>
        public readonly MainDataProxy _mainDataProxy;
        /// <summary>
        /// The library from the most recent LibraryLoaded event. Book additions, removals and
        /// returns are sent to this library.
        /// </summary>
        public DeviceLibraryVO _deviceLibraryVO;
        private ObservableCollection<BookViewModel> _libraryBooks;
        private ObservableCollection<TagVO> _tagList;
        private ObservableCollection<BookViewModel> _recentReadBooks;
        private ObservableCollection<BookViewModel> _lastReadBook;
        private ObservableCollection<BookViewModel> _lastAddedBooks;
        private ObservableCollection<object> _userbookshelves;
        private ObservableCollection<object> _mainMenuUserbookshelves;
        private ObservableCollection<object> _computerDevices;
        /// <summary>
        /// Heading text shown above the list. It is also read back with Contains to tell which
        /// built-in filter is active, so its wording must keep the resource string of that filter.
        /// </summary>
        private string _allDataProperty = string.Empty;
        private string _unCheckedThumbnailViewButtonImage;
        private string _checkedThumbnailViewButtonImage;
        private string _unCheckedListViewButtonImage;
        private string _checkedListViewButtonImage;
        /// <summary>
        /// Native handles of the borrowed and purchased tags of the library that was current when
        /// system shelves were last built. FilterBorrowedCallBack and FilterPurchasedCallBack match
        /// a book's tag handles against them.
        /// </summary>
        public IntPtr BorrowedTag;
        public IntPtr PurchasedTag;
        public TagVO BorrowedTagVO;
        public TagVO PurchasedTagVO;
        /// <summary>
        /// Queue of non-ACSM file paths waiting to be added. Index 0 is the next file handed to the
        /// proxy on a timer tick.
        /// </summary>
        public List<string> BooksToAdded = new List<string>();
        private string _nextTagName;
        private string _autoContent;
        private bool _isLastReadBookVisible;
        private bool _isReadRecentEnabled;
        /// <summary>
        /// Count of books accepted by the latest filter. Each Filter method resets it to 0, assigns
        /// the predicate and then reads it for the heading, so it relies on the view running the
        /// predicate over the items as soon as Filter is assigned.
        /// </summary>
        private int _libraryViewCount;
        private FulfillmentWorkflow workflow;
        public CopyWorkflow copyWorkflow;
        private TagVO _selectedTag;
        /// <summary>
        /// Drives the queued additions. Timer_OnTick stops the timer and detaches itself, so the
        /// tick happens once for each StartAddBook call.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer Timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Backing delegates for the three explicit events below. The OnTag handlers invoke them
        /// after updating LibraryTags or the shelf menus.
        /// </summary>
        private EventHandler<TagEventArgs> tagAdded;
        private EventHandler<TagEventArgs> tagChanged;
        private EventHandler<TagEventArgs> tagRemoved;
        /// <summary>
        /// Fixed list of sort choices built once in the constructor and exposed through
        /// SortComboboxItems.
        /// </summary>
        private readonly CollectionView _sortComboboxItems;
        public delegate void LibraryEventHandler();
        public event LibraryEventHandler LibraryLoaded;
        public event LibraryEventHandler BookAdded;
        public event LibraryEventHandler BookAddedFailed;
        public event EventHandler<TagEventArgs> TagAdded
        {
            add { tagAdded += value; }
            remove { tagAdded -= value; }
        }
        public event EventHandler<TagEventArgs> TagChanged
        {
            add { tagChanged += value; }
            remove { tagChanged -= value; }
        }
        public event EventHandler<TagEventArgs> TagRemoved
        {
            add { tagRemoved += value; }
            remove { tagRemoved -= value; }
        }
        /// <summary>
        /// The user shelf being shown. FilterTag and FilterTagCallBack filter by it, and
        /// OnBookAddedToLibrary attaches every newly added primary-library book to it when it is
        /// non-null.
        /// </summary>
        public TagVO selectedTag
        {
            get { return _selectedTag; }
            set { _selectedTag = value; }
        }
        /// <summary>
        /// Destination library handle for copies. SetDestLibrary must set it before CopyBook
        /// creates a workflow.
        /// </summary>
        private IntPtr dst_lib;
        #endregion
        #region Constructor
        /// <summary>
        /// Subscribes to the proxy events before any library is loaded, so the first LibraryLoaded
        /// reaches OnLibraryLoaded. The collections are created empty here and are filled later by
        /// that handler.
        /// </summary>
        public MainWindowViewModel()
        {
            _mainDataProxy = MainDataProxy.Instance;
            _mainDataProxy.BookRecordAdded += new EventHandler<BookRecordEventArgs>(OnBookAddedToLibrary);
            _mainDataProxy.BookRecordRemoved += new EventHandler<BookRecordEventArgs>(OnBookRemovedToLibrary);
            _mainDataProxy.LibraryLoaded += new EventHandler<DeviceLibraryEventArgs>(OnLibraryLoaded);
            _mainDataProxy.TagAdded += new EventHandler<TagEventArgs>(OnTagAddedToLibrary);
            _mainDataProxy.TagRemoved += new EventHandler<TagEventArgs>(OnTagRemovedToLibrary);
            _mainDataProxy.TagChanged += new EventHandler<TagEventArgs>(OnTagChanged);
            _mainDataProxy.ReaderClosed += new EventHandler<ReaderEventArgs>(OnBookClosed);
            LibraryBooks = new ObservableCollection<BookViewModel>();
            LibraryTags = new ObservableCollection<TagVO>();
            RecentReadBooks = new ObservableCollection<BookViewModel>();
            LastReadBook = new ObservableCollection<BookViewModel>();
            LastAddedBooks = new ObservableCollection<BookViewModel>();
            Userbookshelves = new ObservableCollection<object>();
            MainMenuUserbookshelves = new ObservableCollection<object>();
            ComputerDevices = new ObservableCollection<object>();

            // Each sort option pairs two resource strings. CollectionView wraps the list so the
            // combo box can bind to it and keep a current item.
            IList<SortComboboxItem> list = new List<SortComboboxItem>()
            { 
                new SortComboboxItem(Properties.Resources.STR_TITLE, Properties.Resources.STR_SORTBYTITLE), 
                new SortComboboxItem(Properties.Resources.STR_AUTHOR, Properties.Resources.STR_SORTBYAUTHOR), 
                new SortComboboxItem(Properties.Resources.STR_PUBLISHER, Properties.Resources.STR_SORTBYPUBLISHER), 
                new SortComboboxItem(Properties.Resources.STR_LASTREAD, Properties.Resources.STR_SORTBYLASTREAD),
                new SortComboboxItem(Properties.Resources.STR_DATEADDED, Properties.Resources.STR_SORTBYDATEADDED),
                new SortComboboxItem(Properties.Resources.STR_PAGES, Properties.Resources.STR_SORTBYPAGES), 
                new SortComboboxItem(Properties.Resources.STR_STATUS, Properties.Resources.STR_SORTBYSTATUS) 
            };
            _sortComboboxItems = new CollectionView(list);

            // Keeps ComputerDevices in step with the proxy's device list. The direct call that
            // follows fills it once now, because the handler only runs on later changes.
            this._mainDataProxy.DeviceList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnDeviceListChanged);
            RefreshComputerDevices();

            // Sets the four button image paths for the current contrast mode now, and subscribes
            // so later mode changes set them again.
            UpdateHighContrast();
            HighContrastDetector.Instance.HighContrastStatusChanged += new EventHandler<HighContrastEventArgs>(HighContrastChanged);
        }

        private void HighContrastChanged(object sender, HighContrastEventArgs e)
        {
            UpdateHighContrast();
        }

        /// <summary>
        /// Chooses the image paths for the high contrast status. The checked images are the same in
        /// the three handled cases, and any other status leaves the previous paths in place. The
        /// setters raise PropertyChanged only when a path actually differs.
        /// </summary>
        private void UpdateHighContrast()
        {
            switch (HighContrastDetector.Instance.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    UnCheckedThumbnailViewButtonImage = "/Assets/ThumbnailView_N.png";
                    CheckedThumbnailViewButtonImage = "/Assets/ThumbnailView_S.png";
                    UnCheckedListViewButtonImage = "/Assets/ListView_N.png";
                    CheckedListViewButtonImage = "/Assets/ListView_S.png";
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                    UnCheckedThumbnailViewButtonImage = "/Assets/ThumbnailViewWht_HC.png";
                    CheckedThumbnailViewButtonImage = "/Assets/ThumbnailView_S.png";
                    UnCheckedListViewButtonImage = "/Assets/ListViewWht_HC.png";
                    CheckedListViewButtonImage = "/Assets/ListView_S.png";
                    break;
                case HIGH_CONTRAST_STATUS.WHITE:
                    UnCheckedThumbnailViewButtonImage = "/Assets/ThumbnailViewBlk_HC.png";
                    CheckedThumbnailViewButtonImage = "/Assets/ThumbnailView_S.png";
                    UnCheckedListViewButtonImage = "/Assets/ListViewBlk_HC.png";
                    CheckedListViewButtonImage = "/Assets/ListView_S.png";
                    break;
            }
        }
        #endregion
        #region properties
        public CollectionView SortComboboxItems
        {
            get
            {
                return _sortComboboxItems;
            }
        }

        /// <summary>
        /// Starts the library load. The results arrive later through the proxy's LibraryLoaded
        /// event.
        /// </summary>
        public void Init()
        {
            CreateAllBooks();
        }

        public void CleanUp()
        {
            _mainDataProxy.CleanUp();
        }

        public ObservableCollection<BookViewModel> LibraryBooks
        {
            get { return _libraryBooks; }
            set { _libraryBooks = value; }
        }

        public string AllDataProperty
        {
            get { return _allDataProperty; }
            set
            {
                _allDataProperty = value;
                OnPropertyChanged("AllDataProperty");
            }
        }

        public string NextTagName
        {
            get { return this._nextTagName; }
            set
            {
                this._nextTagName = value;
                OnPropertyChanged("NextTagName");
            }
        }


        public ObservableCollection<TagVO> LibraryTags
        {
            get { return _tagList; }
            private set { _tagList = value; }
        }

        /// <summary>
        /// Null until a tethered library is first loaded. From then on it holds the primary
        /// library's books, which OnBookAddedToLibrary and OnBookRemovedToLibrary keep current
        /// while LibraryBooks shows a device.
        /// </summary>
        public ObservableCollection<BookViewModel> PrimaryLibraryBooks
        {
            get; private set;
        }


        public ObservableCollection<BookViewModel> RecentReadBooks
        {
            get { return this._recentReadBooks; }
            private set { this._recentReadBooks = value; }
        }
        public ObservableCollection<BookViewModel> LastReadBook
        {
            get { return this._lastReadBook; }
            private set { this._lastReadBook = value; }
        }

        public ObservableCollection<BookViewModel> LastAddedBooks
        {
            get { return this._lastAddedBooks; }
            private set { this._lastAddedBooks = value; }
        }

        public ObservableCollection<object> Userbookshelves
        {
            get { return this._userbookshelves; }
            private set { this._userbookshelves = value; }
        }

        /// <summary>
        /// The same entries as Userbookshelves for the File menu, with a separator of its own: an
        /// element can stand in one menu only.
        /// </summary>
        public ObservableCollection<object> MainMenuUserbookshelves
        {
            get { return this._mainMenuUserbookshelves; }
            private set { this._mainMenuUserbookshelves = value; }
        }

        public ObservableCollection<object> ComputerDevices
        {
            get { return this._computerDevices; }
            private set { this._computerDevices = value; }
        }

        public string UnCheckedThumbnailViewButtonImage
        {
            get { return _unCheckedThumbnailViewButtonImage; }
            set
            {
                if (_unCheckedThumbnailViewButtonImage != value)
                {                    
                    _unCheckedThumbnailViewButtonImage = value;
                    OnPropertyChanged("UnCheckedThumbnailViewButtonImage");
                }
            }
        }

        public string CheckedThumbnailViewButtonImage
        {
            get { return _checkedThumbnailViewButtonImage; }
            set
            {
                if (_checkedThumbnailViewButtonImage != value)
                {                    
                    _checkedThumbnailViewButtonImage = value;
                    OnPropertyChanged("CheckedThumbnailViewButtonImage");
                }
            }
        }

        public string UnCheckedListViewButtonImage
        {
            get { return _unCheckedListViewButtonImage; }
            set
            {
                if (_unCheckedListViewButtonImage != value)
                {                    
                    _unCheckedListViewButtonImage = value;
                    OnPropertyChanged("UnCheckedListViewButtonImage");
                }
            }
        }

        public string CheckedListViewButtonImage
        {
            get { return _checkedListViewButtonImage; }
            set
            {
                if (_checkedListViewButtonImage != value)
                {                    
                    _checkedListViewButtonImage = value;
                    OnPropertyChanged("CheckedListViewButtonImage");
                }
            }
        }

        public bool IsLastReadBookVisible
        {
            get { return this._isLastReadBookVisible; }
            set
            {
                this._isLastReadBookVisible = value;
                OnPropertyChanged("IsLastReadBookVisible");
            }
        }
        public bool IsReadRecentEnabled
        {
            get { return this._isReadRecentEnabled; }
            set
            {
                this._isReadRecentEnabled = value;
                OnPropertyChanged("IsReadRecentEnabled");
            }
        }
        /// <summary>
        /// Read from the settings singleton on every get. No change is notified, so the binding
        /// sees only the value read when it is evaluated.
        /// </summary>
        public GridLength LeftColumnWidth
        {
            get
            {
                return new GridLength(ConfigurableWindowSettings.Instance.LibraryLeftColumnWidth, GridUnitType.Pixel);
            }
        }
        #endregion
        /// <summary>
        /// Asks each book to update its expiration. Books whose permission status is ERROR are
        /// skipped, and so are books whose Expiration holds zero ticks, the default DateTime value.
        /// </summary>
        public void UpdateExpiration()
        {
            foreach (BookViewModel item in _libraryBooks)
            {
                if (item.Book.Status.Permission == BOOK_STATUS_PERMISSION.ERROR)
                    continue;
                DateTime time = item.Book.Expiration;
                if (time.Ticks == 0)
                    continue;
                item.Book.UpdateExpiration();
            }
        }

        #region Methods
        #region Public Methods
        private void CreateAllBooks()
        {
            _mainDataProxy.LoadLibrary();
        }

        #endregion
        #region Private Methods
        #region Event Handler

        /// <summary>
        /// Fills the view from a newly loaded library. A non-tethered library gets system and user
        /// shelves plus the books-changed handler. A tethered one first saves the primary books
        /// once into PrimaryLibraryBooks, then clears LibraryBooks. Both then load the books, set
        /// the heading for a tethered library, add the borrowed and purchased tags, refresh the
        /// last-read data from the primary library, and raise LibraryLoaded.
        /// </summary>
        private void OnLibraryLoaded(object sender, DeviceLibraryEventArgs e)
        {
            if (e.DeviceLibrary.Type != "tethered")
            {
                // Attached before any tag is added, so each Add below rebuilds Userbookshelves
                // through RefreshUserbookshelf. The handlers here are attached again on each
                // non-tethered load.
                LibraryTags.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnLibraryTagsChanged);
                // Copies the tag list into a new list, so the sort does not reorder the library's
                // own TagList.
                List<TagVO> orderedList = _mainDataProxy.CurrentLibrary.TagList.Select(tag => tag).ToList<TagVO>();
                orderedList.Sort(CompareTag);
                // System shelves are added first, so they lead LibraryTags ahead of the user tags
                // sorted by name.
                AddSystemBookshelves();
                foreach (TagVO tag in orderedList)
                {
                    LibraryTags.Add(tag);
                }
                // Attached after the initial tags are set up. The AllDataProperty heading stays
                // empty until a filter or NoFiltering runs.
                LibraryBooks.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnLibraryBooksChanged);
            }
            else
            {
                // The primary books are saved only the first time a tethered library loads. Later
                // tethered loads keep that list, which the add and remove handlers keep current.
                if (PrimaryLibraryBooks == null)
                {
                    PrimaryLibraryBooks = new ObservableCollection<BookViewModel>();
                    foreach (BookViewModel book in LibraryBooks)
                    {
                        PrimaryLibraryBooks.Add(book);
                    }
                }
                LibraryBooks.Clear();
            }


            // Wraps every book record of the current library in a new BookViewModel before any is
            // added to the bound collection.
            List<BookViewModel> orderedBookList = _mainDataProxy.CurrentLibrary.BookList.Select(book => new BookViewModel(book)).ToList<BookViewModel>();
            // The splash screen stays up until the first book list is built. The main window is
            // shown only when a splash is still open.
            if (Splasher.Splash != null)
            {
                Splasher.CloseSplash();
                MainWindow.Instance.Show();
            }
            foreach (BookViewModel book in orderedBookList)
            {
                LibraryBooks.Add(book);
                
            }

            // A device library has no shelf filter, so the heading shows the device label, the
            // library name and the book count.
            if (e.DeviceLibrary.Type == "tethered")
                this.NoFiltering(e.DeviceLibrary.Name);
            this._deviceLibraryVO = e.DeviceLibrary;
            // The borrowed and purchased tags go at index 0 and 1 of the loaded library's tag list
            // before its book tags are rebuilt, once: a library selected again keeps them.
            if (!this._deviceLibraryVO.TagList.Contains(BorrowedTagVO))
            {
                // BorrowedTagVO and PurchasedTagVO come from the last AddSystemBookshelves call,
                // which ran only for a non-tethered load.
                this._deviceLibraryVO.TagList.Insert(0, BorrowedTagVO);
                this._deviceLibraryVO.TagList.Insert(1, PurchasedTagVO);
            }
            this._deviceLibraryVO.UpdateBookTagList();
              

            // Lets OnLibraryPropertyChanged refresh the last-read data when this library reports a
            // new RecentReadBookList.
            this._deviceLibraryVO.PropertyChanged += new PropertyChangedEventHandler(OnLibraryPropertyChanged);
           
            // The last-read and recent lists always come from the primary library, even when a
            // device library was just loaded.
            this.LastReadBook.Clear();
            if (this._mainDataProxy.GetPrimaryLibrary().LastReadBook != null)
            {
                this.LastReadBook.Add(new BookViewModel(this._mainDataProxy.GetPrimaryLibrary().LastReadBook));
                this.IsLastReadBookVisible = true;
            }
            else
            {
                this.IsLastReadBookVisible = false;
            }
            this.RecentReadBooks.Clear();
            foreach (BookRecordVO book in this._mainDataProxy.GetPrimaryLibrary().RecentReadBookList)
                this.RecentReadBooks.Add(new BookViewModel(book));

            // Recently read is enabled only while at least one recent book exists.
            if (this.RecentReadBooks.Count ==0)
                this.IsReadRecentEnabled = false;
            else
                this.IsReadRecentEnabled = true;

            LibraryLoaded();
        }

        /// <summary>
        /// Adds the six built-in shelves in this order: all items, not read, borrowed, purchased,
        /// recently read and recently added. Only borrowed and purchased carry a native handle,
        /// taken from the current library, because their filters match on handles. The other four
        /// are matched through the heading text.
        /// </summary>
        private void AddSystemBookshelves()
        {
            this.LibraryTags.Add(new TagVO(SYSTEM_BOOKSHELF, Properties.Resources.STR_ALLITEMS));
            this.LibraryTags.Add(new TagVO(SYSTEM_BOOKSHELF, Properties.Resources.STR_NOTREAD));
            BorrowedTagVO = new TagVO(SYSTEM_BOOKSHELF, Properties.Resources.STR_BORROWED);
            BorrowedTag = DE.Model.Utils.RMSDK_API.library_getBorrowedTag(_mainDataProxy.CurrentLibrary.Handle);
            BorrowedTagVO.Handle = BorrowedTag;
            this.LibraryTags.Add(BorrowedTagVO);
            PurchasedTagVO = new TagVO(SYSTEM_BOOKSHELF, Properties.Resources.STR_PURCHASED);
            PurchasedTag = DE.Model.Utils.RMSDK_API.library_getPurchasedTag(_mainDataProxy.CurrentLibrary.Handle);
            PurchasedTagVO.Handle = PurchasedTag;
            this.LibraryTags.Add(PurchasedTagVO);
            this.LibraryTags.Add(new TagVO(SYSTEM_BOOKSHELF, Properties.Resources.STR_RECENTLYREAD));
            this.LibraryTags.Add(new TagVO(SYSTEM_BOOKSHELF, Properties.Resources.STR_RECENTLYADDED));
        }

        /// <summary>
        /// Orders tags by Name using string.CompareTo, which is a culture-sensitive comparison. A
        /// null Name on the first tag throws.
        /// </summary>
        private static int CompareTag(TagVO x, TagVO y)
        {
            return x.Name.CompareTo(y.Name);
        }

        /// <summary>
        /// Only asks the primary library to create a tag. The new tag reaches LibraryTags through
        /// the proxy's TagAdded event and OnTagAddedToLibrary.
        /// </summary>
        public void AddBookshelf()
        {
            _mainDataProxy.GetPrimaryLibrary().CreateTag();
        }

        public void SetNextTagName()
        {
            NextTagName = _mainDataProxy.GetPrimaryLibrary().GetNextTagName();
        }

        public void RemoveBookshelf(TagVO tag)
        {
            _mainDataProxy.GetPrimaryLibrary().RemoveTag(tag);
        }

        /// <summary>
        /// Detaches the tag, then filters by selectedTag again so the book leaves the shown shelf.
        /// It needs selectedTag to be set, because FilterTag reads its Name.
        /// </summary>
        public void RemoveFromBookshelf(BookViewModel bvm, TagVO tag)
        {
            bvm.Book.DetachTag(tag);           
            this.FilterTag();
        }

        /// <summary>
        /// Returns the primary library's result. Listeners learn of the new name through the
        /// TagChanged event.
        /// </summary>
        public bool RenameBookshelf(TagVO tag, string name)
        {
            return _mainDataProxy.GetPrimaryLibrary().SetTagName(tag.Handle, name);
        }

        public bool IsValidTagName(string name)
        {
            return _mainDataProxy.GetPrimaryLibrary().isValidTagName(name);
        }

        /// <summary>
        /// A book counts as borrowed only when Returnable is exactly "true". The comparison is
        /// case-sensitive, and a null item or null Returnable gives false.
        /// </summary>
        public bool IsBorrowedItem(BookViewModel item)
        {
            if (item == null)
                return false;
            if (item.Book.Returnable != null && item.Book.Returnable == "true")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Runs the return against the library that was last loaded. wf_ReturnDone unsubscribes
        /// when the workflow reports it is done.
        /// </summary>
        public void ReturnBorrowedItem(BookRecordVO item)
        {
            ReturnItemWorkflow wf = new ReturnItemWorkflow(item, this._deviceLibraryVO);
            wf.ReturnDone += new EventHandler(wf_ReturnDone);
            wf.StartReturnItemWorkflow();
        }

        /// <summary>
        /// Removes the handler from the finished workflow. When the borrowed shelf is shown, it
        /// filters again so a returned book drops from the list.
        /// </summary>
        void wf_ReturnDone(object sender, EventArgs e)
        {            
            ReturnItemWorkflow wf = sender as ReturnItemWorkflow;            
            wf.ReturnDone -= new EventHandler(wf_ReturnDone);
            if (this.AllDataProperty.Contains(Properties.Resources.STR_BORROWED))
                this.FilterBorrowed();
        }

        /// <summary>
        /// Same rebuild of LastReadBook, RecentReadBooks and their flags as in OnLibraryLoaded. It
        /// runs only for the RecentReadBookList property.
        /// </summary>
        private void OnLibraryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("RecentReadBookList"))
            {
                //Update last read book list
                this.LastReadBook.Clear();
                if (this._mainDataProxy.GetPrimaryLibrary().LastReadBook != null)
                {
                    this.LastReadBook.Add(new BookViewModel(this._mainDataProxy.GetPrimaryLibrary().LastReadBook));
                    this.IsLastReadBookVisible = true;
                }
                else
                {
                    this.IsLastReadBookVisible = false;
                }
                this.RecentReadBooks.Clear();
                foreach (BookRecordVO book in this._mainDataProxy.GetPrimaryLibrary().RecentReadBookList)
                    this.RecentReadBooks.Add(new BookViewModel(book));

                if (this.RecentReadBooks.Count == 0)
                    this.IsReadRecentEnabled = false;
                else
                    this.IsReadRecentEnabled = true;
            }
        }

        /// <summary>
        /// Routes a new book. For the primary library, LibraryBooks gets it when the primary is
        /// current, and PrimaryLibraryBooks gets it when that list exists. For the current
        /// non-primary library, LibraryBooks gets it and the device heading is reset. A book from
        /// any other library is only checked for permissions.
        /// </summary>
        private void OnBookAddedToLibrary(object sender, BookRecordEventArgs e)
        {
            BookViewModel bvm = new BookViewModel(e.BookRecord);
            if (e.DeviceLibrary == _mainDataProxy.GetPrimaryLibrary())
            {
                // The primary library is not current, so a device is on screen and only the saved
                // primary list takes the book. This branch expects PrimaryLibraryBooks to exist
                // already.
                if (!(_mainDataProxy.GetPrimaryLibrary() == _mainDataProxy.CurrentLibrary))
                    PrimaryLibraryBooks.Add(bvm);
                else
                {
                    this.LibraryBooks.Add(bvm);
                    if (PrimaryLibraryBooks != null)
                        PrimaryLibraryBooks.Add(bvm);
                }

                // Grows with every book added to the primary library and is never cleared in this
                // class.
                this.LastAddedBooks.Add(bvm);

                // A book added while a user shelf is selected is put on that shelf as well, and
                // the shelf is filtered again so it shows.
                if (selectedTag != null)
                {
                    bvm.Book.AttachTag(this.selectedTag);
                    this.FilterTag();
                }
                BookAdded();
                // Purchased is tested before borrowed, so a heading that contains both strings
                // applies the purchased filter.
                if (this.AllDataProperty.Contains(Properties.Resources.STR_PURCHASED))
                    this.FilterPurchased();
                else if (this.AllDataProperty.Contains(Properties.Resources.STR_BORROWED))
                    this.FilterBorrowed();
                // Continues the queue from AddBook: while files remain, another timer tick is
                // started to add the next one.
                if (BooksToAdded.Count > 0)
                    StartAddBook();
            }
            else if (e.DeviceLibrary == _mainDataProxy.CurrentLibrary)
            {
                LibraryBooks.Add(bvm);
                NoFiltering(_mainDataProxy.CurrentLibrary.Name);
            }

            // Applies to books from any library. A book whose permissions are not valid is marked
            // ERROR, which UpdateExpiration later skips.
            if (!bvm.Book.getPermissions().IsValid)
                bvm.Book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
        }

        /// <summary>
        /// Adds the file at the head of the queue. On failure, the file is dropped here and the
        /// next tick is started at once. On success, the file is dropped and the next tick is left
        /// to OnBookAddedToLibrary. The window is enabled again whenever the queue is empty at the
        /// end of the tick.
        /// </summary>
        private void Timer_OnTick(object sender, EventArgs e)
        {
            Timer.Stop();
            Timer.Tick -= new EventHandler(Timer_OnTick);
            if (BooksToAdded.Count > 0)
                if (!_mainDataProxy.AddBookRecord(this._deviceLibraryVO, this.BooksToAdded[0]))
                {
                    if (BooksToAdded.Count > 0)
                        this.BooksToAdded.RemoveAt(0);
                    if (BooksToAdded.Count > 0)
                        StartAddBook();
                }
                else
                {
                    if (BooksToAdded.Count > 0)
                        this.BooksToAdded.RemoveAt(0);
                }

            if (!(BooksToAdded.Count > 0))
                MainWindow.Instance.IsEnabled = true;
        }

        /// <summary>
        /// Arms a single 50 ms tick. The short delay lets the dispatcher handle other work between
        /// two additions.
        /// </summary>
        private void StartAddBook()
        {
            Timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            Timer.Tick += new EventHandler(Timer_OnTick);
            Timer.Start();

        }

        /// <summary>
        /// Removes the first view model that wraps the removed record, matched by reference. The
        /// break is needed because changing a collection while foreach runs over it throws on the
        /// next step.
        /// </summary>
        private void OnBookRemovedToLibrary(object sender, BookRecordEventArgs e)
        {
            foreach (BookViewModel bvm in _libraryBooks)
            {
                if (bvm.Book == e.BookRecord)
                {
                    _libraryBooks.Remove(bvm);
                    break;
                }
            }
            // When a device is shown, the heading is rebuilt so its count matches the remaining
            // books.
            if (this.AllDataProperty.Contains(Properties.Resources.STR_DEVICES))
                this.NoFiltering(_mainDataProxy.CurrentLibrary.Name);
            if (PrimaryLibraryBooks != null)
            {
                foreach (BookViewModel bvm in PrimaryLibraryBooks)
                {
                    if (bvm.Book == e.BookRecord)
                    {
                        PrimaryLibraryBooks.Remove(bvm);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the tag, which through OnLibraryTagsChanged rebuilds the shelf menus, then passes
        /// the event on to this class's own TagAdded listeners.
        /// </summary>
        private void OnTagAddedToLibrary(object sender, TagEventArgs e)
        {
            this.LibraryTags.Add(e.Tag);
            tagAdded(this, e);
        }

        private void OnTagRemovedToLibrary(object sender, TagEventArgs e)
        {
            this.LibraryTags.Remove(e.Tag);
            tagRemoved(this, e);
        }

        /// <summary>
        /// A rename does not change LibraryTags membership, so the shelf menus are rebuilt directly
        /// before the event is passed on.
        /// </summary>
        private void OnTagChanged(object sender, TagEventArgs e)
        {
            this.RefreshUserbookshelf();
            tagChanged(this, e);
        }

        /// <summary>
        /// Copies the last read time, the last page, and the status text from the closed reader's
        /// book into its view model. Then expiration is updated for every book.
        /// </summary>
        private void OnBookClosed(object sender, ReaderEventArgs e)
        {
            foreach (BookViewModel book in _libraryBooks)
            {
                if (book.Book == e.Reader.CurrentBook)
                {
                    book.LastRead = e.Reader.CurrentBook.LastReadTime;
                    book.LastPageRead = new PageRead(e.Reader.CurrentBook);
                    book.Status = e.Reader.CurrentBook.Status.DisplayValue;
                    break;
                }
            }
            this.UpdateExpiration();
        }
        #endregion
        #endregion
        #region Filter/Search
        /// <summary>
        /// Keeps the heading right when the book list changes. All items only recounts, while not
        /// read, recently read and recently added filter again. Tag, borrowed, purchased and device
        /// headings are not handled here.
        /// </summary>
        private void OnLibraryBooksChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (this.AllDataProperty.Contains(Properties.Resources.STR_ALLITEMS))
                this.AllDataProperty = String.Format(Properties.Resources.STR_012, Properties.Resources.STR_BOOKSHELVES, Properties.Resources.STR_ALLITEMS, Convert.ToString(this.LibraryBooks.Count));
            else if (AllDataProperty.Contains(Properties.Resources.STR_NOTREAD))
                this.FilterNotRead();
            else if (AllDataProperty.Contains(Properties.Resources.STR_RECENTLYREAD))
                this.FilterRecentlyRead();
            else if (AllDataProperty.Contains(Properties.Resources.STR_RECENTLYADDED))
                this.FilterRecentlyAdded();
        }
        private void OnLibraryTagsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RefreshUserbookshelf();
        }
        private void OnDeviceListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RefreshComputerDevices();
        }
        /// <summary>
        /// Rebuilds both menus from LibraryTags. For user tags "A" and "B", Userbookshelves becomes
        /// "A", "B", a separator, then the new-bookshelf entry. The main menu gets the same strings
        /// but a separator of its own.
        /// </summary>
        private void RefreshUserbookshelf()
        {
            this.Userbookshelves.Clear();
            foreach (TagVO tag in this.LibraryTags)
            {
                if (tag.ID != SYSTEM_BOOKSHELF)
                    this.Userbookshelves.Add(tag.Name);
            }
            this.Userbookshelves.Add(new Separator());
            this.Userbookshelves.Add(Properties.Resources.STR_NEWBOOKSHELF);
            this.MainMenuUserbookshelves.Clear();
            foreach (object item in this.Userbookshelves)
                this.MainMenuUserbookshelves.Add(item is Separator ? new Separator() : item);
        }
        /// <summary>
        /// The computer entry appears only when at least one device exists. With two devices the
        /// list holds three names, and with none it is empty.
        /// </summary>
        private void RefreshComputerDevices()
        {
            this.ComputerDevices.Clear();
            if (this._mainDataProxy.DeviceList.Count != 0)
            {
                this.ComputerDevices.Add(Properties.Resources.STR_COMPUTER);
            }
            foreach (DeviceVO device in this._mainDataProxy.DeviceList)
            {
                this.ComputerDevices.Add(device.Name);
            }
        }
        /// <summary>
        /// Clears any filter and builds the device heading from the given library name and the full
        /// book count.
        /// </summary>
        private void NoFiltering(string name)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(this.LibraryBooks);
            view.Filter = null;
            this.AllDataProperty = String.Format(Properties.Resources.STR_012, Properties.Resources.STR_DEVICES,
                name, Convert.ToString(this.LibraryBooks.Count));
        }
        /// <summary>
        /// Clears any filter and shows the all-items heading with the full count.
        /// OnLibraryBooksChanged recognises this heading later.
        /// </summary>
        public void NoFiltering()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(this.LibraryBooks);
            view.Filter = null;
            this.AllDataProperty = String.Format(Properties.Resources.STR_012, Properties.Resources.STR_BOOKSHELVES, Properties.Resources.STR_ALLITEMS, Convert.ToString(this.LibraryBooks.Count));

        }
        public void FilterRecentlyRead()
        {
            _libraryViewCount = 0;
            ICollectionView view = CollectionViewSource.GetDefaultView(this.LibraryBooks);
            view.Filter = new Predicate<object>(FilterRecentlyReadCallBack);
            this.AllDataProperty = String.Format(Properties.Resources.STR_012, Properties.Resources.STR_BOOKSHELVES, Properties.Resources.STR_RECENTLYREAD, Convert.ToString(this._libraryViewCount));
        }
        /// <summary>
        /// Accepts books last read less than RECENTLY_DAYS_NUMBER whole days ago, counting each one
        /// accepted. An item that is not a BookViewModel is rejected.
        /// </summary>
        public bool FilterRecentlyReadCallBack(object obj)
        {
            BookViewModel item = obj as BookViewModel;
            if (item == null)
                return false;
            if ((DateTime.Now - item.Book.LastReadTime).Days < RECENTLY_DAYS_NUMBER)
            {
                ++this._libraryViewCount;
                return true;
            }
            return false;
        }

        public void FilterBorrowed()
        {
            _libraryViewCount = 0;
            ICollectionView view = CollectionViewSource.GetDefaultView(this.LibraryBooks);
            view.Filter = new Predicate<object>(FilterBorrowedCallBack);
            this.AllDataProperty = String.Format(Properties.Resources.STR_012, Properties.Resources.STR_BOOKSHELVES, Properties.Resources.STR_BORROWED, Convert.ToString(this._libraryViewCount));
        }

        public void FilterPurchased()
        {
            _libraryViewCount = 0;
            ICollectionView view = CollectionViewSource.GetDefaultView(this.LibraryBooks);
            view.Filter = new Predicate<object>(FilterPurchasedCallBack);
            this.AllDataProperty = String.Format(Properties.Resources.STR_012, Properties.Resources.STR_BOOKSHELVES, Properties.Resources.STR_PURCHASED, Convert.ToString(this._libraryViewCount));
        }

        /// <summary>
        /// Accepts a book when any of its tags has the purchased handle saved at load time. It
        /// counts each book accepted once.
        /// </summary>
        public bool FilterPurchasedCallBack(object obj)
        {
            BookViewModel item = obj as BookViewModel;
            if (item == null)
                return false;
            foreach (TagVO tag in item.Book.TagList)
            {
                if (tag.Handle == PurchasedTag)
                {
                    ++this._libraryViewCount;
                    return true;
                }
            }
            return false;
        }

        public bool FilterBorrowedCallBack(object obj)
        {
            BookViewModel item = obj as BookViewModel;
            if (item == null)
                return false;
            foreach (TagVO tag in item.Book.TagList)
            {
                if (tag.Handle == BorrowedTag)
                {
                    ++this._libraryViewCount;
                    return true;
                }
            }
            return false;
        }

        public void FilterRecentlyAdded()
        {
            _libraryViewCount = 0;
            ICollectionView view = CollectionViewSource.GetDefaultView(this.LibraryBooks);
            view.Filter = new Predicate<object>(FilterRecentlyAddedCallBack);
            this.AllDataProperty = String.Format(Properties.Resources.STR_012, Properties.Resources.STR_BOOKSHELVES, Properties.Resources.STR_RECENTLYADDED, Convert.ToString(this._libraryViewCount));
        }

        /// <summary>
        /// Same day test as FilterRecentlyReadCallBack, applied to the book's creation time instead
        /// of its last read time.
        /// </summary>
        public bool FilterRecentlyAddedCallBack(object obj)
        {
            BookViewModel item = obj as BookViewModel;
            if (item == null)
                return false;
            if ((DateTime.Now - item.Book.CreationTime).Days < RECENTLY_DAYS_NUMBER)
            {
                ++this._libraryViewCount;
                return true;
            }
            return false;
        }

        public void FilterNotRead()
        {
            _libraryViewCount = 0;
            ICollectionView view = CollectionViewSource.GetDefaultView(this.LibraryBooks);
            view.Filter = new Predicate<object>(FilterNotReadCallBack);
            this.AllDataProperty = String.Format(Properties.Resources.STR_012, Properties.Resources.STR_BOOKSHELVES, Properties.Resources.STR_NOTREAD, Convert.ToString(this._libraryViewCount));
        }

        /// <summary>
        /// Accepts only books whose progress is NEW.
        /// </summary>
        public bool FilterNotReadCallBack(object obj)
        {
            BookViewModel item = obj as BookViewModel;
            if (item == null)
                return false;
            if (item.Book.Status.Progress == BOOK_STATUS_PROGRESS.NEW)
            {
                ++this._libraryViewCount;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs selectedTag to be non-null, because its Name goes into the heading.
        /// </summary>
        public void FilterTag()
        {
            _libraryViewCount = 0;
            ICollectionView view = CollectionViewSource.GetDefaultView(this.LibraryBooks);
            view.Filter = new Predicate<object>(FilterTagCallBack);
            this.AllDataProperty = String.Format(Properties.Resources.STR_012, Properties.Resources.STR_BOOKSHELVES, Convert.ToString(this.selectedTag.Name), Convert.ToString(this._libraryViewCount));
        }

        /// <summary>
        /// Both lookups go through the current library, which may be a device library rather than
        /// the primary one.
        /// </summary>
        public TagVO FindTag(string name)
        {
            return MainDataProxy.Instance.CurrentLibrary.FindTag(name);
        }

        public TagVO FindPrimaryLibTag(string name)
        {
            return MainDataProxy.Instance.CurrentLibrary.FindPrimaryLibTag(name);
        }

        /// <summary>
        /// Membership uses TagList.Contains, so it depends on how TagVO compares for equality.
        /// </summary>
        public bool FilterTagCallBack(object obj)
        {
            BookViewModel item = obj as BookViewModel;
            if (item == null)
                return false;
            if (item.Book.TagList.Contains(this.selectedTag))
            {
                ++this._libraryViewCount;
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Arguments that are not a BookViewModel are ignored. When the current library is not the
        /// primary one, the book's file is deleted from disk as well. The filter named in the
        /// heading is then applied again, and the first resource string found in the heading
        /// decides which one.
        /// </summary>
        public void RemoveBook(object bvm)
        {
            if (bvm is BookViewModel)
            {
                _mainDataProxy.RemoveBookRecord(this._deviceLibraryVO, (bvm as BookViewModel).Book);
                if (_mainDataProxy.CurrentLibrary != _mainDataProxy.GetPrimaryLibrary())
                    ModelUtils.RemoveFile(ModelUtils.GetRawPath((bvm as BookViewModel).Book.ContentURL));

                if (this.AllDataProperty.Contains(Properties.Resources.STR_NOTREAD))
                    this.FilterNotRead();
                else if (this.AllDataProperty.Contains(Properties.Resources.STR_RECENTLYREAD))
                    this.FilterRecentlyRead();
                else if (this.AllDataProperty.Contains(Properties.Resources.STR_PURCHASED))
                    this.FilterPurchased();
                else if (this.AllDataProperty.Contains(Properties.Resources.STR_BORROWED))
                    this.FilterBorrowed();
                else if (this.AllDataProperty.Contains(Properties.Resources.STR_DEVICES))
                    this.NoFiltering(_mainDataProxy.CurrentLibrary.Name);
            }
        }
        #region Add Book
        /// <summary>
        /// Lets the user pick several files. ACSM files go to the main window's fulfillment list
        /// and the rest to BooksToAdded. Fulfillment starts only when ACSM files were picked.
        /// Queued books start the timer chain with the window disabled, which Timer_OnTick ends.
        /// </summary>
        public void AddBook()
        {
            AddBookDialogViewModel.isShowDialog = true;
            Forms.OpenFileDialog dlg = new Forms.OpenFileDialog();
            dlg.Title = Properties.Resources.STR_ADDFILETOLIBRARY;
            dlg.FileName = "";
            dlg.DefaultExt = ".epub"; // Default file extension
            dlg.Filter = Properties.Resources.STR_DOCUMENTS + " |*.epub;*.pdf|" + Properties.Resources.STR_ACSM + "|*.acsm"; // Filter files by extension             
            dlg.Multiselect = true;
            // The queue is cleared before the dialog, so a cancelled dialog also drops any files
            // still waiting.
            BooksToAdded.Clear();
            if (dlg.ShowDialog() == Forms.DialogResult.OK)
            {
                MainWindow window = MainWindow.Instance;
                foreach (string fname in dlg.FileNames)
                {
                    if (ModelUtils.GetFileType(fname) == FILE_TYPE.ACSM)
                        window.fnames.Add(fname);
                    else
                        BooksToAdded.Add(fname);
                }

                // fulfillmentCount is set to the whole list, including ACSM entries already
                // waiting before this call.
                window.fulfillmentCount = window.fnames.Count;
                // Invoke blocks until Fulfill has run at Background priority, after pending
                // higher-priority dispatcher work.
                if (window.fnames.Count > 0)
                    window.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (System.Action)delegate { window.Fulfill(); });
                if (BooksToAdded.Count > 0)
                {
                    MainWindow.Instance.IsEnabled = false;
                    StartAddBook();
                }
            }
            MainWindow.Instance.listView.Focus();
        }

        /// <summary>
        /// Adds the given files at once instead of through the timer, raising BookAddedFailed for
        /// each file the proxy rejects. An ACSM file is accepted only when the application has a
        /// single window or fulfillment files are already waiting.
        /// </summary>
        public void AddBook(string[] files)
        {
            int curr_fulfillment_count;
            AddBookDialogViewModel.isShowDialog = true;
            MainWindow window = MainWindow.Instance;
            curr_fulfillment_count = window.fnames.Count;
            foreach (string fname in files)
            {
                if (ModelUtils.GetFileType(fname) == FILE_TYPE.ACSM)
                {
                    if (Application.Current.Windows.Count == 1 || window.fnames.Count > 0)
                        window.fnames.Add(fname);
                }
                else if (!_mainDataProxy.AddBookRecord(this._deviceLibraryVO, fname))
                {
                    BookAddedFailed();
                }
            }
            window.fulfillmentCount = window.fnames.Count;
            // Fulfillment is started only when this call turned an empty list into a non-empty
            // one. Files added while the list already held entries just join it.
            if (curr_fulfillment_count == 0 && window.fnames.Count > 0)
                window.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (System.Action)delegate { window.Fulfill(); });
        }
        #endregion
        /// <summary>
        /// Opens Explorer with the book's file selected. The path is quoted so spaces do not split
        /// the argument.
        /// </summary>
        public void OpenExplorer(object bvm)
        {
            if (bvm is BookViewModel)
            {
                Process.Start("explorer.exe", "/select,\"" + ModelUtils.GetRawPath((bvm as BookViewModel).Book.ContentURL) + "\"");
            }
        }
        #region Fulfillment/Copy
        public string AutomationContent
        {
            get { return this._autoContent; }
            set
            {
                this._autoContent = value;
                base.OnPropertyChanged("AutomationContent");
            }
        }

        /// <summary>
        /// Disables the window and keeps the new workflow in a field before starting it.
        /// </summary>
        internal void Fulfill(string fname)
        {
            MainWindow.Instance.IsEnabled = false;
            this.workflow = new FulfillmentWorkflow(MainDataProxy.Instance.FulfillmentDataProxy, fname);
            this.workflow.StartFulfillmentWorkflow();
        }

        internal void SetDestLibrary(string libraryName)
        {
            this.dst_lib = _mainDataProxy.ApplicationVO.FindLibraryHandle(libraryName);
        }

        internal void SetDestLibrary(IntPtr libHandle)
        {
            this.dst_lib = libHandle;
        }

        /// <summary>
        /// A new copy workflow is created and initialised only when MainWindow's copyBooks count
        /// equals its copyBookCount. Otherwise the existing copyWorkflow is reused. It targets
        /// dst_lib, so SetDestLibrary must run first.
        /// </summary>
        internal void CopyBook(BookViewModel book, IntPtr tagHandle)
        {
            MainWindow.Instance.IsEnabled = false;
            if (MainWindow.Instance.copyBooks.Count == MainWindow.Instance.copyBookCount)
            {
                this.copyWorkflow = new CopyWorkflow(MainDataProxy.Instance.CopyDataProxy, this.dst_lib);
                this.copyWorkflow.InitWorkflow();
            }
            // BeginInvoke queues the copy at Background priority and returns at once. The delegate
            // reads the copyWorkflow field when it runs, not when it is queued.
            MainWindow.Instance.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new ThreadStart(delegate()
                {
                    copyWorkflow.StartCopyWorkflow(book, tagHandle);
                }));
        }
        #endregion
        #endregion
    }
}
