/*
 * Checks how the primary library holds book records through MainDataProxy. Added books are
 * announced with metadata read from their lines, and a closed book's reading state survives a
 * reload. The recent list keeps only the four most recently closed books, newest first, and a book
 * whose file is gone is marked missing. Each test writes its own files to the fixture folder, and
 * a reload builds new record objects, so reloaded books are looked up by ContentURL.
 */
using System.Linq;
using System.Threading;
using DE.Model;
using DE.Model.Utils;
using DE.Model.VO;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    [Collection("engine")]
    public class LibraryTests
    {
        private readonly Engine engine;

        public LibraryTests(Engine engine)
        {
            this.engine = engine;
        }

        [Fact]
        public void AddedBookIsAnnouncedWithItsMetadataAndListed()
        {
            // The two "text:" lines give a page count of "2", the .epub extension gives
            // RECORD_TYPE.EPUB, and a purchased fulfillment with a display right gives PERMANENT
            // permission.
            BookRecordVO book = engine.AddBook("added.epub", "DC.title: Added", "DC.creator: A. Writer",
                "text: one", "text: two", "fulfillment: purchased", "right: display");

            Assert.Equal("Added", book.Title);
            Assert.Equal("A. Writer", book.Author);
            Assert.Equal("2", book.PageCount);
            Assert.Equal(RECORD_TYPE.EPUB, book.Type);
            Assert.Equal(BOOK_STATUS_PERMISSION.PERMANENT, book.Status.Permission);
            Assert.Contains(book, engine.Library.BookList);
        }

        [Fact]
        public void ReloadedLibraryKeepsTheReadingStateOfAClosedBook()
        {
            BookRecordVO book = engine.AddBook("closed.pdf", "DC.title: Closed", "text: page");
            // The integer font size 2 comes back as the string "2", and isAtEnd true comes back as
            // FINISHED progress.
            book.Close(new CloseBookArgs { lastReadBookmark = "#offset(3)", lastReadPageName = "1", lastReadFontSize = 2,
                lastReadPageNumberVisible = true, lastReadZoom = ZOOM_NAME.FIT_WIDTH, isAtEnd = true });

            // LoadLibrary rebuilds every record, so the old object is not in the new list and is
            // found again by URL.
            Assert.True(MainDataProxy.Instance.LoadLibrary());

            BookRecordVO reloaded = engine.Library.BookList.Single(b => b.ContentURL == book.ContentURL);
            Assert.NotSame(book, reloaded);
            Assert.Equal("Closed", reloaded.Title);
            Assert.Equal("#offset(3)", reloaded.LastReadBookmark);
            Assert.Equal("1", reloaded.LastReadPage);
            Assert.Equal("2", reloaded.LastReadFontSize);
            Assert.Equal(ZOOM_NAME.FIT_WIDTH, reloaded.LastReadZoom);
            Assert.Equal(BOOK_STATUS_PROGRESS.FINISHED, reloaded.Status.Progress);
            Assert.Equal(BOOK_STATUS_EXIST.FOUND, reloaded.Status.Exist);
            // The book closed last becomes the library's LastReadBook.
            Assert.Same(reloaded, engine.Library.LastReadBook);
        }

        [Fact]
        public void RecentlyReadListHoldsTheFourLastClosedBooksNewestFirst()
        {
            // Five books are closed, one more than the recent list keeps, so the oldest has to
            // drop out.
            string[] urls = new string[5];
            for (int i = 0; i < 5; i++)
            {
                BookRecordVO book = engine.AddBook("recent" + i + ".epub", "text: page");
                book.Close(new CloseBookArgs { lastReadBookmark = "#offset(0)", lastReadPageName = "1" });
                urls[i] = book.ContentURL;
                // Last-read times are kept to the second, so each book is closed in a second of its own.
                Thread.Sleep(1001);
            }

            MainDataProxy.Instance.LoadLibrary();

            // Reversing gives recent4, recent3, recent2, recent1, recent0, and Take(4) drops
            // recent0, the first one closed.
            Assert.Equal(urls.Reverse().Take(4), engine.Library.RecentReadBookList.Select(b => b.ContentURL));
        }

        [Fact]
        public void MissingBookFileIsMarkedMissingOnReload()
        {
            BookRecordVO book = engine.AddBook("gone.epub", "text: page");
            System.IO.File.Delete(book.ContentURL.Substring("file://".Length));

            MainDataProxy.Instance.LoadLibrary();

            Assert.Equal(BOOK_STATUS_EXIST.MISSING, engine.Library.BookList.Single(b => b.ContentURL == book.ContentURL).Status.Exist);
        }
    }
}
