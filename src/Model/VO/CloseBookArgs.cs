using DE.Model.Utils;
using System;

namespace DE.Model.VO
{
    /// <summary>
    /// define the details when close book.
    /// </summary>
    public struct CloseBookArgs
    {
        /// <summary>
        /// whether the last page has been displayed. this is used when sync the use state.
        /// </summary>
        public bool isAtEnd;
        /// <summary>
        /// the last read bookmark position.
        /// </summary>
        public String lastReadBookmark;
        /// <summary>
        /// the last page's name (file name).
        /// </summary>
        public String lastReadPageName;
        /// <summary>
        /// the last read page's position.
        /// </summary>
        public double lastReadPagePosition;

        /// <summary>
        /// the last read font size.
        /// </summary>
        public uint lastReadFontSize;

        /// <summary>
        /// whether to display page number at last read.
        /// </summary>
        public bool lastReadPageNumberVisible;

        /// <summary>
        /// the User-specified Zoom value at last read.
        /// </summary>
        public ZOOM_NAME lastReadZoom;
    }
}
