namespace DE.Model.Utils
{
    /// <summary>
    /// Define the system preset zoom type.
    /// </summary>
    public enum ZOOM_NAME
    {
        /// <summary>
        /// 100%
        /// </summary>
        ONE,
        /// <summary>
        /// 150%
        /// </summary>
        ONE_POINT_FIVE,
        /// <summary>
        /// 200%
        /// </summary>
        TWO,
        /// <summary>
        /// 400%
        /// </summary>
        FOUR,
        /// <summary>
        /// best fit for page mode.
        /// </summary>
        FIT_PAGE,
        /// <summary>
        /// best fit for width mode.
        /// </summary>
        FIT_WIDTH,
        /// <summary>
        /// no preset zoom.
        /// </summary>
        CUSTOM
    }
}
