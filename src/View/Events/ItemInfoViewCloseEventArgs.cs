using System;
using DE.Model.VO;

namespace DE.View.Events
{
    /// <summary>
    /// Event data passed when the item info view closes to read a book.
    /// </summary>
    public class ItemInfoViewCloseEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Fixed at construction. It carries the book record that the details window showed when
        /// Read was pressed.
        /// </summary>
        public BookRecordVO BookRecord { get; private set; }
        #endregion //Properties

        #region Constructors
        public ItemInfoViewCloseEventArgs(BookRecordVO bookRecord)
        {
            BookRecord = bookRecord;
        }
        #endregion //Constructors
    }
}
