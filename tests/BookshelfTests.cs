/*
 * Exercises shelves (tags) in the library: creating one, attaching a book to it and detaching the
 * book, and removing it. It also checks which number a new shelf takes and which names a rename
 * refuses. Shelves are created through the library, and each created shelf is taken from
 * MainDataProxy's TagAdded event.
 */
using System;
using DE.Model;
using DE.Model.Events;
using DE.Model.VO;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    [Collection("engine")]
    public class BookshelfTests
    {
        private readonly Engine engine;

        public BookshelfTests(Engine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// The handler is detached right after the call, so only the shelf added by this CreateTag
        /// is captured. The result stays null if no event is raised.
        /// </summary>
        private TagVO CreateShelf()
        {
            TagVO added = null;
            EventHandler<TagEventArgs> handler = (s, e) => added = e.Tag;
            MainDataProxy.Instance.TagAdded += handler;
            engine.Library.CreateTag();
            MainDataProxy.Instance.TagAdded -= handler;
            return added;
        }

        [Fact]
        public void ShelfIsCreatedFilledEmptiedAndRemoved()
        {
            // The name is asked for before creation, so it has to predict the name the new shelf
            // gets.
            string name = engine.Library.GetNextTagName();
            TagVO shelf = CreateShelf();
            Assert.Equal(name, shelf.Name);
            Assert.StartsWith("private:ub", shelf.ID);
            Assert.Contains(shelf, engine.Library.TagList);

            BookRecordVO book = engine.AddBook("shelved.epub", "text: page");
            book.AttachTag(shelf);
            Assert.True(book.HasTag(shelf));
            Assert.Equal(new[] { book }, engine.Library.getRecordsByTag(shelf));
            book.DetachTag(shelf);
            Assert.False(book.HasTag(shelf));
            Assert.Empty(engine.Library.getRecordsByTag(shelf));

            book.AttachTag(shelf);
            TagVO removed = null;
            EventHandler<TagEventArgs> handler = (s, e) => removed = e.Tag;
            MainDataProxy.Instance.TagRemoved += handler;
            engine.Library.RemoveTag(shelf);
            MainDataProxy.Instance.TagRemoved -= handler;
            Assert.Same(shelf, removed);
            Assert.DoesNotContain(shelf, engine.Library.TagList);
            // Removing a shelf also detaches it from the books that carried it.
            Assert.False(book.HasTag(shelf));
        }

        [Fact]
        public void NewShelfTakesTheLowestFreeNumber()
        {
            CreateShelf();
            TagVO middle = CreateShelf();
            CreateShelf();
            engine.Library.RemoveTag(middle);

            // With the middle of three new shelves removed, the next shelf reuses its ID and name
            // instead of going past the last one.
            TagVO next = CreateShelf();

            Assert.Equal(middle.ID, next.ID);
            Assert.Equal(middle.Name, next.Name);
        }

        [Fact]
        public void RenameRefusesTakenAndBuiltInNamesAndReachesTheShelf()
        {
            TagVO shelf = CreateShelf();
            TagVO other = CreateShelf();

            Assert.False(engine.Library.SetTagName(shelf.Handle, other.Name));
            // A built-in shelf name is refused just like another shelf's name.
            Assert.False(engine.Library.SetTagName(shelf.Handle, "All Items"));
            Assert.True(engine.Library.SetTagName(shelf.Handle, "Poetry"));
            Assert.Equal("Poetry", shelf.Name);
            // The new name shows both on the shelf object and on the record that FindTag returns
            // for its handle.
            Assert.Equal("Poetry", engine.Library.FindTag(shelf.Handle).AutoName);
        }
    }
}
