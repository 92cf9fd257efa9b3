/*
 * Exposes the native functions of rmsdk_wrapper.dll to managed code as static extern P/Invoke
 * declarations, grouped by the prefix of each native name. Native objects reach managed code only
 * as IntPtr handles, which callers keep and pass back as the first argument of later calls. The
 * class holds no state and never pairs a create call with its release, so handle lifetime is
 * entirely up to callers. Text coming out of native code travels through a caller-supplied byte[]
 * plus a UInt32 passed by ref. Text going in is either a string, converted by the default ANSI
 * marshalling, or a byte[] the caller has already encoded. Callbacks cross as MulticastDelegate
 * parameters that are marshalled to function pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace DE.Model.Utils
{
    /// <summary>
    /// All method declaration for RMSDK.dll. All are marked for Marshalling to unmanaged code
    /// </summary>
    class RMSDK_API
    {
        #region EntryPoints

        /// <summary>
        /// The resource path is a byte[] rather than a string, so no ANSI conversion happens. The
        /// caller picks the encoding and must put any terminating zero in the array, because the
        /// marshaller appends none to an array. The RET_CODE result is read as the enum's
        /// underlying integer type, so that type has to match the width of the native return value.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE rmsdk_init(byte[] resPath);

        /// <summary>
        /// Like rmsdk_init, this takes no handle. Nothing in this class checks that init ran before
        /// other imports are called, or that quit is called last.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void rmsdk_quit();

        /// <summary>
        /// Cdecl here governs only how this import itself is called. When native code later invokes
        /// the callback, the convention comes from the delegate type's UnmanagedFunctionPointer
        /// attribute, or is Winapi if that attribute is absent. The marshaller keeps the delegate
        /// alive only for the duration of this call, so if native code stores the pointer, the
        /// caller must hold a reference to the delegate for as long as callbacks can arrive.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void rmsdk_setCallBack(MulticastDelegate callback);



        /// <summary>
        /// Buffer pattern used throughout this class: the byte[] is pinned and passed as a pointer
        /// to its first element, and bufferSize is passed by address. That lets native code read
        /// the value the caller set and write a new one back. A null array goes across as a null
        /// pointer.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void de_getVersionInfo(byte[] buffer, ref UInt32 bufferSize);
        
        #region library
        /// <summary>
        /// The partition comes back as an IntPtr, while library_load takes its partition as a
        /// UInt32. The two are different managed types, and any conversion between them is the
        /// caller's choice.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr library_getPartition(IntPtr lib_handle);

        /// <summary>
        /// The library handle comes back through the ref parameter, and the return value carries
        /// only the RET_CODE. If native code writes nothing, the caller's variable keeps its old
        /// value, so initialising it to IntPtr.Zero makes an unwritten result read as zero.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE library_load(
            UInt32 partition,
            ref IntPtr handle);

        /// <summary>
        /// The count is unsigned. With a count of 0, computing count - 1 in UInt32 wraps to
        /// 4294967295, so loops over library_getRecord should test index &lt; count rather than
        /// index &lt;= count - 1.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern UInt32 library_getRecordsLength(IntPtr lib_handle);

        /// <summary>
        /// The index is a UInt32, so a negative int from managed code has to be cast first. For
        /// example, -1 cast unchecked becomes 4294967295 rather than an error.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr library_getRecord(
            IntPtr lib_handle,
            UInt32 index);
        
        /// <summary>
        /// The path here is a byte[], like rmsdk_init, while library_fileExists takes a string. A
        /// path that reaches both has to be prepared twice: once as caller-encoded bytes carrying
        /// their own terminator, and once as a managed string.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE library_addRecord(
            IntPtr lib_handle, byte[] path, RECORD_TYPE type);


        /// <summary>
        /// Removal takes the record handle itself rather than an index, so the same IntPtr value
        /// that library_getRecord returned can be passed straight back.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE library_removeRecord(
            IntPtr lib_handle, IntPtr record_handle);

        /// <summary>
        /// The URL is converted to the system ANSI code page by the default marshalling, so
        /// characters outside that code page do not survive unchanged. The result is a plain int
        /// rather than bool, which leaves the reading of zero and nonzero to the caller.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int library_fileExists(
            IntPtr lib_handle, string fileURL);

        // Note: you pass IntPtr.Zero as tag_handle to get all the results.
        [DllImport("rmsdk_wrapper.dll")]
        public static extern UInt32 library_getRecordsLengthByTag(
            IntPtr lib_handle, IntPtr tag_handle);
            
        /// <summary>
        /// This follows the index pattern of library_getRecord with a tag handle added. The bound
        /// to loop against is the count from library_getRecordsLengthByTag called with the same tag
        /// handle.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr library_getRecordByTag(
            IntPtr lib_handle, UInt32 index, IntPtr tag_handle);   

        /// <summary>
        /// Unsigned tag count that pairs with library_getTag's UInt32 index. The same wraparound at
        /// zero applies as for the record count.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern UInt32 library_getTagsLength(IntPtr lib_handle);
            
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr library_getTag(
            IntPtr lib_handle, UInt32 index);                

        /// <summary>
        /// The tag ID is marshalled as an ANSI string. Unlike library_addTag, there is no RET_CODE;
        /// the only output is the pointer.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr library_getTagByID(
                IntPtr lib_handle, string tagID);
                  
        /// <summary>
        /// Tags are added by string ID, but library_removeTag takes a handle. Removing a tag known
        /// only by its ID therefore goes through library_getTagByID first.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE library_addTag(
            IntPtr lib_handle,
            string tagID);
                    
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE library_removeTag(
            IntPtr lib_handle, IntPtr tag_handle);

        /// <summary>
        /// The bool return uses the default 4-byte Win32 BOOL marshalling, where any nonzero value
        /// reads as true. The URL arrives through the usual byte[] and ref size pair.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool library_getDocumentFolderURL(
            IntPtr handle, byte[] url, ref UInt32 urlSize);
        #endregion


        #region record_global
        /// <summary>
        /// The return is void, so the filled array and the size written back are the only output. A
        /// too-small array produces no status code at this level.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_getContentURL(
            IntPtr record_handle, byte[] url, ref UInt32 urlSize);
        
        /// <summary>
        /// Same output pattern as record_getContentURL, with no status returned.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_getThumbnailURL(
            IntPtr record_handle, byte[] url, ref UInt32 urlSize);

        /// <summary>
        /// The RECORD_TYPE is supplied by the caller rather than read from the record. It is the
        /// caller's job to pass the same type here that it passes to record_createThumbnail and
        /// record_getRights for the same record.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_setMetaData(IntPtr handle, RECORD_TYPE type);
        
        /// <summary>
        /// The key goes in as an ANSI string and the value comes out as bytes. The caller decodes
        /// those bytes itself, using the size written back rather than the array length.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_getMetadata(
            IntPtr record_handle, String key, byte[] value, ref UInt32 valueSize);

        /// <summary>
        /// The time is a 64-bit long passed by address. When the RET_CODE reports failure, the
        /// variable may still hold whatever the caller put in it, so check the code before using
        /// the value.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE record_getLastReadTime(IntPtr record_handle, ref long time);

        /// <summary>
        /// Same contract as record_getLastReadTime: a RET_CODE plus a 64-bit value written through
        /// ref.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE record_getCreationTime(
            IntPtr record_handle, ref long time);
        
        /// <summary>
        /// Namespace, name and value are all converted to ANSI on the way in. The matching getter
        /// returns the value as bytes, so a value set here comes back in whatever encoding native
        /// code stores.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_setPrivateData(
            IntPtr handle, string ns,
            string name, string value);
        
        /// <summary>
        /// The counterpart of record_setPrivateData. The lookup is by the same ns and name pair,
        /// and the value is written into the caller's buffer.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_getPrivateData(
            IntPtr handle, string ns,
            string name, byte[] value, ref UInt32 valueSize);
        
        /// <summary>
        /// Width and height are signed Int32, unlike the UInt32 sizes used by reader_resize and
        /// reader_paint. A negative value therefore compiles and goes across unchanged.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE record_createThumbnail(
            IntPtr handle,
            RECORD_TYPE type,
            Int32 width,
            Int32 height,
            double epubFontSize);

        
        /// <summary>
        /// The bookmark comes out as raw bytes, while record_setLastReadBookmark takes a string.
        /// Round-tripping a bookmark means decoding these bytes to a string, which is then
        /// re-encoded to ANSI on the way back in.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_getLastReadBookmark(
            IntPtr handle,
            byte[] value, ref UInt32 size);
        
        /// <summary>
        /// The bookmark string is ANSI-converted. Any character outside the code page is altered
        /// before it reaches native code.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_setLastReadBookmark(
            IntPtr handle, string bookmark);
        
        /// <summary>
        /// Another void URL getter that uses the byte[] plus ref size pair.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_getAnnotationURL(
            IntPtr handle,
            byte[] url, ref UInt32 urlSize);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_annotationChangeNotify(IntPtr handle);
        
        /// <summary>
        /// There is no status return. Whether the record is now tagged can be checked afterwards
        /// with record_isTaggedBy.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_addTag(
            IntPtr handle, IntPtr tag_handle);
        
        /// <summary>
        /// Mirror of record_addTag. It takes the same record and tag handle pair and reports
        /// nothing back.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void record_removeTag(
            IntPtr handle, IntPtr tag_handle);
        
        /// <summary>
        /// The bool return is a 4-byte Win32 BOOL under default marshalling.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool record_isTaggedBy(
            IntPtr handle, IntPtr tag_handle);
        
        /// <summary>
        /// Unsigned count that pairs with record_getTag's UInt32 index. Loop with index &lt; count
        /// so that a count of zero does not wrap.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern UInt32 record_getTagsLength(IntPtr handle);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr record_getTag(IntPtr handle,
            UInt32 index);
        #endregion


        #region tag_global
        /// <summary>
        /// Same string-in shape as record_setPrivateData, applied to a tag handle.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void tag_setPrivateData(
            IntPtr handle, string ns,
            string name, string value);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void tag_getPrivateData(
            IntPtr handle, string ns,
            string name, byte[] value, ref UInt32 valueSize);

        /// <summary>
        /// The value is a byte[] passed with no length. Native code can find its end only from the
        /// content, and the marshaller adds no terminator to an array, so any terminator must
        /// already be in it.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void tag_setMetaData(
            IntPtr handle,
            string name, byte[] value);

        /// <summary>
        /// The key goes in as an ANSI string and the value comes out through the buffer pair, like
        /// record_getMetadata.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void tag_getMetadata(
            IntPtr handle,
            string key, byte[] value, ref UInt32 valueSize);

        /// <summary>
        /// The tag ID comes out as bytes, while library_getTagByID and library_addTag take it as a
        /// string. The caller decodes between the two forms.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void tag_getTagID(
            IntPtr handle, byte[] value, ref UInt32 valueSize);
 #endregion


        #region reader_global
        /// <summary>
        /// This overload and the next bind to the same native entry point and differ only in how
        /// docURL is marshalled. The string form is converted to ANSI; the byte[] form passes
        /// caller-encoded bytes unchanged. The reader handle is written through ref, and errorCode
        /// with size form the usual output buffer pair.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE reader_create(
            string docURL,
            RECORD_TYPE type,
            ref IntPtr reader_handle,
            byte[] errorCode, ref UInt32 size);

        /// <summary>
        /// Use this overload when the URL holds characters that ANSI conversion would alter. The
        /// array must include its own terminator if native code expects one.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE reader_create(
            byte[] docURL,
            RECORD_TYPE type,
            ref IntPtr reader_handle,
            byte[] errorCode, ref UInt32 size);

        /// <summary>
        /// Returns bool, marshalled as a 4-byte BOOL, whereas reader_isPasswordProtected returns a
        /// raw int that the caller interprets.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool reader_isValid(
            IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern int reader_isPasswordProtected(IntPtr handle);

        /// <summary>
        /// Release counterpart for the handle written by reader_create. Nothing here stops a closed
        /// handle from being passed to later reader_ calls.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_close(IntPtr handle);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern UInt32 reader_getPageCount(IntPtr handle);
        
        /// <summary>
        /// The units-per-inch value is returned as a double. The NaturalUnit from
        /// reader_getNaturalUnit qualifies which unit native sizes are expressed in.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern double reader_getUnitsPerInch(IntPtr handle);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern NaturalUnit reader_getNaturalUnit(IntPtr handle);
        
        /// <summary>
        /// Width and height are unsigned. A negative int cast into them becomes a very large value
        /// rather than failing.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_resize(
            IntPtr handle,
            UInt32 width, UInt32 height);

        /// <summary>
        /// x and y are signed, so a painted area can start at a negative offset, while width and
        /// height are unsigned. The byte[] is pinned only for the duration of the call, so native
        /// code must finish writing into it before returning and cannot keep the pointer.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_paint(IntPtr handle,
            int x, int y, UInt32 width, UInt32 height,
            byte[] buffer, UInt32 color);

        /// <summary>
        /// Same as reader_paint, with start and end location handles limiting the range. These are
        /// raw IntPtr values, and the marshaller does nothing to keep the locations they refer to
        /// alive.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_paintRange(IntPtr handle,
            int x, int y, UInt32 width, UInt32 height,
            byte[] buffer, UInt32 color,
            IntPtr start, IntPtr end);

        /// <summary>
        /// All four margins are doubles in top, right, bottom, left order. Swapping any two still
        /// compiles, because they share a type.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_setMargins(IntPtr handle,
            double top, double right, double bottom, double left);

        /// <summary>
        /// A highlight is identified by its HIGHLIGHT_TYPE together with an int index. The same
        /// pair is used by reader_navigateToHighlight, reader_removeHighlight and
        /// reader_getHighlightRange.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_setHighlightColor(IntPtr handle,
            HIGHLIGHT_TYPE highlightType,
            int index,
            UInt32 color);
        
        /// <summary>
        /// Returns a plain int rather than bool. The caller decides how to treat zero and nonzero.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int reader_prevPage(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern int reader_nextPage(IntPtr handle);

        /// <summary>
        /// Page positions are doubles. They are the values taken by reader_navigateToPagePosition,
        /// reader_getPageNameByPosition and reader_getLocationByPosition.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern double reader_getCurrentPagePosition(IntPtr handle);

        /// <summary>
        /// Converts a position into a page name, delivered as bytes through the buffer pair.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_getPageNameByPosition(
            IntPtr handle,
            double position,
            byte[] value, ref UInt32 valueSize);

        /// <summary>
        /// The page name goes in as a byte[] here but as a string in reader_navigateToPageName.
        /// Bytes obtained from reader_getPageNameByPosition can be passed back here unchanged, with
        /// any terminator they carry.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern double reader_getPagePositionByPageName(IntPtr handle,
            byte[] pageName);

        /// <summary>
        /// The string form of the page name is ANSI-converted, so names holding characters outside
        /// the code page are altered before the lookup.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_navigateToPageName(
            IntPtr handle,
            string pageName);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_navigateToPagePosition(
            IntPtr handle,
            double position);

        /// <summary>
        /// Like reader_isAtEnd, this returns an int rather than bool.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int reader_isAtBeginning(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern int reader_isAtEnd(IntPtr handle);
        
        /// <summary>
        /// Returns a location handle as IntPtr. location_addRef and location_release are the
        /// imports declared for location handles.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr reader_getScreenBeginning(IntPtr handle);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr reader_getScreenEnd(IntPtr handle);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr reader_getDocEnd(IntPtr handle);

        /// <summary>
        /// Takes the same HIGHLIGHT_TYPE and index pair used to add, remove and colour highlights.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_navigateToHighlight(IntPtr handle,
            HIGHLIGHT_TYPE highlightType, int index);

        /// <summary>
        /// Bookmark text for a position comes back as bytes. reader_navigateToBookmark and
        /// reader_getLocationByBookmark take it back as an ANSI string.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_getBookmarkByPosition(IntPtr handle,
            double position, byte[] buffer, ref UInt32 size);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_navigateToBookmark(IntPtr handle,
            String bookmark);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr reader_getLocationByBookmark(IntPtr handle,
            String bookmark);

        /// <summary>
        /// Position-based counterpart of reader_getLocationByBookmark. Both return a location
        /// handle as IntPtr.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr reader_getLocationByPosition(IntPtr handle,
            double position);

        
        /// <summary>
        /// Coordinates here are doubles, while reader_paint uses int offsets. The HitTestFlags enum
        /// is passed as its underlying integer.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr reader_hitTest(IntPtr handle, 
            double x, double y, 
            HitTestFlags flags);

        /// <summary>
        /// The return value is an int, the same type that reader_removeHighlight and
        /// reader_getHighlightRange take as a highlight index.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int reader_addHighlight(IntPtr handle,
            HIGHLIGHT_TYPE highlightType,
            IntPtr start, IntPtr end);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_removeHighlight(IntPtr handle,
            HIGHLIGHT_TYPE highlightType,
            int index);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_removeAllHighlights(IntPtr handle,
            HIGHLIGHT_TYPE highlightType);

        // start and end will either hold a pointer or null value.
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_getHighlightRange(IntPtr handle,
            HIGHLIGHT_TYPE highlightType, int highlightIndex,
            ref IntPtr start, ref IntPtr end);

        /// <summary>
        /// The highlight count is a signed int, unlike the UInt32 counts of the library and record
        /// imports.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int reader_getHighlightCount(IntPtr handle,
            HIGHLIGHT_TYPE highlightType);
        
        /// <summary>
        /// BoxRect is passed by reference, so its managed field layout must match the native
        /// structure exactly for the values written back to land in the right fields.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE reader_getRangeBox(IntPtr handle,
            IntPtr startLoc, IntPtr endLoc,
            ref BoxRect rect);

        /// <summary>
        /// The bool argument is marshalled as a 4-byte BOOL by default.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_allowExternalLinks(IntPtr handle,
            bool enableIteration);

        /// <summary>
        /// Both link-range imports write start and end through ref, so the same two variables can
        /// be reused across calls. The bool result uses the 4-byte BOOL marshalling.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool reader_getFirstLinkRange(IntPtr handle,
            ref IntPtr start, ref IntPtr end);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool reader_getNextLinkRange(IntPtr handle,
            ref IntPtr start, ref IntPtr end);

        /// <summary>
        /// Link indices are signed ints, as in reader_activateLinkByIndex.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr reader_getLinkTargetByIndex(IntPtr handle,
            int index);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool reader_activateLinkByIndex(IntPtr handle,
            int index);

        /// <summary>
        /// Takes a location handle rather than an index, as an alternative to
        /// reader_activateLinkByIndex.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool reader_activateLinkByLocation(IntPtr handle,
            IntPtr linkLoc);

        /// <summary>
        /// The iterator handle returned here is the one taken by reader_iterateSpeakUnit and the
        /// ci_ imports, and ci_release is its declared release import.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr reader_getContentIterator(IntPtr handle,
            IntPtr start);

        /// <summary>
        /// The iterator is passed by ref, so native code can replace the caller's handle. The value
        /// held after the call is the one to use next. CI_STATUS comes back as the enum's
        /// underlying integer.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern CI_STATUS reader_iterateSpeakUnit(IntPtr handle,
            ref IntPtr it, byte[] buffer, ref UInt32 bufferSize,
            IntPtr start, IntPtr end);
        
        /// <summary>
        /// Void page-text getter. The text is available only through the filled buffer and the size
        /// written back.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_getPageText(IntPtr handle,
            byte[] buffer, ref UInt32 bufferSize);

        /// <summary>
        /// Range text with a RET_CODE. Check the code before reading the buffer, because on failure
        /// the array may keep its previous contents.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE reader_getRangeText(IntPtr handle,
            IntPtr beginLoc, IntPtr endLoc,
            byte[] buffer, ref UInt32 bufferSize);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern PAGE_DIRECTION reader_getPageProgressionDirection(
            IntPtr handle);

        // start and end will either hold a pointer or null value.
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int reader_findText(IntPtr handle,
            IntPtr start, IntPtr end,
            SEARCH_FLAGS flags,
            byte[] stringToFind,
            ref IntPtr resultStart, ref IntPtr resultEnd);
        

#region UNUSED_FOR_THIS_RELEASE

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_setFontSize(IntPtr handle,
             UInt32 fontSize);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_showPageNumbers(IntPtr handle, 
            bool enableDisplay);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_setUnitsPerInch(IntPtr handle,
            double unitsPerInch);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_setPagingMode(IntPtr handle,
            PAGING_MODE pagingMode);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern int reader_getPagingMode(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_getNaturalSize(IntPtr handle,
            ref double width, ref double height);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_setEnvironmentMatrix(IntPtr handle,
            ref DE.Model.Utils.Matrix matrix);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_setNavigationMatrix(IntPtr handle,
            ref DE.Model.Utils.Matrix matrix);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool reader_getNavigationMatrix(IntPtr handle,
            ref DE.Model.Utils.Matrix matrix);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_setViewport(IntPtr handle,
            double width, double height,
            bool clip);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_setPageDecoration(IntPtr handle,
            ref PageDecoration pageDecoration);

#endregion




        #endregion


        #region content_iterator_global

        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr ci_getCurrentPosition(IntPtr it);

        /// <summary>
        /// Advances the iterator passed in. It returns nothing, so the new position is read with
        /// ci_getCurrentPosition.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void ci_moveNext(IntPtr iterator);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void ci_release(IntPtr iterator);

        #endregion content_iterator_global


        #region location_global

        /// <summary>
        /// Nothing in this class balances these two calls. How many of each is made on a handle is
        /// left entirely to the caller.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void location_addRef(IntPtr handle);
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void location_release(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern double location_getPagePosition(IntPtr handle);
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void location_getBookmark(IntPtr handle, 
            byte[] buffer, ref UInt32 bufferSize);

        /// <summary>
        /// The comparison result is written to the ref int and success is reported by the RET_CODE.
        /// On failure the int keeps the caller's initial value.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE location_compare(IntPtr handle,
            IntPtr other, ref int result);

        #endregion 


        #region events_global
        /// <summary>
        /// The enum arguments are marshalled as their underlying integers. The returned event
        /// handle is what reader_handleEvent takes as evtHandle.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr events_createMouseEvent(
            MouseEventType type,
            MouseButtonType button,
            ModifierFlags modifiers,
            int x, int y);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void reader_handleEvent(IntPtr handle,
            IntPtr evtHandle);
        #endregion 

        #region mli_global
        [DllImport("rmsdk_wrapper.dll")]
        public static extern CursorType mli_getPointerType(IntPtr handle);

        /// <summary>
        /// Link URL text for the handle comes out through the buffer pair, like mli_getTooltip.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void mli_getLinkURL(IntPtr handle,
            byte[] buffer, ref UInt32 bufferSize);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void mli_getTooltip(IntPtr handle,
            byte[] buffer, ref UInt32 bufferSize);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern HIGHLIGHT_TYPE mli_getHighlightType(IntPtr handle);

        /// <summary>
        /// Together with mli_getHighlightType, this yields the type and index pair the reader_
        /// highlight imports take.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int mli_getHighlightIndex(IntPtr handle);
#endregion

        #region toc_global


        /// <summary>
        /// The root returned here starts the tree walk. Each item's children are reached through
        /// tocItem_getSubItemCount and tocItem_getSubItem, recursing on each child.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr reader_getRootTOCItem(IntPtr handle);

        /// <summary>
        /// The count is a signed int, and tocItem_getSubItem's index is an int too. A loop from 0
        /// while index &lt; count never runs on a zero or negative count.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int tocItem_getSubItemCount(IntPtr handle);
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr tocItem_getSubItem(IntPtr handle, int index);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void tocItem_getTitle(IntPtr handle,
            byte[] buffer, ref UInt32 size);

        /// <summary>
        /// Returns a location handle that can be passed to the reader navigation imports taking an
        /// IntPtr location.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr tocItem_getLocation(IntPtr handle);

        /// <summary>
        /// The release import for TOC item handles. The class leaves calling it to the user of each
        /// handle.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void tocItem_release(IntPtr handle);

#endregion
        #region activation_global
        #region process
        /// <summary>
        /// Activation record bytes come out through the buffer pair, with a RET_CODE to check
        /// before reading them.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE activations_getComputerActivationRecord(
            byte[] buffer, ref UInt32 size);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE activations_eraseComputerActivations();
        


        // Workflow related functions
        [DllImport("rmsdk_wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr activations_createWorkflow(MulticastDelegate callback);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void activations_releaseWorkflow(IntPtr handle);
        
        /// <summary>
        /// The workflow value is the enum's underlying integer. The handle comes from
        /// activations_createWorkflow.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void activations_startWorkflow(IntPtr handle,
            ACTIVATION_WORKFLOWS workflow);

        /// <summary>
        /// param1 and param2 cross as raw pointers with no conversion. Strings or structures must
        /// be prepared with Marshal methods before the call.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void activations_updateState(IntPtr handle,
            ACTIVATION_USER_ACTION action, IntPtr param1, IntPtr param2);


        // new workflow related functions
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE activations_getDeviceActivationRecord(IntPtr handle,
            byte[] buffer, ref UInt32 size);

        /// <summary>
        /// Device variant of activations_eraseComputerActivations. It takes a handle where the
        /// computer variant takes none.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE activations_eraseDeviceActivations(IntPtr handle);

        /// <summary>
        /// Same delegate rules as rmsdk_setCallBack: Cdecl applies to this import only, and the
        /// delegate must stay referenced while callbacks can arrive.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr activations_createDeviceWorkflow(IntPtr handle,
            MulticastDelegate callback);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void activations_startWorkflowForDevice(IntPtr handle,
            DEVICE_ACTIVATION_WORKFLOWS workflow);

        /// <summary>
        /// Device counterpart of activations_updateState, with the same raw pointer parameters.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void activations_updateStateForDevice(IntPtr handle,
            DEVICE_ACTIVATION_USER_ACTION action, IntPtr param1, IntPtr param2);

        /// <summary>
        /// Release import for handles created by activations_createDeviceWorkflow.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void activations_releaseDeviceWorkflow(IntPtr handle);
    #endregion
        #endregion


        #region fulfillmentController_global
        #region process

        // Workflow related functions
        [DllImport("rmsdk_wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fulfillment_createWorkflow(MulticastDelegate callback);

        /// <summary>
        /// Release import for handles from fulfillment_createWorkflow.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void fulfillment_releaseWorkflow(IntPtr handle);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void fulfillment_startWorkflow(IntPtr handle,
            FULFILLMENT_WORKFLOWS workflow);

        /// <summary>
        /// Same raw param1 and param2 contract as activations_updateState.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void fulfillment_updateState(IntPtr handle,
            FULFILLMENT_USER_ACTION action, IntPtr param1, IntPtr param2);


        /// <summary>
        /// Metadata is selected by a UInt32 item index and an ANSI key, and the value comes back
        /// through the buffer pair.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void fulfillment_getFulfillmentItemMetadata(IntPtr handle,
                UInt32 index, String key,
                byte[] value, ref UInt32 valueSize);
        
#endregion process
#endregion fulfillmentController_global

        #region drm_global
        #region process

        /// <summary>
        /// Cdecl and delegate lifetime rules as for rmsdk_setCallBack. The returned handle is what
        /// drm_release and drm_addPasshash take.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr drm_createMain(MulticastDelegate callback);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void drm_release(IntPtr handle);

        

        /// <summary>
        /// The operator URL, username and password are each converted to ANSI strings. The result
        /// is a raw int rather than a RET_CODE.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int drm_addPasshash(IntPtr handle,
            String operatorURL, String username, String password);
        #endregion
        #endregion


#region return_global
        #region process

        // Workflow related functions
        [DllImport("rmsdk_wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr returnItem_createWorkflow(MulticastDelegate callback);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void returnItem_releaseWorkflow(IntPtr handle);
        
        /// <summary>
        /// Takes a record handle alongside the workflow handle, where the other start imports take
        /// an enum.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void returnItem_startWorkflow(IntPtr handle, IntPtr rec_handle);
        #endregion process
#endregion return_global


        #region getRights

        /// <summary>
        /// This api calls record_getRights and then rights_getFulfillmentID.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE record_getLoanId(IntPtr handle,
            byte[] buffer, ref UInt32 size);


        /// <summary>
        /// The rights handle is written through ref. rights_release is the declared release import
        /// for it.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE record_getRights(IntPtr handle,
            RECORD_TYPE type, ref IntPtr rIghtsHandle);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE reader_getRights(IntPtr handle,
            ref IntPtr rIghtsHandle);

        
        /// <summary>
        /// RawPermission is filled through ref and must match the native layout.
        /// rights_IsStaticConstraintsAllowed then takes that same struct type.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE rights_getPermission(IntPtr handle,
            PERMISSION_TYPE type, ref RawPermission rawPermission);

        /// <summary>
        /// Takes only the struct, with no rights handle, so its input is whatever an earlier
        /// rights_getPermission call wrote.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool rights_IsStaticConstraintsAllowed(ref RawPermission rawPermission);
        

        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE rights_getFulfillmentID(IntPtr handle,
            byte[] buffer, ref UInt32 size);
        

        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE rights_getUserID(IntPtr handle,
            byte[] buffer, ref UInt32 size);
        

        /// <summary>
        /// The count is a signed int. rights_getCurrentCount reads back the figure for the same
        /// PERMISSION_TYPE.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern RET_CODE rights_consume(IntPtr handle,
            PERMISSION_TYPE type, int count);        

        [DllImport("rmsdk_wrapper.dll")]
        public static extern int rights_getCurrentCount(IntPtr handle, 
            PERMISSION_TYPE type);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void  rights_release(IntPtr handle);
        #endregion
#region print


 
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int print_initReaderBeforePrint(
            IntPtr handle, RECORD_TYPE type, double zoom,
            int printSizePixelWidth, //Print media size in device units eg. A4 ~ 793pixels by 1122 pixels @ 96 dpi
            int printSizePixelHeight);

        
        /// <summary>
        /// The viewport size is written back through the two ref ints. Initialise them so an
        /// unwritten result is recognisable.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern int print_setupPDFReaderBeforeRender(
            IntPtr handle,
            int printSizePixelWidth, //Print media size in device units eg. A4 ~ 793pixels by 1122 pixels @ 96 dpi
            int printSizePixelHeight,
            ref int viewPortPixelWidth,
            ref int viewPortPixelHeight);


#endregion


        #region library

        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr library_getPurchasedTag(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr library_getBorrowedTag(IntPtr handle);

        
        /// <summary>
        /// The tag handles can come from library_getPurchasedTag and library_getBorrowedTag. The
        /// bool addTag is marshalled as a 4-byte BOOL.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern FULFILLMENT_TYPE record_getFulfillmentType(
            IntPtr handle,
            IntPtr purchasedTagHandle, IntPtr borrowedTagHandle,
            bool addTag);

        #endregion
        #region devices and partitions
        /// <summary>
        /// Providers are reached by UInt32 index with no parent handle, and devices and partitions
        /// are then reached by index from each provider and device.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr deviceProvider_getProvider(UInt32 index);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void deviceProvider_getIdentifier(IntPtr handle,
            byte[] value, ref UInt32 valueSize);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr deviceProvider_getDevice(IntPtr handle, UInt32 index);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern int deviceProvider_getIndex(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern int device_getIndex(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr device_getProvider(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void device_getDeviceName(IntPtr handle,
            byte[] value, ref UInt32 valueSize);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void device_getDeviceType(IntPtr handle,
            byte[] value, ref UInt32 valueSize);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void device_getVersionInfo(IntPtr handle,
            byte[] value, ref UInt32 valueSize);

        /// <summary>
        /// The bool return uses the 4-byte BOOL marshalling.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool device_isTrusted(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr device_getPartition(IntPtr handle, UInt32 index);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern int partition_getIndex(IntPtr handle);
        
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void partition_getPartitionName(IntPtr handle,
            byte[] value, ref UInt32 valueSize);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void partition_getPartitionType(IntPtr handle,
            byte[] value, ref UInt32 valueSize);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void partition_getRootURL(IntPtr handle,
            byte[] value, ref UInt32 valueSize);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void partition_getDocumentFolderURL(IntPtr handle,
            byte[] value, ref UInt32 valueSize);

        /// <summary>
        /// Returns a library handle as IntPtr, which can be used with the library_ imports.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr partition_loadLibrary(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr partition_getDevice(IntPtr handle);

        /// <summary>
        /// The root URL is ANSI-converted, and the bool result is a 4-byte BOOL.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool deviceProvider_unmountRemovablePartition(String rootURL);
        #endregion

        #region copy
        /// <summary>
        /// Delegate lifetime and Cdecl rules as for rmsdk_setCallBack.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr copy_createWorkflow(MulticastDelegate callback);
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void copy_releaseWorkflow(IntPtr handle);

        /// <summary>
        /// Source, destination and tag are raw handles passed unchanged.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void copy_start(IntPtr handle, IntPtr src, IntPtr dst, IntPtr tag);

        /// <summary>
        /// Same raw param1 and param2 contract as the other updateState imports.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void copy_updateState(IntPtr handle, COPY_USER_ACTION action,
                    IntPtr param1, IntPtr param2);
        #endregion

        #region vendor info
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr vendorID_create();

        /// <summary>
        /// Both delegates become function pointers for the duration of the call only. Each one must
        /// stay referenced while native code may still invoke it.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void vendorID_loadVendorList(IntPtr handle, 
            MulticastDelegate successCallback, MulticastDelegate errorCallback);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern bool vendorID_isLoaded(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern UInt32 vendorID_getVendorCount(IntPtr handle);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr vendorID_getVendorItem(IntPtr handle, UInt32 index);

        /// <summary>
        /// The UUID is ANSI-converted before the lookup.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern IntPtr vendorID_getVendorItemByUUID(IntPtr handle, string uuid);
        // vendorItem related APIs
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void vendorItem_getMethod(IntPtr handle, byte[] buffer, ref UInt32 size);

        /// <summary>
        /// Vendor item fields come out through the buffer pair, like vendorItem_getMethod and
        /// vendorItem_getName.
        /// </summary>
        [DllImport("rmsdk_wrapper.dll")]
        public static extern void vendorItem_getNodeId(IntPtr handle, byte[] buffer, ref UInt32 size);

        [DllImport("rmsdk_wrapper.dll")]
        public static extern void vendorItem_getName(IntPtr handle, byte[] buffer, ref UInt32 size);

        #endregion

        #endregion
         

    }
}
