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
            string folder = Path.Combine(engine.Folder, "device");
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "carried.epub"), new[] { "DC.title: Carried", "text: page" });
            DeviceLibraryVO primary = engine.Library;

            // The devices view looks for devices once, when it is set up.
            Environment.SetEnvironmentVariable("DE_DEVICE_FOLDER", folder);
            try
            {
                object devices = Activator.CreateInstance(typeof(MainDataProxy).Assembly.GetType("DE.ViewModel.DeviceViewModel"), true);
                devices.GetType().GetMethod("Init").Invoke(devices, null);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DE_DEVICE_FOLDER", null);
            }

            DeviceLibraryVO device = MainDataProxy.Instance.ApplicationVO.DeviceLibraryList.Single(l => l.Name == "Device folder");
            Assert.Equal("file://" + folder, device.RootURL);
            Assert.Same(primary, engine.Library);
            // As selecting the device does (MainDataProxy.SetCurrentLibrary).
            device.UpdateBookList();
            Assert.Equal(new[] { "Carried" }, device.BookList.Select(b => b.Title));
            Assert.Equal("file://" + Path.Combine(folder, "carried.epub"), device.BookList[0].ContentURL);
            Assert.DoesNotContain(primary.BookList, b => b.Title == "Carried");
        }

        [Fact]
        public void PurchasedAndBorrowedShelvesHoldTheirBooks()
        {
            BookRecordVO bought = engine.AddBook("bought.epub", "text: page", "fulfillment: purchased");
            BookRecordVO lent = engine.AddBook("lent.epub", "text: page", "fulfillment: borrowed");
            BookRecordVO own = engine.AddBook("own.epub", "text: page");

            // The shelves as the library window makes them.
            TagVO purchased = new TagVO("SystemBookshelf", "Purchased") { Handle = (IntPtr)Engine.Call("library_getPurchasedTag", engine.Library.Handle) };
            TagVO borrowed = new TagVO("SystemBookshelf", "Borrowed") { Handle = (IntPtr)Engine.Call("library_getBorrowedTag", engine.Library.Handle) };

            Assert.Contains(bought, engine.Library.getRecordsByTag(purchased));
            Assert.DoesNotContain(lent, engine.Library.getRecordsByTag(purchased));
            Assert.DoesNotContain(own, engine.Library.getRecordsByTag(purchased));
            Assert.Contains(lent, engine.Library.getRecordsByTag(borrowed));
            Assert.DoesNotContain(bought, engine.Library.getRecordsByTag(borrowed));
            Assert.DoesNotContain(own, engine.Library.getRecordsByTag(borrowed));
        }
    }
}
