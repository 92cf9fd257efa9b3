namespace DE.View.Activation
{
    /// <summary>
    /// define the error type.
    /// </summary>
    public enum USER_INPUT_ERROR_TYPE
    {
        /// <summary>
        /// user password is missing.
        /// </summary>
        USER_PASSWD_MISSING,

        /// <summary>
        /// user password is not right.
        /// </summary>
        USER_PASSWD_INCORRECT,

        /// <summary>
        /// The account entered is already registered.
        /// </summary>
        USER_ALREADY_REGISTERED,

        /// <summary>
        /// the account user is not the expected user.
        /// </summary>
        UNEXPECTED_USER
    }
}
