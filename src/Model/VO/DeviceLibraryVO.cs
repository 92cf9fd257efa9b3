/*
 * Wraps one native reading-library handle and keeps three cached lists over it: book records, user
 * tags and a short most-recent-first list of read books. UpdateBookList and UpdateTagList rebuild
 * the caches from the native library. UpdateBookTagList then links records to tags by looking both
 * up in those caches, so it needs both rebuilds to have run first. Several members act on the
 * primary library returned by MainDataProxy rather than on this instance, chiefly for the
 * recent-read list. Tag creation and renaming generate numbered names and IDs from what the tag
 * cache already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using System.Text;

using DE.Model.Utils;
using DE.Properties;

namespace DE.Model.VO
{
    // Resources here means the project's string resources, not the namespace DE.Model.Resources.
    using Resources = DE.Properties.Resources;

    public class DeviceLibraryVO:ValueObjectBase
    {
        //list of books in device library
        private List<BookRecordVO> _bookList = new List<BookRecordVO>();

        //list of recently read books
        private List<BookRecordVO> _recentReadBookList = new List<BookRecordVO>();

        //list of tags in device library
        private List<TagVO> _tagList = new List<TagVO>();
        /// <summary>
        /// Upper bound used both by AddBookToRecentReadBookList and by GenerateRecentReadBook.
        /// </summary>
        private static readonly int RECENT_READ_BOOK_COUNT = 4;
        /// <summary>
        /// Prefix for generated display names, checked against TagVO.Name in CreateTagHelper.
        /// </summary>
        private static readonly string TAG_NAME_PRIFEIX = Resources.STR_UNTITLEDBOOKSHELF;
        /// <summary>
        /// Prefix for generated tag IDs, checked against TagVO.ID instead of Name in
        /// CreateTagHelper.
        /// </summary>
        private const string TAG_PREFIX = "private:ub";

        //constructor
        public DeviceLibraryVO(IntPtr handle)
        {
            this.Handle = handle;
        }

        //update book list
        public void UpdateBookList()
        {
            // Every record is wrapped in a new BookRecordVO, so any BookRecordVO obtained before
            // this call is no longer in _bookList afterwards.
            uint num_records = RMSDK_API.library_getRecordsLength(this.Handle);
            Console.WriteLine("has " + num_records + " records");

            _bookList.Clear();
            for (uint record_idx = 0; record_idx < num_records; ++record_idx)
            {
                BookRecordVO book = new BookRecordVO(RMSDK_API.library_getRecord(this.Handle, record_idx));
                // Kept on the record so RemoveBookToRecentReadBookList() can later tell which
                // library a recent book came from.
                book.LibHandle = this.Handle;
                book.UpdateData();

                //assign fulfillment type
                this.AssignBookPermissionState(book);

                _bookList.Add(book);
            }

            // Tethered libraries leave the recent-read list as it was; other types rebuild it from
            // the primary library's books.
            if(this.Type!="tethered")
                this.GenerateRecentReadBook();
        }

        //update tag list
        public void UpdateBookTagList()
        {
            uint num_records = RMSDK_API.library_getRecordsLength(this.Handle);

            for (uint record_idx = 0; record_idx < num_records; ++record_idx)
            {
                // Finds the cached BookRecordVO for this native record, so UpdateBookList must
                // have run since the library last changed.
                BookRecordVO record = FindBookRecord(RMSDK_API.library_getRecord(this.Handle, record_idx));
                uint num_tags = RMSDK_API.record_getTagsLength(record.Handle);
                for (uint tag_idx = 0; tag_idx < num_tags; ++tag_idx)
                {
                    
                    // Tag lookup is against _tagList, so UpdateTagList must have run first;
                    // purchased and borrowed tags are not in that cache.
                    TagVO tag = FindTag(RMSDK_API.record_getTag(record.Handle, tag_idx));
                    record.AddTag(tag);                    
                }
            }
        }
        //update tag list for record
        public void UpdateBookTagList(BookRecordVO record)
        {
            // Same tag linking as the loop above, but only for a single record that the caller
            // already holds.
            uint num_tags = RMSDK_API.record_getTagsLength(record.Handle);
            for (uint tag_idx = 0; tag_idx < num_tags; ++tag_idx)
            {

                TagVO tag = FindTag(RMSDK_API.record_getTag(record.Handle, tag_idx));
                record.AddTag(tag);
            }
        }

        public void UpdateTagList()
        {      
            // Fetched before the loop so that each library tag can be compared against them by
            // handle.
            IntPtr purchaseTag = RMSDK_API.library_getPurchasedTag(this.Handle);
            IntPtr borrowedTag = RMSDK_API.library_getBorrowedTag(this.Handle);
            _tagList.Clear();

            //add tags from library
            uint num_tags = RMSDK_API.library_getTagsLength(this.Handle);
            for (uint tag_idx = 0; tag_idx < num_tags; ++tag_idx)
            {
                IntPtr tag_handle = RMSDK_API.library_getTag(this.Handle, tag_idx);
                
                //skip purchased and borrowed tag
                if (tag_handle == purchaseTag || tag_handle == borrowedTag)
                    continue;

                TagVO tag = new TagVO(tag_handle);
                _tagList.Add(tag);
            }
        }

        public void AssignBookPermissionState(BookRecordVO record)
        {
            // An expired permission is final and is never overwritten by the fulfillment type.
            if (record.Status.Permission == BOOK_STATUS_PERMISSION.EXPIRED)
                return;

            IntPtr purchased_tag = RMSDK_API.library_getPurchasedTag(this.Handle);
            IntPtr borrowed_tag = RMSDK_API.library_getBorrowedTag(this.Handle);
            // Borrowed maps to BORROWED; purchased and every other fulfillment type map to
            // PERMANENT.
            FULFILLMENT_TYPE type = RMSDK_API.record_getFulfillmentType(record.Handle, purchased_tag, borrowed_tag, false);

            if (type == FULFILLMENT_TYPE.FT_BORROWED)
            {
                record.Status.Permission = BOOK_STATUS_PERMISSION.BORROWED;
            }
            else if (type == FULFILLMENT_TYPE.FT_PURCHASED)
            {
                record.Status.Permission = BOOK_STATUS_PERMISSION.PERMANENT;
            }
            else
            {
                record.Status.Permission = BOOK_STATUS_PERMISSION.PERMANENT;
            }

        }

        public List<BookRecordVO> getRecordsByTag(TagVO tag)
        {
            uint numRecords = RMSDK_API.library_getRecordsLengthByTag(this.Handle, tag.Handle);

            List<BookRecordVO> bvoList = new List<BookRecordVO>();
            for (uint record_idx = 0; record_idx < numRecords; ++record_idx)
            {
                // Maps each native handle back to the cached record, so the list holds the same
                // objects as BookList.
                BookRecordVO bvo = FindBookRecord(RMSDK_API.library_getRecordByTag(this.Handle, record_idx, tag.Handle));
                bvoList.Add(bvo);
            }
            return bvoList;
        }

        /// <summary>
        /// Linear search by native handle; returns null when the handle is not cached.
        /// </summary>
        public BookRecordVO FindBookRecord(IntPtr record_handle)
        {
            foreach (BookRecordVO book in _bookList)
            {
                if (book.Handle == record_handle)
                {
                    return book;
                }
            }
            return null;
        }

        public TagVO FindTag(IntPtr tag_handle)
        {
            foreach (TagVO tag in _tagList)
            {
                if (tag.Handle == tag_handle)
                {
                    return tag;
                }
            }
            return null;
        }

        /// <summary>
        /// Case-sensitive exact match on the display name; returns the first match or null.
        /// </summary>
        public TagVO FindTag(string tag_name)
        {
            foreach (TagVO tag in _tagList)
            {
                if (tag.Name.Equals(tag_name))
                {
                    return tag;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a tag by name in the primary library
        /// </summary>
        /// <param name="tag_name">name of the tag</param>
        /// <returns>the tag, or null if none matches</returns>
        public TagVO FindPrimaryLibTag(string tag_name)
        {
            // Searches the primary library's tag cache, not this instance's, whichever library
            // this call is made on.
            foreach (TagVO tag in MainDataProxy.Instance.GetPrimaryLibrary()._tagList)
            {
                if (tag.Name.Equals(tag_name))
                {
                    return tag;
                }
            }
            return null;
        }

        public void RemoveBook(BookRecordVO bookrecord)
        {
            // Disposed before removal; the recent-list check below is by reference against the
            // primary library's list.
            bookrecord.Dispose();
            _bookList.Remove(bookrecord);

            if (MainDataProxy.Instance.GetPrimaryLibrary()._recentReadBookList.Contains(bookrecord))
            {
                this.RemoveBookToRecentReadBookList(bookrecord);
            }
        }

        public void AddBookToRecentReadBookList(BookRecordVO bookrecord)
        {
            // A new book goes to the front and pushes the oldest out: with 4 entries, inserting
            // makes 5 and index 4 is removed. A book already in the list just moves to the front.
            if (!this._recentReadBookList.Contains(bookrecord))
            {
                this._recentReadBookList.Insert(0, bookrecord);
                if (this._recentReadBookList.Count > RECENT_READ_BOOK_COUNT)
                {
                    this._recentReadBookList.RemoveAt(RECENT_READ_BOOK_COUNT);
                }
            }
            else
            {
                this._recentReadBookList.Remove(bookrecord);
                this._recentReadBookList.Insert(0, bookrecord);
            }
            this.OnPropertyChanged("RecentReadBookList");

        }

        public void RemoveBookToRecentReadBookList()
        {
            // Matches are gathered first because removing from a List while a foreach walks it
            // throws.
            List<BookRecordVO> booksToRemove = new List<BookRecordVO>();
            foreach (BookRecordVO book in MainDataProxy.Instance.GetPrimaryLibrary()._recentReadBookList)
            {
                // Selects the recent books that belong to this library, using the LibHandle set in
                // UpdateBookList.
                if (book.LibHandle == this.Handle) booksToRemove.Add(book);
            }
            foreach (BookRecordVO book in booksToRemove)
            {
                MainDataProxy.Instance.GetPrimaryLibrary()._recentReadBookList.Remove(book);
            }
            this.OnPropertyChanged("RecentReadBookList");
        }

        private void RemoveBookToRecentReadBookList(BookRecordVO bvo)
        {
            List<BookRecordVO> bookss = new List<BookRecordVO>();
            foreach (BookRecordVO book in MainDataProxy.Instance.GetPrimaryLibrary()._recentReadBookList)
            {
                if (book.Handle == bvo.Handle)
                {
                    MainDataProxy.Instance.GetPrimaryLibrary()._recentReadBookList.Remove(book);
                    // The break leaves the foreach right after the list is changed, so enumeration
                    // never continues on a changed list.
                    break;
                }
            }
            this.OnPropertyChanged("RecentReadBookList");
        }

        public void CreateTag()
        {
            // Adds a native tag whose ID is the lowest free TAG_PREFIX number; _tagList is not
            // updated here.
            RMSDK_API.library_addTag(this.Handle,CreateTagHelper(TAG_PREFIX));
        }

        public void RemoveTag(TagVO tag)
        {
            // Removes the tag natively and from every cached book; the TagVO stays in _tagList
            // until DeleteTag is called.
            RMSDK_API.library_removeTag(this.Handle, tag.Handle);
            foreach (BookRecordVO book in this.BookList)
            {
                book.RemoveTag(tag);
            }
        }


        public void DeleteTag(IntPtr handle)
        {
            _tagList.Remove(this.FindTag(handle));
        }

        public void AddTag(IntPtr handle)
        {
            _tagList.Add(new TagVO(handle));
        }

        public void AddTagName(IntPtr handle)
        {
            // Stores the next free numbered display name as DC.title, UTF-8 encoded with a
            // trailing NUL byte.
            RMSDK_API.tag_setMetaData(handle, "DC.title", Encoding.UTF8.GetBytes(CreateTagHelper(TAG_NAME_PRIFEIX) + "\0"));
        }

        public string GetNextTagName()
        {
            return CreateTagHelper(TAG_NAME_PRIFEIX);
        }

        public string GetTagName(IntPtr handle)
        {
            // ModelUtils.GetMutableString supplies the buffer and size; this callback only fills
            // them from the native DC.title metadata.
            return ModelUtils.GetMutableString(delegate(byte[] buffer, ref uint size) {
                RMSDK_API.tag_getMetadata(handle, "DC.title", buffer, ref size);
            });
        }

        public bool SetTagName(IntPtr handle,string name)
        {
            // Invalid names leave the metadata untouched and are reported by returning false.
            if (this.isValidTagName(name))
            {
                RMSDK_API.tag_setMetaData(handle, "DC.title", Encoding.UTF8.GetBytes(name + "\0"));
                return true;
            }
            return false;
        }

        public bool isValidTagName(string name)
        {
            // Rejects a name already used by a cached tag or equal to a reserved shelf label; all
            // comparisons are case-sensitive.
            foreach (var tag in this._tagList)
            {
                if (tag.Name.Equals(name))
                    return false;
            }

            if(name.Equals(Resources.STR_ALLITEMS)||
                name.Equals(Resources.STR_NOTREAD)||
                name.Equals(Resources.STR_RECENTLYREAD)||
                name.Equals(Resources.STR_RECENTLYADDED)||
                name.Equals(Resources.STR_BORROWED)||
                name.Equals(Resources.STR_PURCHASED))
                return false;
            return true;
        }

        /// <summary>
        /// Returns the prefix plus the smallest positive number not yet used after that prefix.
        /// Example: suffixes 1, 2 and 4 sort to [1,2,4]; at i=2 the value 4 is not 3, so the result
        /// is prefix+"3". With [1,2,3] the result is prefix+"4", and with no matches it is
        /// prefix+"1".
        /// </summary>
        private string CreateTagHelper(string prefix)
        {
            List<int> usedNumbers = new List<int>();
            foreach (TagVO tag in _tagList)
            {
                string name;
                // Generated IDs are compared by tag ID and generated display names by tag name.
                if(prefix.Equals(TAG_PREFIX))
                    name = tag.ID;
                else
                    name=tag.Name;
                if (name.StartsWith(prefix))
                {
                    string number = name.Substring(prefix.Length);
                    try
                    {
                        // A suffix that is not an integer is ignored through the catch.
                        usedNumbers.Add(int.Parse(number));
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
            if (usedNumbers.Count > 0)
            {
                usedNumbers.Sort();
                for (int i = 0; i < usedNumbers.Count; i++)
                {
                    if (usedNumbers[i] != i + 1)
                        return prefix + System.Convert.ToString(i + 1);

                }
                return prefix + System.Convert.ToString(usedNumbers.Count + 1);

            }
            else
            {
                return prefix + "1";
            }
        }

        private void GenerateRecentReadBook()
        {
            // Sorts a copy so the primary library's _bookList keeps its order.
            List<BookRecordVO> newBookList = new List<BookRecordVO>(MainDataProxy.Instance.GetPrimaryLibrary()._bookList);

            newBookList.Sort(BookRecordVO.CompareBookVOByDateTime);
            int bookListSize = newBookList.Count;
            int recentReadCount = Math.Min(bookListSize, RECENT_READ_BOOK_COUNT);
            MainDataProxy.Instance.GetPrimaryLibrary()._recentReadBookList.Clear();

            // Walks backward from the end of the sorted copy: with 10 books it takes indices 9, 8,
            // 7 and 6. The list stops at the first book whose LastReadTime has zero ticks.
            for (int count = 1; count <= recentReadCount; count ++)
            {
                BookRecordVO record = newBookList[bookListSize - count];
                if (record.LastReadTime.Ticks == 0)
                {
                    break;
                }
                MainDataProxy.Instance.GetPrimaryLibrary()._recentReadBookList.Add(record);
            }
            this.OnPropertyChanged("RecentReadBookList");
        }

        public List<BookRecordVO> BookList
        {
            get{
                // Returns the live list, not a copy.
                return _bookList;
            }
        }

        public List<TagVO> TagList
        {
            get{
                return _tagList;
            }
        }

        public List<BookRecordVO> RecentReadBookList
        {
            get
            {
                return _recentReadBookList;
            }
        }

        public BookRecordVO LastReadBook
        {
            get
            {
                if (this._recentReadBookList.Count == 0)
                {
                    return null;
                }
                else
                    return this._recentReadBookList[0];
            }
        }

        /// <summary>
        /// Native library handle set once in the constructor and passed to every RMSDK_API call
        /// here.
        /// </summary>
        public IntPtr Handle { get; private set; }
        public String Type { get; set; }
        public string Name { get; set; }
        public string RootURL { get; set; }
        public IntPtr DeviceHandle { get; set; }
    }

}
