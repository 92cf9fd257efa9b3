/*
 * Holds a book's existence, permission and progress states with change notification and reduces
 * them to one display string. Each setter stores the value and raises a change for its own
 * property name only when the value actually differs.
 */
using DE.Model.VO;

namespace DE.Model.Utils
{
    public class BookRecordStatus : ValueObjectBase
    {
        public BookRecordStatus()
        {
        }

        #region Properties

        /// <summary>
        /// Picks the first state that departs from normal: MISSING wins over everything, then any
        /// permission other than PERMANENT, and otherwise the progress value. With the field
        /// defaults the result is the progress name, NEW.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                if (Exist == BOOK_STATUS_EXIST.MISSING) { return Exist.ToString(); }
                if (Permission != BOOK_STATUS_PERMISSION.PERMANENT) { return Permission.ToString(); }
                return Progress.ToString();
            }
        }

        public BOOK_STATUS_EXIST Exist
        {
            get
            {
                return _exist;
            }
            set
            {
                if (_exist == value) { return; }
                _exist = value;
                OnPropertyChanged("Exist");
            }
        }

        public BOOK_STATUS_PERMISSION Permission
        {
            get
            {
                return _permission;
            }
            set
            {
                if (_permission == value) { return; }
                _permission = value;
                OnPropertyChanged("Permission");
            }
        }

        public BOOK_STATUS_PROGRESS Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                if (_progress == value) { return; }
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// These defaults make a fresh record count as found and permanently permitted.
        /// </summary>
        private BOOK_STATUS_EXIST _exist = BOOK_STATUS_EXIST.FOUND;
        private BOOK_STATUS_PERMISSION _permission = BOOK_STATUS_PERMISSION.PERMANENT;
        private BOOK_STATUS_PROGRESS _progress = BOOK_STATUS_PROGRESS.NEW;

        #endregion
    }
}
