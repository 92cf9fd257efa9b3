/*
 * Wraps the native RMSDK library in one shared instance: the constructor starts the SDK with the
 * application's resources folder and registers RMSDKCallBack, after which the SDK reports
 * libraries, book records, tags, devices and partitions through that single callback. The callback
 * updates the ApplicationVO model (its DeviceLibraryVO and BookRecordVO objects) for each message
 * it handles and then raises the matching .NET event for the view layer. Messages it does not
 * handle go to the open reader proxy and the print proxy. Methods such as AddBookRecord and
 * RemoveBookRecord only send requests to the SDK, so the model lists change only when the callback
 * reports the change. Reading starts in InitReader or InitReaderWithBookPath, which pick an EPUB
 * or PDF reader proxy and keep a handler on its ReaderClosed event until it closes, while device
 * discovery walks providers, devices and partitions by index and raises DeviceAdded for each
 * partition.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using DE.View.Dialogs;
using DE.Model.Utils;
using System.Windows;
using DE.Model.VO;
using System.Runtime.InteropServices;
using DE.Model.Events;
using System.Collections.ObjectModel;
using DE.LocalResources;
using Microsoft.Win32;

namespace DE.Model
{
    public class MainDataProxy : DataProxy
    {
        /// <summary>
        /// The static initializer builds the instance the first time the type is used, and the
        /// constructor is protected, so Instance is how other code reaches it; building it is also
        /// what starts the SDK.
        /// </summary>
        private static MainDataProxy _instance = new MainDataProxy();
        public static MainDataProxy Instance { get { return _instance; } }
        /// <summary>
        /// Holds the delegate passed to rmsdk_setCallBack so it stays reachable as long as the
        /// instance does; native code keeps only a function pointer, which would no longer be valid
        /// if the delegate were garbage collected.
        /// </summary>
        private CallBackDelegate _callback;
        private String _versionInfo;
        /// <summary>
        /// These events are raised by direct invocation with no null check, so each one needs at
        /// least one subscriber before the code path that raises it runs.
        /// </summary>
        public event EventHandler <DeviceLibraryEventArgs> LibraryLoaded;
        public event EventHandler <BookRecordEventArgs> BookRecordAdded;
        public event EventHandler <BookRecordEventArgs> BookRecordRemoved;
        public event EventHandler <ReaderEventArgs> ReaderClosed;
        public event EventHandler <TagEventArgs> TagAdded;
        public event EventHandler <TagEventArgs> TagRemoved;
        public event EventHandler <TagEventArgs> TagChanged;
        public event EventHandler <DeviceEventArgs> DeviceAdded;
        public event EventHandler <DeviceEventArgs> DeviceRemoved;
        public event EventHandler <PartitionEventArgs> PartitionRemoved;
        /// <summary>
        /// Set by InitReader and InitReaderWithBookPath; the callback's default branch forwards
        /// unhandled SDK messages to it while its ReaderVO is non-null.
        /// </summary>
        private ReaderDataProxy _mainReaderDataProxy;
        public ReaderDataProxy MainReaderDataProxy
        {
            get { return _mainReaderDataProxy;}
            private set { _mainReaderDataProxy = value;}
        }

        /**
         * Constructor
         */ 
        protected MainDataProxy()
        {
            // Initialize our data model
            _data = ApplicationVO.CreateApplicationVO();
            // The concatenation relies on ApplicationBase ending with a separator, giving for
            // example "C:\App\" plus "resources\" as "C:\App\resources\".
            string path = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            path += "resources\\";
            // The SDK takes C strings, so the path is UTF-8 encoded with an explicit NUL
            // terminator appended; AddBookRecord passes file paths the same way.
            Byte[] rsPath = Encoding.UTF8.GetBytes(path + "\0");
            RET_CODE ret = RMSDK_API.rmsdk_init(rsPath);

            // The version string is read once here and cached for the VersionInfo property.
            _versionInfo = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(GetVersionInfo));
            // Registered after rmsdk_init; from this point native messages arrive in
            // RMSDKCallBack.
            RMSDK_API.rmsdk_setCallBack(_callback = new CallBackDelegate(RMSDKCallBack));
            // Taken from the static VendorDataProxy.VendorList at construction; the VendorList
            // property returns this same reference.
            _vendorList = VendorDataProxy.VendorList;
        }

        /// <summary>
        /// Has the (buffer, ref size) shape of GetMutableStringDelegate so that
        /// ModelUtils.GetMutableString can use it to read the version string.
        /// </summary>
        private static void GetVersionInfo(byte[] buffer, ref uint size)
        {
            RMSDK_API.de_getVersionInfo(buffer, ref size);
        }
        // Send request LoadLibrary to RMSDK
        public Boolean LoadLibrary()
        {
            IntPtr libHandle = new IntPtr();
            // Requests the library at index 0 and reports only success; the handle written into
            // libHandle is not kept, and DeviceLibraryVO objects are built in RMSDKCallBack when
            // LIBRARY_LOADED arrives with a library handle.
            RET_CODE ret = RMSDK_API.library_load((uint)0, ref libHandle);
            return ret == RET_CODE.SUCCESS ? true : false;
        }

        //add book to primary library
        public Boolean AddBookRecord(DeviceLibraryVO libvo, String filePath)
        {
            // Files whose type is UNKNOWN are turned away with a dialog before any SDK call is
            // made.
            RECORD_TYPE t = ModelUtils.GetBookType(filePath);
            if (t == RECORD_TYPE.UNKNOWN)
            {
                DialogFactory.AddInvalidTypeBook();
                return false;
            }
            string fileName = ModelUtils.GetFileName(filePath);
            // rawpath is the primary library's document folder, read through
            // GetPrimaryLibDocumentFolderURL and converted by GetRawPath; CheckFileValid then
            // checks the file name against it.
            string rawpath = ModelUtils.GetRawPath(ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(GetPrimaryLibDocumentFolderURL)));

            if (fileName != "" && ModelUtils.CheckFileValid(fileName, rawpath))
            {
                byte[] c_filePath = Encoding.UTF8.GetBytes(filePath + "\0");
                // The record is added to the primary library's handle; a successful add does not
                // put a BookRecordVO into any BookList here, which happens when
                // LIBRARY_RECORD_ADDED is handled in RMSDKCallBack.
                RET_CODE ret = RMSDK_API.library_addRecord(GetPrimaryLibrary().Handle, c_filePath, t);
                // Each known failure code maps to its own dialog, any other non-success code gets
                // the generic error dialog, and only SUCCESS returns true.
                if (ret == RET_CODE.RECORD_EXISTS)
                {
                    // The duplicate-book dialog is shown only while
                    // AddBookDialogViewModel.isShowDialog is set; otherwise an existing record
                    // returns false with no message.
                    if (DE.ViewModel.Dialogs.AddBookDialogViewModel.isShowDialog)
                    {
                        DialogFactory.AddExistBook(ModelUtils.GetFileName(filePath));
                    }
                }
                else if (ret == RET_CODE.RET_RECORD_PASSWORD_PROTECTED)
                {
                    DialogFactory.AddPasswordProtectedBook();
                }
                else if (ret == RET_CODE.RET_RECORD_CORE_NO_LOAN_TOKENS_FOUND)
                {
                    DialogFactory.AddTransferLoanBook();
                }
                else if (ret == RET_CODE.RET_RECORD_CORE_LOAN_NOT_ON_RECORD)
                {
                    DialogFactory.AddReturnedBook();
                }
                else if (ret != RET_CODE.SUCCESS)
                {
                    DialogFactory.AddErrorBook();
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Reached for an empty file name or one that fails CheckFileValid; the method then
                // falls through to return false.
                DialogFactory.AddInvalidNameBook(fileName);
            }


            return false;
        }

        //remove book from primary library
        public void RemoveBookRecord(DeviceLibraryVO libvo, BookRecordVO bookrecord)
        {
            // Uses the library and record handles stored on the record itself; the BookRecordVO
            // leaves its library's list only when LIBRARY_RECORD_REMOVED is handled.
            RMSDK_API.library_removeRecord(bookrecord.LibHandle, bookrecord.Handle);
        }

        public Boolean InitReader(BookRecordVO book)
        {
            // Only EPUB and PDF have reader proxies; any other type clears MainReaderDataProxy and
            // returns false.
            if (book.Type == RECORD_TYPE.EPUB)
            {
                MainReaderDataProxy = new EpubReaderDataProxy();
            }
            else if (book.Type == RECORD_TYPE.PDF)
            {
                MainReaderDataProxy = new PdfReaderDataProxy();
            }
            else
            {
                MainReaderDataProxy = null;
                return false;
            }

            // If Init fails, false is returned with no handler attached, while MainReaderDataProxy
            // still refers to the new proxy. On success the close handler is attached and the book
            // is put on the primary library's recent-read list as it opens.
            if (MainReaderDataProxy.Init(book))
            {
                MainReaderDataProxy.ReaderClosed += new EventHandler<ReaderEventArgs>(This_OnReaderClosed);
                GetPrimaryLibrary().AddBookToRecentReadBookList(book);
                return true;
            }
            else
            {
                return false;
            }
        }


        public DeviceLibraryVO GetPrimaryLibrary()
        {
            // The primary library is the first one whose Name is null; if none matches, the first
            // entry is used, so the list must hold at least one library, and its first entry is
            // added when LIBRARY_LOADED is handled.
            foreach (DeviceLibraryVO vo in ApplicationVO.DeviceLibraryList)
            {
                if (vo.Name == null)
                    return vo;
            }
            return ApplicationVO.DeviceLibraryList[0];
        }

        //this method is called when someone double clicks on a book the the home screen
        public BookRecordVO InitReaderWithBookPath(String bookPath)
        {
            // Unlike InitReader, an unsupported type returns null and leaves MainReaderDataProxy
            // as it was, and the book is a new BookRecordVO built from the path instead of a
            // record from a library.
            RECORD_TYPE t = ModelUtils.GetBookType(bookPath);
            if (t == RECORD_TYPE.EPUB)
            {
                MainReaderDataProxy = new EpubReaderDataProxy();
            }
            else if (t == RECORD_TYPE.PDF)
            {
                MainReaderDataProxy = new PdfReaderDataProxy();
            }
            else
            {
                return null;
            }

            BookRecordVO book = new BookRecordVO(bookPath);
            // Nothing is added to the recent-read list here; This_OnReaderClosed adds the book
            // only when the reader reports IsLaunchfromLibrary.
            if (MainReaderDataProxy.Init(book))
            {
                MainReaderDataProxy.ReaderClosed += new EventHandler<ReaderEventArgs>(This_OnReaderClosed);
                return book;
            }
            else
            {
                return null;
            }
        }


        public string CopyBookToLibrary(string bookPath)
        {
            string rawpath = ModelUtils.GetRawPath(ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(GetPrimaryLibDocumentsURL)));
            // A length of 5 covers ".epub"; every other type is taken to have a four-character
            // extension such as ".pdf".
            int suffixLength = ModelUtils.GetBookType(bookPath) == RECORD_TYPE.EPUB ? 5 : 4;
            string sufix = bookPath.Substring(bookPath.Length - suffixLength, suffixLength);
            string outpath = rawpath + ModelUtils.GetFileName(bookPath);
            // Example: copying "D:\in\book.epub" when "book.epub" already exists in the folder
            // drops the last 5 characters, appends STR_COPYFILESUFFIX and ".epub", and repeats,
            // adding the suffix once more each time, until a name that does not exist is found.
            while (ModelUtils.CheckFileExist(outpath))
            {
                outpath = outpath.Substring(0, outpath.Length - suffixLength) + ModelRes.STR_COPYFILESUFFIX + sufix;
            }
            try
            {
                // With overwrite set to false, a target that exists at copy time makes File.Copy
                // throw; that and any other exception show "Copy Failed" and the method returns an
                // empty string instead of the new path.
                File.Copy(bookPath, outpath, false);
                return outpath;
            }
            catch (Exception)
            {
                MessageBox.Show("Copy Failed", "Error");
            }
            return "";
        }


        public void CleanUp()
        {
            // The model and print proxy are disposed first and rmsdk_quit runs last, after the
            // objects built on SDK handles have been released.
            ApplicationVO.Dispose();
            PrintDataProxy.Dispose();
            // Call RMSDK to destroy the library 
            RMSDK_API.rmsdk_quit();            
        }

        /// <summary>
        /// Makes the library current and raises LibraryLoaded without reloading its book list;
        /// SetCurrentLibrary does the same but calls UpdateBookList first.
        /// </summary>
        public void SelectDeviceLibrary(DeviceLibraryVO deviceLibrary)
        {
            ApplicationVO.CurrentDeviceLibrary = deviceLibrary;
            LibraryLoaded(this, new DeviceLibraryEventArgs(deviceLibrary));
        }

        /// <summary>
        /// For library messages param1 is the library handle and param2 the record or tag handle;
        /// for device messages param1 is the device or partition handle.
        /// </summary>
        private void RMSDKCallBack(MSG_TYPE msg, IntPtr param1, IntPtr param2)
        {
            switch (msg)
            {
                case MSG_TYPE.RMSDK_WRAPPER_TRACE: 
                    try
                    {
                        // Trace text arrives as an ANSI C string and is printed to the console; an
                        // ArgumentException from the marshalling is caught and its message printed
                        // instead.
                        string request = Marshal.PtrToStringAnsi(param1);
                        if (request != null)
                        {
                            Console.WriteLine(request);
                        }   
                    }
                    catch (ArgumentException ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    break;
                case MSG_TYPE.LIBRARY_LOADED: //this is firs to load app and if new library is added
                    Console.WriteLine("LIBRARY_LOADED");
                    IntPtr dlhandle = param1;
                    // The first LIBRARY_LOADED for a handle creates its DeviceLibraryVO, adds it,
                    // makes it current, loads tags then books and raises LibraryLoaded; a repeat
                    // for a known handle only refreshes that library's book list and raises no
                    // event.
                    if(ApplicationVO.FindDeviceLibrary(dlhandle) == null)
                    {    
                        DeviceLibraryVO dlvo = new DeviceLibraryVO(dlhandle); //this is the primary library
                        ApplicationVO.DeviceLibraryList.Add(dlvo);

                        //this is the first browse to the main screen
                        //all the book info is loaded in one batch
                        ApplicationVO.CurrentDeviceLibrary = dlvo;
                        dlvo.UpdateTagList();
                        dlvo.UpdateBookList();
                        LibraryLoaded(this, new DeviceLibraryEventArgs(dlvo));
                    }
                    else
                    {
                        DeviceLibraryVO dlvo = Instance.ApplicationVO.FindDeviceLibrary(dlhandle);
                        dlvo.UpdateBookList();
                    }
                    break;
                case MSG_TYPE.LIBRARY_RECORD_ADDED: //fires when a book is added to library

                    Console.WriteLine("LIBRARY_RECORD_ADDED");
                    dlhandle = param1;
                    DeviceLibraryVO library = ApplicationVO.FindDeviceLibrary(dlhandle);
                    

                    IntPtr rechandle = param2;
                    // InitData creates the record's collections before the book is added to
                    // BookList, and metadata, tags and permission state are filled in afterwards,
                    // so BookRecordAdded is raised only after all of these steps have run.
                    BookRecordVO book = new BookRecordVO(rechandle); //bookrecord for the book that is added
                    book.InitData(); //create the tag list and meta data observable collections and...
                    book.LibHandle = dlhandle;
                    library.BookList.Add(book); //...add it to the main library (default book list)

                    book.SetMetaData(); //set the metadata in observable collection
                    book.UpdateMetaData(); //update the observable collection with data from the bookrecord
                    book.SetTagList(dlhandle); //set the tag list observable collection
                    book.UpdateTagList(); //update the observable collection
                    library.AssignBookPermissionState(book);
                    BookRecordAdded(this, new BookRecordEventArgs(library, book));                 
                    break;
                case MSG_TYPE.LIBRARY_RECORD_REMOVED:
                    Console.WriteLine("LIBRARY_RECORD_REMOVED");
                    dlhandle = param1;
                    library = ApplicationVO.FindDeviceLibrary(dlhandle);
                    rechandle = param2;
                    // The record is looked up by handle before RemoveBook, so the event carries
                    // the VO that was just taken out of the library.
                    book = library.FindBookRecord(rechandle);
                    library.RemoveBook(book);
                    BookRecordRemoved(this, new BookRecordEventArgs(library, book));                    
                    break;
                case MSG_TYPE.LIBRARY_RECORD_CHANGED: //fires when bookrecord is changed-> invalidated, 
                    Console.WriteLine("LIBRARY_RECORD_CHANGED");
                    dlhandle = param1;
                    library = ApplicationVO.FindDeviceLibrary(dlhandle);
                    rechandle = param2;
                    book = library.FindBookRecord(rechandle);
                    library = ApplicationVO.FindDeviceLibrary(dlhandle); //get the library the book is contained in
                    // The book's tag membership is rebuilt before DispatchContentChangedEvent, so
                    // the refresh it triggers sees the updated tags.
                    library.UpdateBookTagList(book); //update the tags the book is added to with rebuilt bookrecord
                    book.DispatchContentChangedEvent(); //update the UI
                    break;                    
                case MSG_TYPE.LIBRARY_TAG_ADDED:
                    Console.WriteLine("LIBRARY_TAG_ADDED");
                    dlhandle = param1;
                    library = ApplicationVO.FindDeviceLibrary(dlhandle);
                    IntPtr handle = RMSDK_API.library_getPurchasedTag(dlhandle);  
                    IntPtr bhandle = RMSDK_API.library_getBorrowedTag(dlhandle);                    
                    // The purchased and borrowed tags are skipped, so only other tags get a TagVO
                    // and a TagAdded event.
                    if (param2 != handle && param2 != bhandle)
                    {
                        library.AddTag(param2); 
                        library.AddTagName(param2);
                        TagAdded(this, new TagEventArgs(library, library.FindTag(param2))); 
                    }
                    break;
                case MSG_TYPE.LIBRARY_TAG_CHANGED:
                    Console.WriteLine("LIBRARY_TAG_CHANGED");
                    dlhandle = param1;
                    library = ApplicationVO.FindDeviceLibrary(dlhandle);
                    // The new name is read from the SDK once and written to both Name and AutoName
                    // of the tag found by param2.
                    String s = library.GetTagName(param2);
                    library.FindTag(param2).Name = s;
                    library.FindTag(param2).AutoName = s;
                    TagChanged(this, new TagEventArgs(library, library.FindTag(param2)));
                    break;
                case MSG_TYPE.LIBRARY_TAG_REMOVED:
                    Console.WriteLine("LIBRARY_TAG_REMOVED");
                    dlhandle = param1;
                    library = ApplicationVO.FindDeviceLibrary(dlhandle);
                    // TagRemoved is raised before DeleteTag so that FindTag can still return the
                    // TagVO handed to listeners.
                    TagRemoved(this, new TagEventArgs(library, library.FindTag(param2)));
                    library.DeleteTag(param2);                   
                    break;
                case MSG_TYPE.DEVICE_ADDED:
                    Console.WriteLine("DEVICE_ADDED");
                    // param1 is the device handle, and FindPartitions raises DeviceAdded once for
                    // each of its partitions; a zero handle is ignored.
                    if (param1 != IntPtr.Zero)
                        FindPartitions(param1);
                    break;
                case MSG_TYPE.DEVICE_REMOVED:
                    Console.WriteLine("DEVICE_REMOVED");
                    // Only the device handle is known here, so the DeviceVO has empty name and
                    // URL, a zero partition handle and param1 as its device handle.
                    DeviceRemoved(this, new DeviceEventArgs(new DeviceVO("Device", "", "", IntPtr.Zero, param1)));
                    break;
                case MSG_TYPE.DEVICE_PARTITION_REMOVED: 
                    Console.WriteLine("DEVICE_PARTITION_REMOVED");
                    PartitionRemoved(this, new PartitionEventArgs(param1));
                    break;
                case MSG_TYPE.DEVICE_PARTITION_ADDED:
                    Console.WriteLine("DEVICE_PARTITION_ADDED");
                    if (param1 != IntPtr.Zero)
                    {
                        // The display name falls back from the partition name to the device name
                        // and then to STR_UNKNOWN, as FindPartitions does.
                        String deviceName = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(delegate(byte[] buffer, ref uint size)
                            {
                                RMSDK_API.partition_getPartitionName(param1, buffer, ref size);
                            }));
                        String deviceURL = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(delegate(byte[] buffer, ref uint size)
                            {
                                RMSDK_API.partition_getRootURL(param1, buffer, ref size);
                            }));
                        String partitionType = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(delegate(byte[] buffer, ref uint size)
                            {
                                RMSDK_API.partition_getPartitionType(param1, buffer, ref size);
                            }));
                        IntPtr deviceHandle = RMSDK_API.partition_getDevice(param1);
                        if (deviceName == "")
                            deviceName = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(delegate(byte[] buffer, ref uint size)
                            {
                                RMSDK_API.device_getDeviceName(deviceHandle, buffer, ref size);
                            }));
                        if (deviceName == "")
                            deviceName = ModelRes.STR_UNKNOWN;

                        // The provider identifier is found through partition, device and provider;
                        // partitions whose provider is "primary" raise no DeviceAdded, as
                        // FindDevices also skips that provider.
                        String providerId = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(delegate(byte[] buffer, ref uint size)
                            {
                                RMSDK_API.deviceProvider_getIdentifier(
                                    RMSDK_API.device_getProvider(
                                    RMSDK_API.partition_getDevice(param1)), buffer, ref size);
                            }));                       
                        if (providerId != "primary")
                        {
                            DeviceAdded(this, new DeviceEventArgs(new DeviceVO("Device", deviceName, deviceURL, param1, deviceHandle)));
                        }
                    }             
                    break;
                default:
                    // Messages not handled above go to the reader proxy while it has a ReaderVO
                    // and to the print proxy while it has a PrintVO; both can receive the same
                    // message.
                    if (MainReaderDataProxy != null && MainReaderDataProxy.ReaderVO != null)
                    {
                        MainReaderDataProxy.HandleRMSDKMessage(msg, param1, param2);
                    }
                    if (PrintDataProxy != null && PrintDataProxy.PrintVO != null)
                    {
                        PrintDataProxy.HandleRMSDKMessage(msg, param1, param2);
                    }
                    break;
            }
        }

        //a book is finished reading
        void This_OnReaderClosed(object sender, ReaderEventArgs e)
        {
            //need to get the updated lastLocation in this book and update DataModel
            BookRecordVO book = e.Reader.CurrentBook;

            DeviceLibraryVO primaryLibrary = GetPrimaryLibrary();
            // Only books opened from a library are put on the recent-read list again at close;
            // InitReader has already added them once at open.
            if (e.Reader.IsLaunchfromLibrary)
                primaryLibrary.AddBookToRecentReadBookList(book);
 
            // A newly created delegate removes the handler attached at open because delegate
            // equality compares target and method; it is removed from the current
            // MainReaderDataProxy.
            MainReaderDataProxy.ReaderClosed -= new EventHandler<ReaderEventArgs>(This_OnReaderClosed);
            // The same event arguments are passed on to this class's subscribers after the
            // recent-read list has been updated.
            ReaderClosed(this, e);
        }

        public void SetCurrentLibrary(DeviceLibraryVO deviceLibrary)
        {
            ApplicationVO.CurrentDeviceLibrary = deviceLibrary;
            deviceLibrary.UpdateBookList();
            LibraryLoaded(this, new DeviceLibraryEventArgs(deviceLibrary));
        }

        private DRMDataProxy _drmDataProxy = null;
        public DRMDataProxy DRMDataProxy
        {
            get
            {
                // Created on first read and reused by every later read; the other proxy properties
                // below follow the same pattern.
                if (_drmDataProxy == null)
                {
                    _drmDataProxy = new DRMDataProxy();
                }
                return _drmDataProxy;
            }
        }
        public ApplicationVO ApplicationVO 
        { 
            // The base class keeps the model in _data, which the constructor sets from
            // ApplicationVO.CreateApplicationVO, so the cast matches what was stored.
            get { return (ApplicationVO)_data; } 
        }

        public String VersionInfo
        {
            get { return _versionInfo; }
        }
        
        
        private ObservableCollection<VendorVO> _vendorList = null;
        public ObservableCollection<VendorVO> VendorList
        {
            get { return _vendorList; }
        }
        
        
        /// <summary>
        /// Nothing in this class fills the list; it is assigned through the public setter.
        /// </summary>
        private ObservableCollection<DeviceVO> _deviceList = null;
        public ObservableCollection<DeviceVO> DeviceList
        {
            get { return _deviceList; }
            set { _deviceList = value; }
        }

        public DeviceLibraryVO CurrentLibrary
        {
            get
            {
                return ApplicationVO.CurrentDeviceLibrary;
            }
        }

        public BookRecordVO CurrentLibraryLastReadBook
        {
            get
            {
                // Needs CurrentDeviceLibrary to be set, which first happens when LIBRARY_LOADED
                // creates a library or a library is selected.
                return ApplicationVO.CurrentDeviceLibrary.LastReadBook;
            }
        }

        public void FindDevices()
        {
            uint index = 0;
            // Providers are read by index from 0 until the SDK returns a zero handle; the provider
            // whose identifier is "primary" is skipped and each other provider has its devices
            // searched.
            IntPtr dpHandle = RMSDK_API.deviceProvider_getProvider(index);
            while (dpHandle != IntPtr.Zero)
            {
                String s = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(
                    delegate(byte[] buffer, ref uint size)
                    {
                        RMSDK_API.deviceProvider_getIdentifier(dpHandle, buffer, ref size);
                    }));
                if (s != "primary")
                {
                    FindDevices(dpHandle);
                }
                index++;
                dpHandle = RMSDK_API.deviceProvider_getProvider(index);
            }           
        }

        public void FindDevices(IntPtr dpHandle)
        {
            uint index = 0;
            IntPtr deviceHandle = RMSDK_API.deviceProvider_getDevice(dpHandle, index);
            while (deviceHandle != IntPtr.Zero)
            {
                String s = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(
                    delegate(byte[] buffer, ref uint size)
                    {
                        RMSDK_API.device_getDeviceType(deviceHandle, buffer, ref size);
                    }));
                // Only "tethered" and "mobile" devices have their partitions listed; devices of
                // other types are passed over.
                if (s == "tethered" || s == "mobile")
                {
                    FindPartitions(deviceHandle);
                }
                index++;
                deviceHandle = RMSDK_API.deviceProvider_getDevice(dpHandle, index);
            }
        }


        public void FindPartitions(IntPtr deviceHandle)
        {
            uint index = 0;
            // Partitions are read by index until a zero handle; each raises DeviceAdded with both
            // its partition handle and its device handle.
            IntPtr partitionHandle = RMSDK_API.device_getPartition(deviceHandle, index);
            while (partitionHandle != IntPtr.Zero)
            {
                String deviceName = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(
                    delegate(byte[] buffer, ref uint size)
                    {
                        RMSDK_API.partition_getPartitionName(partitionHandle, buffer, ref size);
                    }));
                String partitionType = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(
                    delegate(byte[] buffer, ref uint size)
                    {
                        RMSDK_API.partition_getPartitionType(partitionHandle, buffer, ref size);
                    }));
                String rootPath = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(
                    delegate(byte[] buffer, ref uint size)
                    {
                        RMSDK_API.partition_getRootURL(partitionHandle, buffer, ref size);
                    }));
                // An empty partition name falls back to the device name and then to STR_UNKNOWN.
                if (deviceName == "")
                {
                    deviceName = ModelUtils.GetMutableString(new ModelUtils.GetMutableStringDelegate(
                    delegate(byte[] buffer, ref uint size)
                    {
                        RMSDK_API.device_getDeviceName(deviceHandle, buffer, ref size);
                    }));
                    if (deviceName == "")
                        deviceName = ModelRes.STR_UNKNOWN;
                }
                DeviceAdded(this, new DeviceEventArgs(new DeviceVO("Device", deviceName, rootPath, partitionHandle, deviceHandle)));
                index++;
                partitionHandle = RMSDK_API.device_getPartition(deviceHandle, index);
            }
        }


        /// <summary>
        /// Fills the buffer with the primary library's document folder URL in the GetMutableString
        /// shape; CopyBookToLibrary uses it to build its target folder.
        /// </summary>
        void GetPrimaryLibDocumentsURL(byte[] buffer, ref uint size)
        {
            RMSDK_API.library_getDocumentFolderURL(GetPrimaryLibrary().Handle, buffer, ref size);
        }
        /// <summary>
        /// Makes the same SDK call as GetPrimaryLibDocumentsURL; AddBookRecord uses it to find the
        /// folder that file names are checked against.
        /// </summary>
        void GetPrimaryLibDocumentFolderURL(byte[] buffer, ref uint size)
        {
            RMSDK_API.library_getDocumentFolderURL(GetPrimaryLibrary().Handle, buffer, ref size);
        }
        #region proxies
        private FulfillmentDataProxy _fulfillmentDataProxy = null;
        public FulfillmentDataProxy FulfillmentDataProxy
        {
            get
            {
                if (_fulfillmentDataProxy == null)
                {
                    _fulfillmentDataProxy = new FulfillmentDataProxy();
                }
                return _fulfillmentDataProxy;
            }
        }

        private PermissionDataProxy _permissionDataProxy = null;
        public PermissionDataProxy PermissionDataProxy
        {
            get
            {
                if (_permissionDataProxy == null)
                {
                    _permissionDataProxy = new PermissionDataProxy();
                }
                return _permissionDataProxy;
            }
        }

        private CopyDataProxy _copyDataProxy = null;
        public CopyDataProxy CopyDataProxy
        {
            get
            {
                if (_copyDataProxy == null)
                {
                    _copyDataProxy = new CopyDataProxy();
                }
                return _copyDataProxy;
            }
        }

        private VendorDataProxy _vendorDataProxy = null;
        public VendorDataProxy VendorDataProxy
        {
            get
            {
                if (_vendorDataProxy == null)
                {
                    _vendorDataProxy = new VendorDataProxy();
                }
                return _vendorDataProxy;
            }
        }


        /// <summary>
        /// Created together with the instance, unlike the proxies created on first read above, so
        /// CleanUp and the callback's default branch find an object.
        /// </summary>
        public PrintDataProxy PrintDataProxy = new PrintDataProxy();

        #endregion proxies

        /// <summary>
        /// Cdecl tells the marshaller which calling convention native code uses when it calls
        /// RMSDKCallBack, and the signature must match what rmsdk_setCallBack expects.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallBackDelegate(MSG_TYPE msg, IntPtr param1, IntPtr param2);
    }
}
