namespace DE.Model.Utils
{
    /// <summary>
    /// plain struct to present matrix.
    /// </summary>
    /// <remarks>This class should be used to represent matrix instead of <see cref="System.Windows.Matrix"/> 
    /// because the shared resources require the matrix perform in unmanaged code.</remarks>
    public struct Matrix
    {
        /// <summary>
        /// m11 property in the valid range of double.
        /// </summary>
        public double a;
        /// <summary>
        /// m12 property in the valid range of double.
        /// </summary>
        public double b;
        /// <summary>
        /// m21 property in the valid range of double.
        /// </summary>
        public double c;
        /// <summary>
        /// m22 property in the valid range of double.
        /// </summary>
        public double d;
        /// <summary>
        /// The x-axial translation factor. This is the same as OffsetX.
        /// </summary>
        public double tx;
        /// <summary>
        /// The y-axial translation factor. This is the same as OffsetY.
        /// </summary>
        public double ty;
    };
}
