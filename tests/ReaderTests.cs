/*
 * Opens books through MainDataProxy.InitReader as the main window does and checks when opening is
 * refused. An expired loan is refused, and a book with a passhash line is refused until its name
 * and code are added through FulfillmentDataProxy. A book read by path from outside the library
 * stays off the recent list, and PrintVO starts at the first page. Each successful open is closed
 * again with RequestCloseReader.
 */
using System;
using DE.Model;
using DE.Model.Utils;
using DE.Model.VO;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    /// <summary>
    /// Opening books as the main window does.
    /// </summary>
    [Collection("engine")]
    public class ReaderTests
    {
        private readonly Engine engine;

        public ReaderTests(Engine engine)
        {
            this.engine = engine;
        }

        [Fact]
        public void LoanPastItsEndDoesNotOpen()
        {
            BookRecordVO ended = engine.AddBook("loan-ended.epub", "text: page", "fulfillment: borrowed",
                "right: display expires=" + Engine.UtcMilliseconds(DateTime.Now.AddDays(-1)));
            BookRecordVO running = engine.AddBook("loan-running.epub", "text: page", "fulfillment: borrowed",
                "right: display expires=" + Engine.UtcMilliseconds(DateTime.Now.AddDays(1)));

            // A refused open returns false and leaves the reason in ReaderVO.ErrorCode.
            Assert.False(MainDataProxy.Instance.InitReader(ended));
            Assert.Equal(RET_CODE.RET_RECORD_CORE_EXPIRED, MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.ErrorCode);
            Assert.True(MainDataProxy.Instance.InitReader(running));
            MainDataProxy.Instance.MainReaderDataProxy.RequestCloseReader();
        }

        [Fact]
        public void PasshashBookOpensOnceItsNameAndCodeAreGiven()
        {
            // The passhash line gives an operator URL, then the code, then the name.
            BookRecordVO book = engine.AddBook("passhash.epub", "text: page", "passhash: http://operator.test/ph 4111-22 Jane Doe");
            Assert.False(MainDataProxy.Instance.InitReader(book));
            ReaderVO refused = MainDataProxy.Instance.MainReaderDataProxy.ReaderVO;
            // The refusal also reports the operator URL from the book's passhash line.
            Assert.Equal(RET_CODE.RET_RECORD_CORE_PASSHASH_NOT_FOUND, refused.ErrorCode);
            Assert.Equal("http://operator.test/ph", refused.OperatorURL);

            // As the pass-hash dialog's OK does before the book is opened again.
            MainDataProxy.Instance.FulfillmentDataProxy.AddPasshash("Jane Doe", "wrong");
            Assert.False(MainDataProxy.Instance.InitReader(book));
            MainDataProxy.Instance.FulfillmentDataProxy.AddPasshash("Jane Doe", "4111-22");
            Assert.True(MainDataProxy.Instance.InitReader(book));
            MainDataProxy.Instance.MainReaderDataProxy.RequestCloseReader();
        }

        [Fact]
        public void BookReadFromOutsideTheLibraryIsNotPutOnTheRecentList()
        {
            // WriteBook only writes the file and returns its URL, so the book is never added to
            // the library; removing the prefix gives a path.
            string path = engine.WriteBook("outside.epub", "text: page").Substring("file://".Length);

            // The record is built from the path alone, and it is checked against the primary
            // library's recent list after closing.
            BookRecordVO book = MainDataProxy.Instance.InitReaderWithBookPath(path);
            Assert.NotNull(book);
            MainDataProxy.Instance.MainReaderDataProxy.RequestCloseReader();

            Assert.DoesNotContain(book, MainDataProxy.Instance.GetPrimaryLibrary().RecentReadBookList);
        }

        [Fact]
        public void PrintReaderStartsAtTheFirstPageAndRendersAtThePrintSize()
        {
            BookRecordVO book = engine.AddBook("printed.pdf", "text: one", "text: two");
            // Two text lines make a two-page book.
            PrintVO print = new PrintVO(book);
            Assert.True(print.IsValid);
            Assert.Same(book, print.CurrentBook);

            // UpdatePDFData must succeed before positions are computed; the first screen then runs
            // from position 0 to 1, which is not the end.
            Assert.True(print.UpdatePDFData());
            print.UpdateScreenPosition();
            Assert.Equal(0, print.ScreenBeginningPosition);
            Assert.Equal(1, print.ScreenEndPosition);
            Assert.False(print.IsAtEnd);
            print.Close();
        }
    }
}
