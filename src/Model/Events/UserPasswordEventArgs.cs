using System;

namespace DE.Model.Events
{
    /// <summary>
    /// User name and password entered in the passhash dialog.
    /// </summary>
    public class UserPasswordEventArgs : EventArgs
    {
        public UserPasswordEventArgs(String user, String password)
        {
            this.User = user;
            this.Password = password;
        }

        #region Properties
        public String User { get; private set; }
        public String Password { get; private set; }
        #endregion
    }
}
