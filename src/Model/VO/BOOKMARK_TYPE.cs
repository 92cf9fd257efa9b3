namespace DE.Model.VO
{
    /// <summary>
    /// define the kind of a bookmark entry.
    /// </summary>
    public enum BOOKMARK_TYPE
    {
        /// <summary>
        /// plain bookmark.
        /// </summary>
        BOOKMARK,

        /// <summary>
        /// annotation.
        /// </summary>
        ANNOTATION
    }
}
