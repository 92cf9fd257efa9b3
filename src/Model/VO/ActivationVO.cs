/*
 * Holds a user ID, user name and method as properties that raise change notification, and reports
 * whether the name and method are filled in enough to count as a named activation.
 */
using System;

namespace DE.Model.VO
{
    public class ActivationVO : ValueObjectBase
    {
        #region Variable
        private string _userID = null;
        private string _userName = null;
        private string _method = null;
        #endregion

        public ActivationVO(string id, string name, string method)
        {
            this.UserID = id;
            this.UserName = name;
            this.Method = method;
        }

        #region Methods

        /// <summary>
        /// True when the name or the method is null, empty or only whitespace; the user ID is never
        /// checked. For example, name "x" with method " " gives true, while name "x" with method
        /// "y" gives false.
        /// </summary>
        public bool IsAnonymous {
            get {
                if (UserName == null || Method == null ||
                    UserName.Trim() == "" || Method.Trim() == "")
                    return true;
                else
                    return false;
            }
        }
        #endregion

        #region Properties
        public string UserID
        {
            get
            {
                return _userID;
            }
            set
            {
                _userID = value;
                // Raised on every assignment, including the three in the constructor, with no
                // check that the value actually changed.
                OnPropertyChanged("UserID");
            }
        }
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }
        public string Method
        {
            get
            {
                return _method;
            }
            set
            {
                _method = value;
                OnPropertyChanged("Method");
            }
        }
        #endregion
    }
}
