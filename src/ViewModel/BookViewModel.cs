/*
 * Wraps a book record so the UI can bind to display-ready values: trimmed text with fallbacks, and
 * a banner image and banner text derived from the book's status and the days left until its
 * expiration. The view model subscribes to the record's PropertyChanged event and re-raises a
 * change notification for Status. Several setters (LastRead, LastPageRead, Status,
 * ThumbnailBanner, ThumbnailBannerText) ignore the assigned value and only raise change
 * notification, so assigning anything makes bindings re-read the getter. PageRead wraps the same
 * record to expose its page fields and orders instances by page count.
 */
using System;
using System.Windows.Media;
using DE.Model.Utils;
using DE.Model.VO;
using DE.Properties;
using System.ComponentModel;
using DE.Model.Utils;

namespace DE.ViewModel
{
    #region BookViewModel

    /// <summary>
    /// Book View Model class.
    /// </summary>
    public class BookViewModel : ViewModelBase
    {
        #region Attributes

        /// <summary>
        /// The book model attached to this view model.
        /// </summary>
        private readonly BookRecordVO _book;

        #endregion Attributes

        #region Properties

        /// <summary>
        /// Gets the VO model of this view model.
        /// </summary>
        public BookRecordVO Book {
            get { return _book; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Rejects a null record up front, because every getter dereferences _book without further
        /// checks.
        /// </summary>
        public BookViewModel(BookRecordVO book) {
            if (book == null)
                throw new ArgumentNullException("book");
            
            _book = book;
            // The record now holds a reference to this view model through the handler, so it lives
            // at least as long as the record keeps the subscription.
            _book.PropertyChanged += new PropertyChangedEventHandler(bookPropertyChanged);
        }

        /// <summary>
        /// Book view model state change events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bookPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only "Status" is forwarded; any other property name from the record is ignored here.
            // Assigning Status runs its setter, which discards the value and raises
            // OnPropertyChanged("Status").
            switch (e.PropertyName) {
                case "Status":
                    Status = _book.Status.DisplayValue;
                    break;
            }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="title">Book title.</param>
        /// <param name="author">Book Author.</param>
        /// <param name="publisher">Book publisher.</param>
        public BookViewModel(string title, string author, string publisher) {
            // new IntPtr() is IntPtr.Zero, so this record is built only from the three strings,
            // with no underlying handle.
            _book = new BookRecordVO(new System.IntPtr()) { Title = title, Author = author, Publisher = publisher };
            _book.PropertyChanged += new PropertyChangedEventHandler(bookPropertyChanged);
        }

        #endregion Constructors

        #region BookViewModel Properties

        /// <summary>
        /// Book Title.
        /// </summary>
        /// <returns>Title.</returns>
        public string Title {
            get {
                // A null or whitespace-only title counts as missing, and the getter falls back to
                // the file name taken from ContentURL.
                if (_book.Title != null && _book.Title.Trim() != "")
                {
                    return _book.Title.Trim();
                }
                else return ModelUtils.GetFileName(_book.ContentURL);
            }
        }

        /// <summary>
        /// Book author.
        /// </summary>
        /// <returns>Author.</returns>
        public string Author {
            get {
                // A whitespace-only author is treated like a null one. The fallback is a fixed
                // English literal, not a localized resource.
                if (_book.Author != null && _book.Author.Trim() != "")
                {
                    return _book.Author.Trim();
                }
                else return "Author Unknown";
            }
        }

        /// <summary>
        /// Book publisher.
        /// </summary>
        /// <returns>Publisher.</returns>
        public string Publisher {
            get {
                if (_book.Publisher != null && _book.Publisher.Trim() != "")
                {
                    return _book.Publisher.Trim();
                }
                else return "Publisher Unknown";
            }
        }

        /// <summary>
        /// Date de l'ajout el bibliotheque.
        /// </summary>
        /// <return></return>
        public DateTime DateAdded
        {
            get { return _book.CreationTime; }
        }

        /// <summary>
        /// Date of Book last read.
        /// </summary>
        /// <returns></returns>
        public DateTime LastRead
        {
            get { return _book.LastReadTime; }
            // The value is discarded; the getter always reads LastReadTime from the record.
            set { OnPropertyChanged("LastRead"); }
        }

        /// <summary>
        /// Last page read.
        /// </summary>
        /// <returns>Last Page</returns>
        public PageRead LastPageRead
        {
            // A new wrapper is built on every read, so it reflects the record's current page
            // values.
            get { return new PageRead(_book); }
            set { OnPropertyChanged("LastPageRead"); }
        }

        /// <summary>
        /// Book status.
        /// </summary>
        public string Status
        {
            get { return _book.Status.DisplayValue; }
            set { OnPropertyChanged("Status"); }
        }

        /// <summary>
        /// Book thumbnail.
        /// </summary>
        /// <returns>Thumbnail image.</returns>
        public ImageSource Thumbnail
        {
            get
            {
                return _book.Thumbnail;
            }
        }

        /// <summary>
        /// Book thumbnail banner.
        /// </summary>
        /// <returns>Thumbnail banner image.</returns>
        public ImageSource ThumbnailBanner
        {
            get
            {
                #region 3 STATE BANNERS

                // The checks run in a fixed order. Missing outranks Expired, which outranks Error,
                // and all three win over any date-based banner.
                if (_book.Status.Exist == BOOK_STATUS_EXIST.MISSING)
                    return ModelUtils.GetMissingBanner();

                if (_book.Status.Permission == BOOK_STATUS_PERMISSION.EXPIRED)
                    return ModelUtils.GetExpirationBanner();

                if (_book.Status.Permission == BOOK_STATUS_PERMISSION.ERROR)
                    return ModelUtils.GetErrorBanner();

                DateTime expirationDate = _book.Expiration;
                // TimeSpan.Days truncates toward zero. For example, 1 day 20 hours left gives 1,
                // and 12 hours past expiration gives 0 rather than -1.
                TimeSpan span = _book.Expiration - DateTime.Now;
                int numberOfDays = span.Days;

                // Zero or one whole day left shows the expiration banner, whatever the permission.
                if (numberOfDays == 0 || numberOfDays == 1)
                    return ModelUtils.GetExpirationBanner();

                // A permanent book with no near expiration gets the "new" banner only while its
                // progress is NEW, and otherwise no banner. Every other case falls through to the
                // loan banner, including a permanent book with 2 to 27 days left.
                if ((numberOfDays < 0 || numberOfDays > 27) && _book.Status.Permission == BOOK_STATUS_PERMISSION.PERMANENT)
                {
                    if(_book.Status.Progress == BOOK_STATUS_PROGRESS.NEW)
                        return ModelUtils.GetNewBanner();
                    else return null;
                }

                return ModelUtils.GetLoanBanner();

                #endregion
            }
            set
            {
                OnPropertyChanged("ThumbnailBanner");
            }
        }

        /// <summary>
        /// Book banner text.
        /// </summary>
        public string ThumbnailBannerText
        {
            get
            {
                // The leading spaces are padding that the returned text carries.
                string oneSpace = " ";
                string twoSpaces = "  ";
                string threeSpaces = "   ";
                
                if (_book.Status.Exist == BOOK_STATUS_EXIST.MISSING)
                    return oneSpace + Resources.STR_MISSING;

                if (_book.Status.Permission == BOOK_STATUS_PERMISSION.EXPIRED)
                    return oneSpace + Resources.STR_EXPIRED;

                if (_book.Status.Permission == BOOK_STATUS_PERMISSION.ERROR)
                    return string.Empty;

                // Same truncated day count as the banner image. Here, 1 day shows "1 day" text,
                // while the image at 1 day is the expiration banner.
                TimeSpan span = _book.Expiration - DateTime.Now;
                int numberOfDays = span.Days;

                if (numberOfDays == 0)
                    return Resources.STR_DUE_TODAY;

                // A borrowed book whose day count is negative or above 27 gets the generic loan
                // text. For example, 30 days left on a borrowed book returns the padded loan
                // string.
                if ((numberOfDays < 0 || numberOfDays > 27) && _book.Status.Permission == BOOK_STATUS_PERMISSION.BORROWED)
                    return threeSpaces + Resources.STR_LOAN;

                if (numberOfDays == 1)
                    return threeSpaces + numberOfDays + oneSpace + Resources.STR_DAY;

                // The day buckets are 2–6 days (count shown), 7–13 (one week), 14–20 (two weeks)
                // and 21–27 (three weeks). For example, 10 days gives the one-week text.
                if (numberOfDays > 1 && numberOfDays < 7)
                    return twoSpaces + numberOfDays + oneSpace + Resources.STR_DAYS;

                if (numberOfDays > 6 && numberOfDays < 14)
                    return twoSpaces + Resources.STR_ONE_WEEK;

                if (numberOfDays > 13 && numberOfDays < 21)
                    return oneSpace + Resources.STR_TWO_WEEKS;

                if (numberOfDays > 20 && numberOfDays < 28)
                    return oneSpace + Resources.STR_THREE_WEEKS;

                // A permanent, new book outside the 0–27 range gets the "new" text. Anything left
                // unmatched returns an empty string.
                if ((numberOfDays < 0 || numberOfDays > 27) && _book.Status.Permission == BOOK_STATUS_PERMISSION.PERMANENT && _book.Status.Progress == BOOK_STATUS_PROGRESS.NEW)
                    return threeSpaces + Resources.STR_NEW;

                return string.Empty;
            }

            set { OnPropertyChanged("ThumbnailBannerText"); }
        }

        #endregion BookViewModel Properties
    }

    #endregion BookViewModel

    #region PageRead

    /// <summary>
    /// Book last page read and page count.
    /// </summary>
    public class PageRead : IComparable
    {
        #region Properties

        /// <summary>
        /// Book total number of pages.
        /// </summary>
        public string PageCount
        {
            get { return bookVO.PageCount; }
        }

        /// <summary>
        /// Book page index last read.
        /// </summary>
        public string LastReadPage
        {
            get { return bookVO.LastReadPage; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Orders by PageCount parsed as int, ignoring LastReadPage. If obj is not a PageRead, the
        /// cast throws. If a page count is not a valid integer, int.Parse throws. For example,
        /// counts "120" and "95" give 1.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            PageRead otherPageRead = (PageRead)obj;

            if (int.Parse(bookVO.PageCount) > int.Parse(otherPageRead.bookVO.PageCount))
                return 1;

            else if (int.Parse(bookVO.PageCount) < int.Parse(otherPageRead.bookVO.PageCount))
                return -1;

            else return 0;
        }

        #endregion Methods
        #region Constructors

        public PageRead(BookRecordVO bvo)
        {
            this.bookVO = bvo;
        }

        #endregion Constructors

        /// <summary>
        /// Set only by the constructor, which accepts null without a check; the getters then throw
        /// on access.
        /// </summary>
        private BookRecordVO bookVO;
    }

    #endregion PageRead
}
