using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DE.Model;
using DE.Model.Events;
using DE.Model.Utils;
using DE.Model.VO;
using Xunit;

namespace DE.Tests.Support
{
    /// <summary>
    /// The app's model over the engine stand-in (stubs/rmsdk_wrapper): the library is loaded once,
    /// as at start-up, and books are written to a temporary folder in the stand-in's text form.
    /// MainDataProxy is one instance for the whole run, so every test that touches it shares this
    /// fixture and runs in the "engine" collection, one at a time.
    /// </summary>
    public class Engine : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "de-tests-" + Guid.NewGuid().ToString("N"));
        private DeviceLibraryVO device;

        /// <summary>
        /// The app's internal class of native imports; looked up only after WpfStandIn is
        /// installed, since loading the app's classes needs it.
        /// </summary>
        private static Type Api
        {
            get { return typeof(ModelUtils).Assembly.GetType("DE.Model.Utils.RMSDK_API"); }
        }

        public Engine()
        {
            // Installed before any method that names the model is compiled, as compiling it loads
            // the WPF types of its fields.
            WpfStandIn.Install();
            Directory.CreateDirectory(folder);
            LoadLibrary();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LoadLibrary()
        {
            MainDataProxy proxy = MainDataProxy.Instance;
            // The model raises these without a null check, as the main window always listens.
            proxy.LibraryLoaded += (s, e) => { };
            proxy.BookRecordAdded += (s, e) => { };
            proxy.BookRecordRemoved += (s, e) => { };
            proxy.TagAdded += (s, e) => { };
            proxy.TagRemoved += (s, e) => { };
            proxy.TagChanged += (s, e) => { };
            proxy.ReaderClosed += (s, e) => { };
            Assert.True(proxy.LoadLibrary());
        }

        public DeviceLibraryVO Library
        {
            get { return MainDataProxy.Instance.ApplicationVO.CurrentDeviceLibrary; }
        }

        /// <summary>
        /// The device of a folder with a plain, a purchased and a borrowed book, found once, as the
        /// devices view finds devices once, when it is set up.
        /// </summary>
        public DeviceLibraryVO Device
        {
            get
            {
                if (device == null)
                {
                    string deviceFolder = Path.Combine(folder, "device");
                    Directory.CreateDirectory(deviceFolder);
                    File.WriteAllLines(Path.Combine(deviceFolder, "carried.epub"), new[] { "DC.title: Carried", "text: page" });
                    File.WriteAllLines(Path.Combine(deviceFolder, "bought.epub"), new[] { "DC.title: Bought", "text: page", "fulfillment: purchased" });
                    File.WriteAllLines(Path.Combine(deviceFolder, "lent.epub"), new[] { "DC.title: Lent", "text: page", "fulfillment: borrowed" });
                    Environment.SetEnvironmentVariable("DE_DEVICE_FOLDER", deviceFolder);
                    try
                    {
                        object devices = Activator.CreateInstance(typeof(MainDataProxy).Assembly.GetType("DE.ViewModel.DeviceViewModel"), true);
                        devices.GetType().GetMethod("Init").Invoke(devices, null);
                    }
                    finally
                    {
                        Environment.SetEnvironmentVariable("DE_DEVICE_FOLDER", null);
                    }
                    device = MainDataProxy.Instance.ApplicationVO.DeviceLibraryList.Single(l => l.Name == "Device folder");
                }
                return device;
            }
        }

        public string Folder
        {
            get { return folder; }
        }

        /// <summary>
        /// Writes a book file of "key: value" lines and returns its URL.
        /// </summary>
        public string WriteBook(string name, params string[] lines)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, lines);
            return "file://" + path;
        }

        /// <summary>
        /// Adds the book as the add-book dialog does and returns the record the library announced.
        /// </summary>
        public BookRecordVO AddBook(string name, params string[] lines)
        {
            BookRecordVO added = null;
            EventHandler<BookRecordEventArgs> handler = (s, e) => added = e.BookRecord;
            MainDataProxy.Instance.BookRecordAdded += handler;
            try
            {
                Assert.True(MainDataProxy.Instance.AddBookRecord(Library, WriteBook(name, lines)));
            }
            finally
            {
                MainDataProxy.Instance.BookRecordAdded -= handler;
            }
            return added;
        }

        /// <summary>
        /// Opens a reader on a library book through the app's own import, as ReaderVO.CreateReader
        /// does, for the classes that take a reader's handle.
        /// </summary>
        public static IntPtr OpenReader(BookRecordVO book)
        {
            MethodInfo create = Api.GetMethod("reader_create", new[] { typeof(string), typeof(RECORD_TYPE),
                typeof(IntPtr).MakeByRefType(), typeof(byte[]), typeof(uint).MakeByRefType() });
            object[] args = { book.ContentURL, book.Type, IntPtr.Zero, new byte[256], 256u };
            Assert.Equal(RET_CODE.SUCCESS, create.Invoke(null, args));
            return (IntPtr)args[2];
        }

        /// <summary>
        /// Calls one of the app's native imports that has no overloads.
        /// </summary>
        public static object Call(string name, params object[] args)
        {
            return Api.GetMethod(name).Invoke(null, args);
        }

        /// <summary>
        /// A time as the engine keeps it: UTC milliseconds since 1970.
        /// </summary>
        public static long UtcMilliseconds(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        public static string Bookmark(IntPtr location)
        {
            return ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
            {
                object[] args = { location, buffer, size };
                Call("location_getBookmark", args);
                size = (uint)args[2];
            });
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }
    }

    [CollectionDefinition("engine")]
    public class EngineCollection : ICollectionFixture<Engine>
    {
    }
}
