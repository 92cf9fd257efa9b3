using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DE.Model;
using DE.Model.Events;
using DE.Model.Utils;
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

        /// <summary>
        /// The copy workflow's callback, as the copy dialog's workflow declares it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CopyState(COPY_STATE state, IntPtr handle, IntPtr param1, IntPtr param2);

        [Fact]
        public void BorrowedBookCopiedFromTheDeviceAfterItWasShownIsOnTheComputersBorrowedShelf()
        {
            DeviceLibraryVO primary = engine.Library;
            DeviceLibraryVO device = engine.Device;
            MainWindowViewModel vm = LoadedViewModel();
            BookRecordVO copied = null;
            EventHandler<BookRecordEventArgs> added = (s, e) => copied = e.BookRecord;
            CopyState callback = (state, handle, param1, param2) => { };
            CopyDataProxy copy = MainDataProxy.Instance.CopyDataProxy;
            MainDataProxy.Instance.SetCurrentLibrary(device);
            // As the shelves do when they take the focus back to the computer's books.
            vm.LibraryBooks.Clear();
            foreach (BookViewModel book in vm.PrimaryLibraryBooks)
                vm.LibraryBooks.Add(book);
            MainDataProxy.Instance.ApplicationVO.CurrentDeviceLibrary = primary;
            vm.FilterBorrowed();
            int before = vm.LibraryBooks.Count(b => vm.FilterBorrowedCallBack(b));

            MainDataProxy.Instance.BookRecordAdded += added;
            IntPtr workflow = copy.CreateCopyWorkflow(callback);
            copy.StartCopyWorkflow(workflow, device.BookList.Single(b => b.Title == "Lent").Handle, primary.Handle, IntPtr.Zero);
            copy.ReleaseCopyWorkflow(workflow);
            MainDataProxy.Instance.BookRecordAdded -= added;
            try
            {
                Assert.Contains(vm.LibraryBooks, b => b.Book == copied);
                Assert.Equal("Bookshelves: Borrowed (" + (before + 1) + ")", vm.AllDataProperty);
            }
            finally
            {
                MainDataProxy.Instance.RemoveBookRecord(primary, copied);
                File.Delete(copied.ContentURL.Substring("file://".Length));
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
