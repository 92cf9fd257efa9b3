namespace DE.Model.Utils
{
    /// <summary>
    /// define the duplicate option for copy book.
    /// </summary>
    public enum COPY_DUPLICATE_OPTION
    {
        /// <summary>
        /// do not copy it and leave the source book unchanged but copy others.
        /// </summary>
        CDO_SKIP,

        /// <summary>
        /// overwrite the target book.
        /// </summary>
        CDO_REPLACE,

        /// <summary>
        /// copy it again but with different file name.
        /// </summary>
        CDO_DUPLICATE,

        /// <summary>
        /// to keep compatible with the inherited class COPY_DUPLICATE_OPTION.
        /// </summary>
        CDO_NOT_DEFINED
    }
}
