using System.Linq;

namespace DE.Model.Utils
{
    /// <summary>
    /// define how to query the book information.
    /// </summary>
    public enum RecordInfoQueryType
    {
        /// <summary>
        /// get all book information, but won't query the synchronized bookmarks and annotations.
        /// </summary>
        QT_BASIC_INFO,

        /// <summary>
        /// get the synchronized bookmarks from sync server and local book sidecar file.
        /// </summary>
        QT_BOOKMARKS,

        /// <summary>
        /// get the synchronized annotatons from sync server and local book sidecar file.
        /// </summary>
        QT_ANNOTATIONS,

        /// <summary>
        /// query all book information.
        /// </summary>
        QT_ALL,
    }
}
