/*
 * Event data carrying a device library and a book record, both set once by the constructor; the
 * private setters keep them from changing later.
 */
using System;
using DE.Model.VO;

namespace DE.Model.Events
{
    public class BookRecordEventArgs : EventArgs
    {
        private DeviceLibraryVO _deviceLibrary;
        private BookRecordVO _bookRecord;

        /// <summary>
        /// Null arguments are stored as given; nothing checks them.
        /// </summary>
        public BookRecordEventArgs( DeviceLibraryVO deviceLibrary, BookRecordVO bookRecord )
        {
            DeviceLibrary = deviceLibrary;
            BookRecord = bookRecord;
        }

        public DeviceLibraryVO DeviceLibrary
        {
            get { return _deviceLibrary; }
            private set { _deviceLibrary = value; }
        }

        public BookRecordVO BookRecord
        {
            get
            {
                return _bookRecord;
            }
            private set
            {
                _bookRecord = value;
            }
        }
    }
}
