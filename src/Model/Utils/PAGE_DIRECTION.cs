namespace DE.Model.Utils
{
    /// <summary>
    /// Define the page direction in flow mode.
    /// </summary>
    public enum PAGE_DIRECTION
    {
        /// <summary>
        /// no page direction
        /// </summary>
        PPD_DEFAULT,
        /// <summary>
        /// left to right
        /// </summary>
        PPD_LTR,
        /// <summary>
        /// right to left
        /// </summary>
        PPD_RTL
    }
}
