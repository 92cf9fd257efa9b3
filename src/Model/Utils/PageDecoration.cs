namespace DE.Model.Utils
{
    /// <summary>
    /// the decorations for page, in CPU Pixels.
    /// </summary>
    public struct PageDecoration
    {
        /// <summary>
        /// gap between pages.
        /// </summary>
        public double pageGap;

        /// <summary>
        /// border width in CPU Pixels
        /// </summary>
        public double borderWidth;

        /// <summary>
        /// width of shadow.
        /// </summary>
        public double shadowWidth;

        /// <summary>
        /// shadow offset.
        /// </summary>
        public double shadowOffset;

        /// <summary>
        /// page background color in ARGB format: 0xAARRGGBB.
        /// </summary>
        public uint pageBackgroundColor;

        /// <summary>
        /// shadow color in ARGB format: 0xAARRGGBB.
        /// </summary>
        public uint shadowColor;

        /// <summary>
        /// border-color-top-left in ARGB format: 0xAARRGGBB
        /// </summary>
        public uint borderColorTL;

        /// <summary>
        /// border-color-bottom-right in ARGB format: 0xAARRGGBB
        /// </summary>
        public uint borderColorBR;
    }
}
