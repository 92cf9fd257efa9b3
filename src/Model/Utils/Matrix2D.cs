namespace DE.Model.Utils
{
    /// <summary>
    /// Reference wrapper around a native Matrix. Value is a field so that it can be passed by ref
    /// to the reader's matrix calls; a new Matrix2D is the identity (scale 1, no offset).
    /// </summary>
    public class Matrix2D
    {
        public Matrix Value;

        public Matrix2D()
        {
            Value.a = 1;
            Value.d = 1;
        }

        /// <summary>
        /// Horizontal offset (tx).
        /// </summary>
        public double X
        {
            get { return Value.tx; }
            set { Value.tx = value; }
        }

        /// <summary>
        /// Vertical offset (ty).
        /// </summary>
        public double Y
        {
            get { return Value.ty; }
            set { Value.ty = value; }
        }

        /// <summary>
        /// Horizontal scale (a).
        /// </summary>
        public double ScaleX
        {
            get { return Value.a; }
            set { Value.a = value; }
        }

        /// <summary>
        /// Vertical scale (d).
        /// </summary>
        public double ScaleY
        {
            get { return Value.d; }
            set { Value.d = value; }
        }
    }
}
