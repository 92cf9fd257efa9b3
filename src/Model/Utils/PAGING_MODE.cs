namespace DE.Model.Utils
{
    /// <summary>
    /// Layout of pages on screen; fixed-layout modes come first, then flowing and scrolling ones.
    /// </summary>
    public enum PAGING_MODE
    {
        /// <summary>
        /// single fixed page
        /// </summary>
        PM_HARD_PAGES, 
        /// <summary>
        /// side-by-side fixed pages
        /// </summary>
        PM_HARD_PAGES_2UP,
        /// <summary>
        /// fluid columns
        /// </summary>
        PM_FLOW_PAGES, 
        /// <summary>
        /// continuous vertical flow
        /// </summary>
        PM_SCROLL_PAGES,
        /// <summary>
        /// continuous vertical flow
        /// </summary>
        PM_SCROLL
    }
}
