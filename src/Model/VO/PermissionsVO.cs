/*
 * Groups the play, display, excerpt and print permission objects of one book file with a validity
 * flag, an error code and two identifier strings. The properties are plain get/set with no checks
 * or change notification, so callers may find any permission slot null.
 */
namespace DE.Model.VO
{
    /// <summary>
    /// Collection object of all the rights(permissions) attached to the book file.
    /// </summary>
    public class PermissionsVO
    {
        #region Properties

        public PlayPermissionVO PlayPermission
        {
            get
            {
                return _playPermission;
            }
            set
            {
                _playPermission = value;
            }
        }

        public DisplayPermissionVO DisplayPermission
        {
            get
            {
                return _displayPermission;
            }
            set
            {
                _displayPermission = value;
            }
        }

        public ExcerptPermissionVO ExcerptPermission
        {
            get
            {
                return _excerptPermission;
            }
            set
            {
                _excerptPermission = value;
            }
        }

        public PrintPermissionVO PrintPermission
        {
            get
            {
                return _printPermission;
            }
            set
            {
                _printPermission = value;
            }
        }
        #endregion

        #region Public Members

        /// <summary>
        /// A new instance starts invalid with ErrorCode SUCCESS. The two fields are set
        /// independently, so SUCCESS alone does not imply validity.
        /// </summary>
        public bool IsValid = false;
        public Utils.RET_CODE ErrorCode = Utils.RET_CODE.SUCCESS;
        public string FulfillmentID = null;
        public string UserID = null;

        #endregion

        #region Private Members

        /// <summary>
        /// Each slot stays null until it is assigned.
        /// </summary>
        private PlayPermissionVO _playPermission = null;
        private DisplayPermissionVO _displayPermission = null;
        private ExcerptPermissionVO _excerptPermission = null;
        private PrintPermissionVO _printPermission = null;

        #endregion
    }
}
