/*
 * Checks that a device found in the fixture's device folder gets a library of its own, rooted at
 * that folder and with books kept apart from the primary library. It also checks that the
 * purchased and borrowed system shelves, made from handles that native library calls return, hold
 * only books whose fulfillment line matches. Both tests share the one Engine fixture through the
 * "engine" collection.
 */
using System;
using System.IO;
using System.Linq;
using DE.Model;
using DE.Model.VO;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    /// <summary>
    /// Devices and the purchased and borrowed shelves over the engine stand-in.
    /// </summary>
    [Collection("engine")]
    public class DeviceTests
    {
        private readonly Engine engine;

        public DeviceTests(Engine engine)
        {
            this.engine = engine;
        }

        [Fact]
        public void DeviceFolderIsFoundWithItsOwnLibrary()
        {
            // The first read of engine.Device writes the device folder and runs device discovery,
            // so the current library is taken first and compared after.
            DeviceLibraryVO primary = engine.Library;

            DeviceLibraryVO device = engine.Device;

            Assert.Equal("file://" + Path.Combine(engine.Folder, "device"), device.RootURL);
            // Finding a device must not change the current library.
            Assert.Same(primary, engine.Library);
            // As selecting the device does (MainDataProxy.SetCurrentLibrary).
            device.UpdateBookList();
            // ContentURL is the device root plus the file name.
            Assert.Equal("file://" + Path.Combine(engine.Folder, "device", "carried.epub"), device.BookList.Single(b => b.Title == "Carried").ContentURL);
            Assert.DoesNotContain(primary.BookList, b => b.Title == "Carried");
        }

        [Fact]
        public void PurchasedAndBorrowedShelvesHoldTheirBooks()
        {
            // One purchased book, one borrowed book and one with no fulfillment line, so each
            // shelf can be checked against the other two kinds.
            BookRecordVO bought = engine.AddBook("bought.epub", "text: page", "fulfillment: purchased");
            BookRecordVO lent = engine.AddBook("lent.epub", "text: page", "fulfillment: borrowed");
            BookRecordVO own = engine.AddBook("own.epub", "text: page");

            // The shelves as the library window makes them.
            TagVO purchased = new TagVO("SystemBookshelf", "Purchased") { Handle = (IntPtr)Engine.Call("library_getPurchasedTag", engine.Library.Handle) };
            TagVO borrowed = new TagVO("SystemBookshelf", "Borrowed") { Handle = (IntPtr)Engine.Call("library_getBorrowedTag", engine.Library.Handle) };

            // A book goes on a shelf only when its fulfillment line matches that shelf, and a book
            // without one goes on neither.
            Assert.Contains(bought, engine.Library.getRecordsByTag(purchased));
            Assert.DoesNotContain(lent, engine.Library.getRecordsByTag(purchased));
            Assert.DoesNotContain(own, engine.Library.getRecordsByTag(purchased));
            Assert.Contains(lent, engine.Library.getRecordsByTag(borrowed));
            Assert.DoesNotContain(bought, engine.Library.getRecordsByTag(borrowed));
            Assert.DoesNotContain(own, engine.Library.getRecordsByTag(borrowed));
        }
    }
}
