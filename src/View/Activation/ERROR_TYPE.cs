namespace DE.View.Activation
{
    /// <summary>
    /// define the error type.
    /// </summary>
    enum ERROR_TYPE
    {
        /// <summary>
        /// connect error.
        /// </summary>
        CONNECT_ERROR = 0,

        /// <summary>
        /// server error, might be internal server error.
        /// </summary>
        SERVER_ERROR,

        /// <summary>
        /// number limit error.
        /// </summary>
        NUMBER_LIMIT_ERROR,

        /// <summary>
        /// cannot active device error.
        /// </summary>
        E_ACT_DEVICE_ERROR // cannot active device error
    }
}
