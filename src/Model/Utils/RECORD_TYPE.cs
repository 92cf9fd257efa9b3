namespace DE.Model.Utils
{
    /// <summary>
    /// define the there different types of record.
    /// </summary>
    public enum RECORD_TYPE
    {
        /// <summary>
        /// ePub type
        /// </summary>
        EPUB,

        /// <summary>
        /// pdf type.
        /// </summary>
        PDF,

        /// <summary>
        /// it will be used to create new record in library management.
        /// </summary>
        UNKNOWN
    }
}
