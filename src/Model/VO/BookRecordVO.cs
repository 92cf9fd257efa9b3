using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using DE.Model.Resources;
using DE.Model.Utils;
using DE.Utils;

namespace DE.Model.VO
{
    /// <summary>
    /// The record of one book in a library, around its native record handle. A book opened from a
    /// path outside any library has no handle; it keeps only its path and the default reading
    /// state, and nothing is written back for it.
    /// </summary>
    public class BookRecordVO : ValueObjectBase
    {
        #region Constants

        public const String TITLE = "DC.title";
        private const String AUTHOR = "DC.creator";
        private const String PUBLISHER = "DC.publisher";

        /// <summary>
        /// Values of the status private data; anything else reads as a new book.
        /// </summary>
        private const String STATUS_READING = "reading";
        private const String STATUS_FINISHED = "finished";

        /// <summary>
        /// Reading state of a book that was never closed in the reader: no page, medium text size
        /// (index 1 of TextSizeUtil.TEXT_SIZE_VALUES), no page numbers, fit page.
        /// </summary>
        private const String DEFAULT_PAGE_COUNT = "0";
        private const String DEFAULT_FONT_SIZE = "1";
        private const String DEFAULT_PAGE_NUMBER_VISIBLE = "false";

        /// <summary>
        /// Size in pixels of the thumbnail the engine renders for UpdateThumbnail, at medium text
        /// size for EPUB.
        /// </summary>
        private const int THUMBNAIL_WIDTH = 120;
        private const int THUMBNAIL_HEIGHT = 160;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the record changed as a whole, e.g. after Close wrote the reading state.
        /// </summary>
        public event EventHandler ContentChanged;

        /// <summary>
        /// Raised after a bookmark or annotation was added to or removed from AnnotationXML.
        /// </summary>
        public event EventHandler AnnotationChanged;

        #endregion

        #region Fields

        private AnnotationXmlDocument _annotationXML = new AnnotationXmlDocument();
        private bool _isAnnotationLoaded = false;
        private String _annotationPath = null;

        private ImageSource _thumbnail = null;
        private PermissionsVO _permissions = null;
        private DeviceLibraryVO _tagLibrary = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Nothing is read from the record here; DeviceLibraryVO calls UpdateData, a newly added
        /// record gets InitData and UpdateMetaData.
        /// </summary>
        public BookRecordVO(IntPtr handle)
        {
            Handle = handle;
            InitState();
        }

        /// <summary>
        /// A book outside the library: the path is its content URL and its type comes from the
        /// file extension.
        /// </summary>
        public BookRecordVO(String path)
        {
            Handle = IntPtr.Zero;
            InitState();
            ContentURL = path;
            Type = ModelUtils.GetBookType(path);
        }

        private void InitState()
        {
            TagList = new List<TagVO>();
            Status = new BookRecordStatus();
            // A change of any part of Status is reported as a change of Status, which
            // BookViewModel mirrors.
            Status.PropertyChanged += Status_OnPropertyChanged;

            ContentURL = "";
            Title = "";
            Author = "";
            Publisher = "";
            PageCount = DEFAULT_PAGE_COUNT;
            LastReadPage = "";
            LastReadBookmark = "";
            LastReadFontSize = DEFAULT_FONT_SIZE;
            LastReadPageNumberVisible = DEFAULT_PAGE_NUMBER_VISIBLE;
            LastReadZoom = ZOOM_NAME.FIT_PAGE;
        }

        #endregion

        #region Record data

        /// <summary>
        /// Reads what a record keeps from the time it was added: its content URL, type, creation
        /// time, and for a loan whether it is returnable and when it expires.
        /// </summary>
        public void InitData()
        {
            ContentURL = ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
            {
                RMSDK_API.record_getContentURL(Handle, buffer, ref size);
            });
            Type = ModelUtils.GetBookType(ContentURL);

            long time = 0;
            RMSDK_API.record_getCreationTime(Handle, ref time);
            CreationTime = DateUtils.ConvertUtcMillisecondToLocalTime(time);

            Returnable = GetPrivateData(ModelUtils.DE_ADEPT_NS, ModelUtils.RECORD_PRIVATE_RETURNABLE, "");

            // The expiration is kept as UTC milliseconds; none or an unreadable value means no
            // expiration (0 ticks).
            long expiration;
            Expiration = long.TryParse(GetPrivateData(ModelUtils.DE_ADEPT_NS, ModelUtils.RECORD_PRIVATE_EXPIRATION, ""), out expiration)
                ? DateUtils.ConvertUtcMillisecondToLocalTime(expiration) : new DateTime();
            CheckExpiration();
        }

        /// <summary>
        /// Rereads the whole record: the data of InitData, metadata, reading state and status. Tags are
        /// read separately (UpdateTagList or DeviceLibraryVO.UpdateBookTagList).
        /// </summary>
        public void UpdateData()
        {
            InitData();
            UpdateMetaData();

            long time = 0;
            RMSDK_API.record_getLastReadTime(Handle, ref time);
            LastReadTime = DateUtils.ConvertUtcMillisecondToLocalTime(time);

            LastReadBookmark = ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
            {
                RMSDK_API.record_getLastReadBookmark(Handle, buffer, ref size);
            });
            LastReadPage = GetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_LAST_READ_PAGE, "");
            LastReadFontSize = GetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_LAST_READ_FONT_SIZE, DEFAULT_FONT_SIZE);
            LastReadPageNumberVisible = GetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_LAST_READ_PAGE_NUMBER_VISIBLE, DEFAULT_PAGE_NUMBER_VISIBLE);

            ZOOM_NAME zoom;
            LastReadZoom = Enum.TryParse(GetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_LAST_READ_ZOOM, ""), out zoom) ? zoom : ZOOM_NAME.FIT_PAGE;

            String progress = GetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_STATUS, "");
            if (progress == STATUS_FINISHED)
                Status.Progress = BOOK_STATUS_PROGRESS.FINISHED;
            else if (progress == STATUS_READING)
                Status.Progress = BOOK_STATUS_PROGRESS.READING;
            else
                Status.Progress = BOOK_STATUS_PROGRESS.NEW;

            CheckBookExist();
        }

        /// <summary>
        /// Asks the engine to read the metadata from the book file into the record; UpdateMetaData
        /// then reads it.
        /// </summary>
        public void SetMetaData()
        {
            RMSDK_API.record_setMetaData(Handle, Type);
        }

        /// <summary>
        /// Reads title, author, publisher and page count from the record. The page count stays "0"
        /// until the engine could read the book's metadata.
        /// </summary>
        public void UpdateMetaData()
        {
            Title = GetMetaData(TITLE);
            Author = GetMetaData(AUTHOR);
            Publisher = GetMetaData(PUBLISHER);
            PageCount = GetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_TOTAL_PAGE_COUNT, DEFAULT_PAGE_COUNT);
        }

        /// <summary>
        /// Sets Status.Exist from whether the library still finds the content file.
        /// </summary>
        public bool CheckBookExist()
        {
            bool exist = RMSDK_API.library_fileExists(LibHandle, ContentURL) != 0;
            Status.Exist = exist ? BOOK_STATUS_EXIST.FOUND : BOOK_STATUS_EXIST.MISSING;
            return exist;
        }

        /// <summary>
        /// Rereads the expiration from the book's display permission and marks the book expired
        /// once that time has passed.
        /// </summary>
        public void UpdateExpiration()
        {
            LoadPermissionData();
            if (_permissions.IsValid && _permissions.DisplayPermission != null)
            {
                Expiration = _permissions.DisplayPermission.getExpiration();
            }
            CheckExpiration();
        }

        private void CheckExpiration()
        {
            if (Expiration.Ticks != 0 && Expiration < DateTime.Now)
            {
                Status.Permission = BOOK_STATUS_PERMISSION.EXPIRED;
            }
        }

        #endregion

        #region Reading

        /// <summary>
        /// Loads the book's annotation file for reading. Its items are built once the reader
        /// handle is set on AnnotationXML (see AnnotationXML).
        /// </summary>
        public void Open()
        {
            _annotationPath = ModelUtils.GetRawPath(ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
            {
                RMSDK_API.record_getAnnotationURL(Handle, buffer, ref size);
            }));

            _annotationXML.Changed -= AnnotationXML_OnChanged;
            _annotationXML = new AnnotationXmlDocument();
            _isAnnotationLoaded = false;
            if (ModelUtils.CheckFileExist(_annotationPath))
            {
                _annotationXML.Load(_annotationPath);
            }
            _annotationXML.Changed += AnnotationXML_OnChanged;
        }

        /// <summary>
        /// Stores the reading state of a library book and its annotations, rereads the record, and
        /// raises ContentChanged (also for a book outside the library, which stores nothing).
        /// </summary>
        public void Close(CloseBookArgs args)
        {
            if (Handle != IntPtr.Zero)
            {
                RMSDK_API.record_setLastReadBookmark(Handle, args.lastReadBookmark);
                SetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_LAST_READ_PAGE, args.lastReadPageName);
                SetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_LAST_READ_FONT_SIZE, args.lastReadFontSize.ToString());
                SetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_LAST_READ_PAGE_NUMBER_VISIBLE, args.lastReadPageNumberVisible.ToString());
                SetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_LAST_READ_ZOOM, args.lastReadZoom.ToString());
                SetPrivateData(ModelUtils.DE_NS, ModelUtils.RECORD_PRIVATE_STATUS, args.isAtEnd ? STATUS_FINISHED : STATUS_READING);

                // Only annotations that were built against the reader can have changed.
                if (_isAnnotationLoaded)
                {
                    SaveAnnotation();
                }

                UpdateData();
            }

            DispatchContentChangedEvent();
        }

        public void DispatchContentChangedEvent()
        {
            if (ContentChanged != null)
            {
                ContentChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Items are saved to the annotation file and the engine is told, then AnnotationChanged
        /// is raised.
        /// </summary>
        private void AnnotationXML_OnChanged(object sender, EventArgs e)
        {
            SaveAnnotation();
            RMSDK_API.record_annotationChangeNotify(Handle);

            if (AnnotationChanged != null)
            {
                AnnotationChanged(this, EventArgs.Empty);
            }
        }

        private void SaveAnnotation()
        {
            ModelUtils.CreateFolder(_annotationPath);
            _annotationXML.Save(_annotationPath);
        }

        /// <summary>
        /// Orders by last read time, oldest first, for List.Sort.
        /// </summary>
        public static int CompareBookVOByDateTime(BookRecordVO book1, BookRecordVO book2)
        {
            return book1.LastReadTime.CompareTo(book2.LastReadTime);
        }

        #endregion

        #region Tags

        /// <summary>
        /// Ties TagList to the tags of the given library; UpdateTagList fills it.
        /// </summary>
        public void SetTagList(IntPtr libHandle)
        {
            _tagLibrary = MainDataProxy.Instance.ApplicationVO.FindDeviceLibrary(libHandle);
        }

        public void UpdateTagList()
        {
            TagList.Clear();
            _tagLibrary.UpdateBookTagList(this);
            OnPropertyChanged("TagList");
        }

        /// <summary>
        /// Adds the tag to TagList only; a tag unknown to the library (null) or already listed is
        /// left out.
        /// </summary>
        public void AddTag(TagVO tag)
        {
            if (tag != null && !TagList.Contains(tag))
            {
                TagList.Add(tag);
            }
        }

        /// <summary>
        /// Removes the tag from TagList only.
        /// </summary>
        public void RemoveTag(TagVO tag)
        {
            TagList.Remove(tag);
            OnPropertyChanged("TagList");
        }

        /// <summary>
        /// Puts the book on the shelf in the library and in TagList.
        /// </summary>
        public void AttachTag(TagVO tag)
        {
            RMSDK_API.record_addTag(Handle, tag.Handle);
            AddTag(tag);
            OnPropertyChanged("TagList");
        }

        /// <summary>
        /// Takes the book off the shelf in the library and out of TagList.
        /// </summary>
        public void DetachTag(TagVO tag)
        {
            RMSDK_API.record_removeTag(Handle, tag.Handle);
            RemoveTag(tag);
        }

        public bool HasTag(TagVO tag)
        {
            return TagList.Contains(tag);
        }

        #endregion

        #region Thumbnail

        /// <summary>
        /// Has the engine render the thumbnail again and reloads it.
        /// </summary>
        public void UpdateThumbnail()
        {
            RMSDK_API.record_createThumbnail(Handle, Type, THUMBNAIL_WIDTH, THUMBNAIL_HEIGHT,
                TextSizeUtil.TEXT_SIZE_VALUES[(int)TEXT_SIZE.MEDIUM]);
            _thumbnail = LoadThumbnail();
            OnPropertyChanged("Thumbnail");
        }

        /// <summary>
        /// The record's thumbnail file, or the generic thumbnail when there is none.
        /// </summary>
        private ImageSource LoadThumbnail()
        {
            if (Handle != IntPtr.Zero)
            {
                String path = ModelUtils.GetRawPath(ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
                {
                    RMSDK_API.record_getThumbnailURL(Handle, buffer, ref size);
                }));
                if (ModelUtils.CheckFileExist(path))
                {
                    return ModelUtils.LoadBitmapFile(path);
                }
            }
            return DEResources.GenericThumbnail;
        }

        #endregion

        #region Permissions

        public void LoadPermissionData()
        {
            _permissions = MainDataProxy.Instance.PermissionDataProxy.getPermissions(Handle, Type);
        }

        /// <summary>
        /// The permissions of the record, loaded on first use; null for a book outside the
        /// library, which has no rights of its own.
        /// </summary>
        public PermissionsVO getPermissions()
        {
            if (_permissions == null && Handle != IntPtr.Zero)
            {
                LoadPermissionData();
            }
            return _permissions;
        }

        /// <summary>
        /// The permissions of the book as opened in the given reader.
        /// </summary>
        public PermissionsVO getPermissions(ReaderVO reader)
        {
            return MainDataProxy.Instance.PermissionDataProxy.getPermissions(reader.Handle);
        }

        #endregion

        #region Native helpers

        private String GetMetaData(String key)
        {
            return ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
            {
                RMSDK_API.record_getMetadata(Handle, key, buffer, ref size);
            });
        }

        /// <summary>
        /// Returns defaultValue when the record has no such private data.
        /// </summary>
        private String GetPrivateData(String ns, String name, String defaultValue)
        {
            String value = ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size)
            {
                RMSDK_API.record_getPrivateData(Handle, ns, name, buffer, ref size);
            });
            return value == "" ? defaultValue : value;
        }

        private void SetPrivateData(String ns, String name, String value)
        {
            RMSDK_API.record_setPrivateData(Handle, ns, name, value);
        }

        #endregion

        private void Status_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Status");
        }

        public override void Dispose()
        {
            base.Dispose();

            Status.PropertyChanged -= Status_OnPropertyChanged;
            _annotationXML.Changed -= AnnotationXML_OnChanged;
            TagList.Clear();
        }

        #region Properties

        public IntPtr Handle { get; private set; }

        /// <summary>
        /// Handle of the library that holds the record.
        /// </summary>
        public IntPtr LibHandle { get; set; }

        public RECORD_TYPE Type { get; private set; }

        public String ContentURL { get; private set; }

        public String Title { get; internal set; }

        public String Author { get; internal set; }

        public String Publisher { get; internal set; }

        /// <summary>
        /// Number of pages as text; "0" while the metadata was not read.
        /// </summary>
        public String PageCount { get; private set; }

        public DateTime CreationTime { get; private set; }

        /// <summary>
        /// 0 ticks when the book was never read.
        /// </summary>
        public DateTime LastReadTime { get; private set; }

        /// <summary>
        /// 0 ticks when the book does not expire.
        /// </summary>
        public DateTime Expiration { get; private set; }

        /// <summary>
        /// Name of the page last read; empty when never read.
        /// </summary>
        public String LastReadPage { get; private set; }

        /// <summary>
        /// Engine bookmark of the last read position; empty when never read.
        /// </summary>
        public String LastReadBookmark { get; private set; }

        /// <summary>
        /// Index into TextSizeUtil.TEXT_SIZE_VALUES, as text.
        /// </summary>
        public String LastReadFontSize { get; private set; }

        /// <summary>
        /// "True" or "False" in any case.
        /// </summary>
        public String LastReadPageNumberVisible { get; private set; }

        public ZOOM_NAME LastReadZoom { get; private set; }

        /// <summary>
        /// "true" for a loan that can be returned.
        /// </summary>
        public String Returnable { get; private set; }

        public BookRecordStatus Status { get; private set; }

        public List<TagVO> TagList { get; private set; }

        public ImageSource Thumbnail
        {
            get
            {
                if (_thumbnail == null)
                {
                    _thumbnail = LoadThumbnail();
                }
                return _thumbnail;
            }
        }

        /// <summary>
        /// Bookmarks and annotations of the book. The items can only be built against a reader,
        /// so they are built on the first read after the reader handle was set on the document.
        /// </summary>
        public AnnotationXmlDocument AnnotationXML
        {
            get
            {
                if (!_isAnnotationLoaded && _annotationXML.Handle != IntPtr.Zero)
                {
                    _isAnnotationLoaded = true;
                    _annotationXML.UpdateData();
                }
                return _annotationXML;
            }
        }

        /// <summary>
        /// ID of the fulfillment that brought the book, from its permissions; null when there is
        /// none.
        /// </summary>
        public String FulfillmentID
        {
            get
            {
                PermissionsVO permissions = getPermissions();
                return permissions != null ? permissions.FulfillmentID : null;
            }
        }

        /// <summary>
        /// User the book is licensed to, from its permissions; null when unknown.
        /// </summary>
        public String UserID
        {
            get
            {
                PermissionsVO permissions = getPermissions();
                return permissions != null ? permissions.UserID : null;
            }
        }

        #endregion
    }
}
