using System.Collections.ObjectModel;
using System.Linq;
using DE.Model;
using DE.Model.VO;
using DE.ViewModel;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    /// <summary>
    /// The library window's view model over the engine stand-in. It stays subscribed to the
    /// proxy after each test, so its own events get listeners as the main window gives them; the
    /// books a test adds are removed again, leaving the shared library as it was.
    /// </summary>
    [Collection("engine")]
    public class LibraryViewModelTests
    {
        private readonly Engine engine;

        public LibraryViewModelTests(Engine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Made and loaded as at start-up, after the devices view has handed the proxy its list.
        /// </summary>
        private MainWindowViewModel LoadedViewModel()
        {
            if (MainDataProxy.Instance.DeviceList == null)
                MainDataProxy.Instance.DeviceList = new ObservableCollection<DeviceVO>();
            MainWindowViewModel vm = new MainWindowViewModel();
            vm.LibraryLoaded += () => { };
            vm.BookAdded += () => { };
            vm.TagAdded += (s, e) => { };
            vm.TagChanged += (s, e) => { };
            vm.TagRemoved += (s, e) => { };
            MainDataProxy.Instance.SelectDeviceLibrary(engine.Library);
            return vm;
        }

        [Fact]
        public void LoadedLibraryListsItsBooks()
        {
            BookRecordVO book = engine.AddBook("listed.epub", "text: page");

            MainWindowViewModel vm = LoadedViewModel();

            Assert.Contains(vm.LibraryBooks, b => b.Book == book);
            MainDataProxy.Instance.RemoveBookRecord(engine.Library, book);
        }

        [Fact]
        public void SelectingADeviceAgainDoesNotRepeatRecentBooksOrSystemShelves()
        {
            BookRecordVO book = engine.AddBook("reread.epub", "text: page");
            book.Close(new CloseBookArgs { lastReadBookmark = "#offset(0)", lastReadPageName = "1" });
            MainDataProxy.Instance.LoadLibrary();
            DeviceLibraryVO primary = engine.Library;
            MainWindowViewModel vm = LoadedViewModel();
            DeviceLibraryVO device = new DeviceLibraryVO(primary.Handle) { Type = "tethered", Name = "Reader" };
            try
            {
                // As the devices list does for the first and a later pick of the device.
                MainDataProxy.Instance.SetCurrentLibrary(device);
                MainDataProxy.Instance.SelectDeviceLibrary(device);
            }
            finally
            {
                MainDataProxy.Instance.ApplicationVO.CurrentDeviceLibrary = primary;
            }

            Assert.Equal(primary.RecentReadBookList.Select(b => b.ContentURL), vm.RecentReadBooks.Select(b => b.Book.ContentURL));
            Assert.Single(device.TagList, t => t == vm.BorrowedTagVO);
            MainDataProxy.Instance.RemoveBookRecord(primary, book);
        }

        [Fact]
        public void DeviceShelvesHoldTheDevicesPurchasedAndBorrowedBooks()
        {
            DeviceLibraryVO primary = engine.Library;
            DeviceLibraryVO device = engine.Device;
            MainWindowViewModel vm = LoadedViewModel();
            try
            {
                // As the devices list does when the device is picked.
                MainDataProxy.Instance.SetCurrentLibrary(device);
                vm.FilterPurchased();
                Assert.Equal("Bookshelves: Purchased (1)", vm.AllDataProperty);
                vm.FilterBorrowed();
                Assert.Equal("Bookshelves: Borrowed (1)", vm.AllDataProperty);
            }
            finally
            {
                MainDataProxy.Instance.ApplicationVO.CurrentDeviceLibrary = primary;
            }
        }

        [Fact]
        public void BookAddedOnASelectedShelfIsShownThere()
        {
            MainWindowViewModel vm = LoadedViewModel();
            TagVO shelf = null;
            vm.TagAdded += (s, e) => shelf = e.Tag;
            vm.AddBookshelf();
            // As the window does when the shelf is selected.
            vm.selectedTag = shelf;
            vm.FilterTag();
            BookRecordVO book;
            try
            {
                book = engine.AddBook("onshelf.epub", "text: page");
            }
            finally
            {
                vm.selectedTag = null;
            }

            Assert.Equal("Bookshelves: " + shelf.Name + " (1)", vm.AllDataProperty);
            MainDataProxy.Instance.RemoveBookRecord(engine.Library, book);
        }
    }
}
