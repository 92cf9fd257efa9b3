namespace DE.Model.Utils
{
    /// <summary>
    /// Define how to zoom the fixed layout book.
    /// </summary>
    public enum ZOOM_MODE
    {
        /// <summary>
        /// to display the page entirely in the page.
        /// </summary>
        FIT_PAGE,

        /// <summary>
        /// the page width won't been adjusted. 
        /// </summary>
        FIT_WIDTH,

        /// <summary>
        /// the page will be displayed in the specified zoom ratio.
        /// </summary>
        FIT_ZOOM
    }
}
