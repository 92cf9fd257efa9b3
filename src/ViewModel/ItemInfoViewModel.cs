/*
 * Wraps one book record for an item-info window and exposes bindable display strings, a thumbnail,
 * a ribbon banner with its text, and permission texts. The constructor loads the book's permission
 * data first. When the permissions are invalid, it maps the error code to a status on the book and
 * a localized message; when they are valid, it keeps the user ID. The thumbnail, user ID and error
 * state are fixed at construction. Most other getters read the book again on each call, so their
 * results follow later status or clock changes. CleanUp clears the book reference, so bound
 * properties must not be read after it.
 */
using System;
using System.Windows.Media;
using DE.Model.Activation;
using DE.Model.Utils;
using DE.Model.VO;
using DE.Properties;
using DE.View.Utils;
using DE.LocalResources;

namespace DE.ViewModel
{
    /// <summary>
    /// ItemInfoWnd view model.
    /// </summary>
    internal class ItemInfoViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Set once by the constructor, which rejects null; it stays non-null until CleanUp clears
        /// it.
        /// </summary>
        private BookRecordVO _book;  // book instance 
        /// <summary>
        /// A snapshot taken at construction; later changes to the book's thumbnail are not picked
        /// up by BookThumbnail.
        /// </summary>
        private ImageSource _thumbnail;  // thumbnail of the book

        #endregion

        #region Properties

        /// <summary>
        /// Gets BookRecordVO for the item.
        /// </summary>
        public BookRecordVO Book { get { return _book; } }

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of ItemInfoViewModel.
        /// </summary>
        /// <param name="book"></param>
        public ItemInfoViewModel(BookRecordVO book)
        {
            if (book == null)
                throw new ArgumentNullException("book");
            _book = book;
            // Permission data is loaded before the first getPermissions call, so the validity
            // check and error code read below come from the loaded data.
            _book.LoadPermissionData();
            // Computed once; IsPermissionError returns this stored flag and does not re-check the
            // book's permissions.
            _isPermissionError = !book.getPermissions().IsValid;
            if (_isPermissionError)
            {
                // The recognised codes set the book's Permission status, which ThumbnailBanner and
                // ThumbnailBannerText read later. Expiry maps to EXPIRED and the other listed
                // codes map to ERROR. This writes to the shared book object itself, not to a copy
                // held here.
                switch (book.getPermissions().ErrorCode)
                {
                    case RET_CODE.RET_RECORD_CORE_WRONG_DEVICE:
                        book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                        _permissionErrorMsg = ItemInfoViewRes.STR_PERMISSION_ERROR_MSG_DEVICE;
                        break;
                    case RET_CODE.RET_RECORD_CORE_WRONG_DEVICE_TYPE:
                        book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                        _permissionErrorMsg = ItemInfoViewRes.STR_PERMISSION_ERROR_MSG_DEVICETYPE;
                        break;
                    case RET_CODE.RET_RECORD_CORE_USER_NOT_ACTIVATED:
                        book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                        _permissionErrorMsg = ItemInfoViewRes.STR_PERMISSION_ERROR_MSG_INVALIDUSER;
                        break;
                    case RET_CODE.RET_RECORD_CORE_EXPIRED:
                        book.Status.Permission = BOOK_STATUS_PERMISSION.EXPIRED;
                        _permissionErrorMsg = ItemInfoViewRes.STR_PERMISSION_ERROR_MSG_EXPIRED;
                        break;
                    case RET_CODE.RET_RECORD_CORE_NO_LOAN_TOKENS_FOUND:
                        book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                        _permissionErrorMsg = ItemInfoViewRes.STR_PERMISSION_ERROR_MSG_NO_LOAN_TOKENS_FOUND;
                        break;
                    case RET_CODE.RET_RECORD_CORE_LOAN_NOT_ON_RECORD:
                        book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                        _permissionErrorMsg = ItemInfoViewRes.STR_PERMISSION_ERROR_MSG_LOAN_NOT_ON_RECORD;
                        break;
                    case RET_CODE.RET_RECORD_CORE_BAD_PRIVATE_LICENSE_KEY:
                        book.Status.Permission = BOOK_STATUS_PERMISSION.ERROR;
                        _permissionErrorMsg = ItemInfoViewRes.STR_PERMISSION_ERROR_MSG_BAD_PRIVATE_LICENSE_KEY;
                        break;
                    // Unrecognised codes mark the book MISSING instead of changing Permission. The
                    // banner therefore becomes the missing banner, and the text becomes one space
                    // plus STR_MISSING.
                    default:
                        book.Status.Exist = BOOK_STATUS_EXIST.MISSING;
                        _permissionErrorMsg = ItemInfoViewRes.STR_PERMISSION_ERROR_MSG_UNKNOWN;
                        break;
                }
            }
            else
            {
                // The user ID is kept only when the permissions are valid. On an error it stays
                // null, so UserIDVisibility is Collapsed and UserName falls back to the unknown
                // string.
                _userID = book.UserID;
            }
            // Runs after the status changes above, although it only copies the book's thumbnail.
            CreateThumbnail();
        }

        #endregion

        #region Methods

        private void CreateThumbnail()
        {
            _thumbnail = _book.Thumbnail;
        }

        #endregion

        #region UI Data Bindings

        /// <summary>
        /// Gets book information text to display.
        /// </summary>
        public string BookInfo
        {
            get
            {
                // Builds six newline-separated lines from the other display properties, so their
                // fallbacks apply here too. An unset date leaves its label followed by a single
                // space.
                return ItemInfoViewRes.STR_ITEM_INFO + "\n"
                    + ItemInfoViewRes.STR_ITEM_TITLE + " " + BookTitle + "\n"
                    + ItemInfoViewRes.STR_AUTHOR + " " + BookAuthor + "\n"
                    + ItemInfoViewRes.STR_PUBLISHER + " " + BookPublicher + "\n"
                    + ItemInfoViewRes.STR_ADDED + " " + BookAddedTime + "\n"
                    + ItemInfoViewRes.STR_LAST_READ + " " + BookLastReadTime;
            }
        }

        /// <summary>
        /// Gets book Title for display.
        /// </summary>
        public string BookTitle
        {
            get
            {
                // A whitespace-only title counts as missing. For example, a title of "  " falls
                // back to the file name taken from ContentURL. A non-empty title is returned
                // trimmed.
                if (_book.Title != null && _book.Title.Trim() != "")
                {
                    return _book.Title.Trim();
                }
                else
                {
                    return ModelUtils.GetFileName(_book.ContentURL);
                }
            }
        }

        /// <summary>
        /// Gets book Author for display.
        /// </summary>
        public string BookAuthor
        {
            get
            {
                // Uses the same rule as the title: a null or whitespace-only author gives the
                // localized unknown-author string, and a real author is returned trimmed.
                if (_book.Author != null && !_book.Author.Trim().Equals(""))
                {
                    return _book.Author.Trim();
                }
                else
                {
                    return ItemInfoViewRes.STR_AUTHOR_UNKNOWN;
                }
            }
        }

        /// <summary>
        /// Gets book Publisher for display.
        /// </summary>
        public string BookPublicher
        {
            get
            {
                // A null or whitespace-only publisher gives the localized unknown-publisher
                // string; otherwise the trimmed value is returned.
                if (_book.Publisher != null && !_book.Publisher.Trim().Equals(""))
                {
                    return _book.Publisher.Trim();
                }
                else
                {
                    return ItemInfoViewRes.STR_PUBLISHER_UNKNOWN;
                }
            }
        }

        /// <summary>
        /// Gets date added of the book in time format.
        /// </summary>
        public string BookAddedTime
        {
            get
            {
                // Zero ticks is the default DateTime value and is treated as "never set", giving
                // an empty string instead of a formatted default date.
                if (_book.CreationTime.Ticks != 0)
                    return _book.CreationTime.ToString(ItemInfoViewRes.FORMAT_DATE_TIME_FORMAT);
                else return string.Empty;
            }
        }

        /// <summary>
        /// Gets last read date of the book in time format.
        /// </summary>
        public string BookLastReadTime
        {
            get
            {
                // Uses the same zero-ticks rule as BookAddedTime; an unset last-read time shows as
                // empty.
                if (_book.LastReadTime.Ticks != 0)
                    return _book.LastReadTime.ToString(ItemInfoViewRes.FORMAT_DATE_TIME_FORMAT);
                else return string.Empty;
            }
        }

        /// <summary>
        /// Gets book Location - ContentURL of the book for display.
        /// </summary>
        public string BookLocation
        {
            get
            {
                return ModelUtils.GetRawPath(_book.ContentURL);
            }
        }

        /// <summary>
        /// Gets thumbnail for the book.
        /// </summary>
        public ImageSource BookThumbnail
        {
            get
            {
                return _thumbnail;
            }
        }

        /// <summary>
        /// Gets ribbon banner for the thumbnail.
        /// </summary>
        public ImageSource ThumbnailBanner
        {
            get
            {
                // Checks are ordered: missing beats expired, and expired beats error. Only a book
                // with none of these statuses gets a banner based on its days to expiration.
                if (_book.Status.Exist == BOOK_STATUS_EXIST.MISSING)
                    return ModelUtils.GetMissingBanner();
                else if (_book.Status.Permission == BOOK_STATUS_PERMISSION.EXPIRED)
                    return ModelUtils.GetExpirationBanner();
                else if (_book.Status.Permission == BOOK_STATUS_PERMISSION.ERROR)
                    return ModelUtils.GetErrorBanner();
                else
                {
                    // TimeSpan.Days truncates toward zero. For example, 1 day 23 hours gives 1,
                    // and 12 hours past expiration gives 0 rather than -1.
                    TimeSpan span = _book.Expiration - DateTime.Now;
                    int days = span.Days;
                    // A day count of 0 or 1 shows the expiration banner for any permission kind.
                    if (days == 0 || days == 1)
                        return ModelUtils.GetExpirationBanner();
                    else if ((days < 0 || days > 27) && _book.Status.Permission == BOOK_STATUS_PERMISSION.PERMANENT)
                    {
                        if (_book.Status.Progress == BOOK_STATUS_PROGRESS.NEW)
                            return ModelUtils.GetNewBanner();
                        else
                            return null;
                    }
                    else
                        return ModelUtils.GetLoanBanner();
                }
            }
            // The setter ignores the assigned value and only raises change notification, so
            // assigning anything makes bindings re-read the getter.
            set { OnPropertyChanged("ThumbnailBanner"); }
        }

        /// <summary>
        /// Gets ribbon banner text for the thumbnail.
        /// </summary>
        public string ThumbnailBannerText
        {
            get
            {
                // The leading spaces pad the text so it sits on the ribbon image; keep the strings as
                // they are when tuning layout.
                string oneSpace = " ";
                string twoSpaces = "  ";
                string threeSpaces = "   ";

                // Follows the same precedence as ThumbnailBanner; an ERROR status gives no text.
                if (_book.Status.Exist == BOOK_STATUS_EXIST.MISSING)
                    return oneSpace + Resources.STR_MISSING;
                else if (_book.Status.Permission == BOOK_STATUS_PERMISSION.EXPIRED)
                    return oneSpace + Resources.STR_EXPIRED;
                else if (_book.Status.Permission == BOOK_STATUS_PERMISSION.ERROR)
                    return string.Empty;
                else
                {
                    // The day count is computed separately from ThumbnailBanner's, with the same
                    // truncation toward zero.
                    TimeSpan span = _book.Expiration - DateTime.Now;
                    int days = span.Days;

                    // Worked values: 0 gives STR_DUE_TODAY, and 1 gives three spaces, "1", a space
                    // and STR_DAY. Values 2 to 6 give two spaces, the number, a space and
                    // STR_DAYS, so 5 gives "  5 " plus STR_DAYS. Values 7 to 13 give one week, 14
                    // to 20 two weeks, and 21 to 27 three weeks. A BORROWED book outside 0 to 27
                    // days shows the loan text.
                    if (days == 0)
                        return Resources.STR_DUE_TODAY;
                    else if ((days < 0 || days > 27) && _book.Status.Permission == BOOK_STATUS_PERMISSION.BORROWED)
                        return threeSpaces + Resources.STR_LOAN;
                    else if (days == 1)
                        return threeSpaces + days + oneSpace + Resources.STR_DAY;
                    else if (days > 1 && days < 7)
                        return twoSpaces + days + oneSpace + Resources.STR_DAYS;
                    else if (days > 6 && days < 14)
                        return twoSpaces + Resources.STR_ONE_WEEK;
                    else if (days > 13 && days < 21)
                        return oneSpace + Resources.STR_TWO_WEEKS;
                    else if (days > 20 && days < 28)
                        return oneSpace + Resources.STR_THREE_WEEKS;
                    else if ((days < 0 || days > 27) && _book.Status.Permission == BOOK_STATUS_PERMISSION.PERMANENT && _book.Status.Progress == BOOK_STATUS_PROGRESS.NEW)
                        return threeSpaces + Resources.STR_NEW;
                    else
                        return string.Empty;
                }
            }
            // Like ThumbnailBanner's setter, this ignores the value and only raises change
            // notification so bindings refresh.
            set { OnPropertyChanged("ThumbnailBannerText"); }
        }

        /// <summary>
        /// Gets display text.
        /// </summary>
        public string DisplayText
        {
            get
            {
                // Null or invalid permissions both give empty text. Otherwise the text comes from
                // the DisplayPermission part of the same permissions object.
                if (_book.getPermissions() == null)
                {
                    return string.Empty;
                }
                else if (!_book.getPermissions().IsValid)
                {
                    return string.Empty;
                }
                else
                    return PermissionStringHelper.getDisplayText(_book.getPermissions().DisplayPermission);
            }
        }

        /// <summary>
        /// Gets copy text.
        /// </summary>
        public string CopyText
        {
            get
            {
                // Null permissions give empty text, while invalid permissions give the localized
                // "not allowed" excerpt message.
                if (_book.getPermissions() == null)
                {
                    return string.Empty;
                }
                else if (!_book.getPermissions().IsValid)
                {
                    return ItemInfoViewRes.STR_EXCERPT_PERMISSIONS_NOT_ALLOWED;
                }
                else
                {
                    ExcerptPermissionVO excerptPermissionVO = _book.getPermissions().ExcerptPermission;
                    // The current count is looked up for this book and its excerpt permission.
                    // Both the count and the permission are passed to the string helper, which
                    // builds the excerpt text.
                    int currentCount = PermissionEnforceHelper.getCurrentCount(_book, excerptPermissionVO);
                    return PermissionStringHelper.getExcerptText(currentCount, excerptPermissionVO);
                }
            }
        }


        /// <summary>
        /// Gets print text.
        /// </summary>
        public string PrintText
        {
            get
            {
                // Mirrors CopyText: null gives empty text, invalid gives the print "not allowed"
                // message, and otherwise the text is built from the print permission's current
                // count.
                if (_book.getPermissions() == null)
                {
                    return string.Empty;
                }
                else if (!_book.getPermissions().IsValid)
                {
                    return ItemInfoViewRes.STR_PRINT_PERMISSIONS_NOT_ALLOWED;
                }
                else
                {
                    PrintPermissionVO printPermissionVO = _book.getPermissions().PrintPermission;
                    int currentCount = PermissionEnforceHelper.getCurrentCount(_book, printPermissionVO);
                    return PermissionStringHelper.getPrintText(currentCount, printPermissionVO);
                }
            }
        }


        /// <summary>
        /// Gets user name associated with the book.
        /// </summary>
        public string UserName
        {
            get
            {
                // The name lookup runs only for a non-blank user ID. A blank ID, or a null or
                // whitespace-only name from the lookup, gives the unknown-user string. A found
                // name is returned untrimmed.
                string userID = UserID;
                string userName = null;
                if (userID != null && !userID.Trim().Equals(""))
                {
                    userName = ActivationManager.Instance.findUserName(userID);
                }
                if (userName != null && !userName.Trim().Equals(""))
                {
                    return userName;
                }
                else
                {
                    return ItemInfoViewRes.STR_USERNAME_UNKNOWN;
                }
            }
        }

        /// <summary>
        /// Assigned only in the constructor and only when the permissions are valid; otherwise it
        /// stays null.
        /// </summary>
        private string _userID = null;
        /// <summary>
        /// Gets user ID associated with the book.
        /// </summary>
        public string UserID
        {
            get
            {
                return _userID;
            }
        }


        /// <summary>
        /// Gets UserID visibility.
        /// </summary>
        public System.Windows.Visibility UserIDVisibility
        {
            get
            {
                // A whitespace-only ID counts as absent, which matches the blank test UserName
                // uses before its lookup.
                if (_userID != null && !_userID.Trim().Equals(""))
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Set once in the constructor from the validity of the loaded permissions.
        /// </summary>
        private bool _isPermissionError = false;
        /// <summary>
        /// check the permission error or not.
        /// </summary>
        public bool IsPermissionError { get { return _isPermissionError; } }

        /// <summary>
        /// Stays null when there is no permission error, and is set only by the constructor's
        /// error-code switch.
        /// </summary>
        private string _permissionErrorMsg = null;
        /// <summary>
        /// Gets permission error msg.
        /// </summary>
        public string PermissionErrorMsg { get { return _permissionErrorMsg; } }

        #endregion

        #region Action Methods

        /// <summary>
        /// Open the folder containing the book.
        /// </summary>
        public void OpenContainedFolder()
        {
        }

        /// <summary>
        /// Read the book.
        /// </summary>
        public void Read()
        {
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Perform cleanup operations before terminating this view model.
        /// </summary>
        public void CleanUp()
        {
            // After this call, any getter that reads the book throws NullReferenceException. It
            // must therefore be the last call made on this view model.
            _book = null;
        }

        #endregion
    }
}
