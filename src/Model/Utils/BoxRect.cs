namespace DE.Model.Utils
{
    /// <summary>
    /// defines the lines that make up the boundary of a rectangle.
    /// </summary>
    /// <remarks>This class should be used to represent rectangle instead of <see cref="System.Windows.Rect"/> 
    /// because the shared resources require the rectangle perform in unmanaged code.</remarks>
    public struct BoxRect
    {
        /// <summary>
        /// left X.
        /// </summary>
        public double xMin;
        /// <summary>
        /// right X.
        /// </summary>
        public double xMax;
        /// <summary>
        /// top Y.
        /// </summary>
        public double yMin;
        /// <summary>
        /// bottom Y.
        /// </summary>
        public double yMax;
    }
}
