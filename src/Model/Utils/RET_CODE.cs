namespace DE.Model.Utils
{
	/// <summary>
	/// Results shared by library and record calls; only SUCCESS means success, and its value 0 is
	/// the default.
	/// </summary>
	public enum RET_CODE
	{
		/**
        * This is the successful return value for all calls.
        */
		SUCCESS,

		/**
        * This is the failed return value for all calls.
        */
		FAILED,

		/**
        * The record is already in the library.
        */
		RECORD_EXISTS,

		/** 
        * The record is password protected.  To fetch metadata for a password
        * protected record the user should call the AddRecord_Begin and
        * AddRecord_RequestUserPassword.
        */
		RET_RECORD_PASSWORD_PROTECTED,

		/** 
        * This record was opened but is not suitiable for processing.
        * Calls making into the RecordInfo (i.e. metadata) may fail.
        */
		RET_RECORD_HAS_FATAL_ERROR,

		/**
        * The document opened but there are issue with it.  Content within this
        * document may have issue.  If the document is safe and should be displayed
        * should be left to the client app as these error may not affect the content to be
        * display.
        */
		RET_RECORD_HAS_ERROR,

		/**
        * The document is acceptable but there are minor issue.
        */
		RET_RECORD_HAS_WARNING,

		/// <summary>
		/// Licence failures: the user is not activated, or no password hash was found to unlock the
		/// book.
		/// </summary>
		RET_RECORD_CORE_USER_NOT_ACTIVATED,
		RET_RECORD_CORE_PASSHASH_NOT_FOUND,

		/// <summary>
		/// Licence checks failed: missing or invalid licence, expired, wrong device or device type,
		/// bad key, or loan tokens absent.
		/// </summary>
		RET_RECORD_NO_INVALID_LICENSE,
		RET_RECORD_CORE_EXPIRED,
		RET_RECORD_CORE_WRONG_DEVICE,
		RET_RECORD_CORE_WRONG_DEVICE_TYPE,
		RET_RECORD_CORE_BAD_PRIVATE_LICENSE_KEY,
		RET_RECORD_CORE_NO_LOAN_TOKENS_FOUND,
		RET_RECORD_CORE_LOAN_NOT_ON_RECORD,
	}
}
