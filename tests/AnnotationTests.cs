/*
 * Checks that annotations survive a save and reopen. A bookmark, a note spanning two positions,
 * and a bookmark that is added and then removed are all written through the book's
 * AnnotationXmlDocument. Reopening the book must give back only the first two, in insertion order,
 * with their ID, position, note text and end location intact.
 */
using System;
using DE.Model.Utils;
using DE.Model.VO;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    [Collection("engine")]
    public class AnnotationTests
    {
        private readonly Engine engine;

        public AnnotationTests(Engine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Reopens the book and points its annotation document at the reader handle, so the second
        /// call in the test reads back what the first one saved.
        /// </summary>
        private static AnnotationXmlDocument Open(BookRecordVO book, IntPtr reader)
        {
            // As ReaderDataProxy.Init does for a library book.
            book.Open();
            book.AnnotationXML.Handle = reader;
            return book.AnnotationXML;
        }

        /// <summary>
        /// Turns a fraction of the book into a bookmark string, releasing the engine location once
        /// its string has been taken.
        /// </summary>
        private static string BookmarkAt(IntPtr reader, double position)
        {
            IntPtr location = (IntPtr)Engine.Call("reader_getLocationByPosition", reader, position);
            string bookmark = Engine.Bookmark(location);
            Engine.Call("location_release", location);
            return bookmark;
        }

        [Fact]
        public void BookmarksAndNotesAreSavedWithTheBookAndReadBack()
        {
            BookRecordVO book = engine.AddBook("annotated.epub", "text: first page", "text: second page");
            IntPtr reader = Engine.OpenReader(book);
            string directory = Environment.CurrentDirectory;
            // The stand-in keeps the library's files in the current folder.
            Environment.CurrentDirectory = engine.Folder;
            try
            {
                AnnotationXmlDocument doc = Open(book, reader);
                int changes = 0;
                book.AnnotationChanged += (s, e) => changes++;
                BookmarkVO mark = new BookmarkVO(doc.CreateElement(BookmarkVOBase.NAME));
                mark.InitData();
                mark.Location = BookmarkAt(reader, 1);
                doc.AddChild(mark, 0);
                AnnotationVO note = new AnnotationVO(doc.CreateElement(BookmarkVOBase.NAME));
                note.InitData();
                note.StartLocation = BookmarkAt(reader, 0.25);
                note.EndLocation = BookmarkAt(reader, 0.5);
                note.Notes = "remember this";
                doc.AddChild(note, 1);
                BookmarkVO dropped = new BookmarkVO(doc.CreateElement(BookmarkVOBase.NAME));
                dropped.InitData();
                dropped.Location = BookmarkAt(reader, 0);
                doc.AddChild(dropped, 0);
                doc.RemoveChild(dropped);
                // The test expects one AnnotationChanged per add and per remove, so three adds and
                // one removal make four.
                Assert.Equal(4, changes);

                doc = Open(book, reader);

                Assert.Equal(2, doc.ItemList.Count);
                BookmarkVO readMark = Assert.IsType<BookmarkVO>(doc.ItemList[0]);
                Assert.Equal(mark.ID, readMark.ID);
                // The read-back position must equal the position the bookmark's location was taken
                // from.
                Assert.Equal(1, readMark.Position);
                AnnotationVO readNote = Assert.IsType<AnnotationVO>(doc.ItemList[1]);
                Assert.Equal("remember this", readNote.Notes);
                Assert.Equal(note.EndLocation, readNote.EndLocation);
                Assert.Equal(note.Position, readNote.Position);
            }
            finally
            {
                // The working folder is restored and the reader closed even when an assertion
                // fails.
                Environment.CurrentDirectory = directory;
                Engine.Call("reader_close", reader);
            }
        }
    }
}
