using System;

namespace DE.Model.Utils
{
    /// <summary>
    /// Zoom constants that are expected to be displayed in visible zoom combobox.
    /// </summary>
    public class ReaderZoom
    {
        public ZOOM_NAME Name;
        public ZOOM_MODE ZoomMode;
        public Double Value;

        #region Constructor
        public ReaderZoom(ZOOM_NAME name, Double value, ZOOM_MODE zoomMode)
        {
            Name = name;
            ZoomMode = zoomMode;
            Value = value;
        }
        #endregion //Constructor

        #region Methods
        /// <summary>
        /// Comparison for List.Sort. Null sorts first, then ascending by Value. Example: 2.0, null,
        /// 0.5 sorts to null, 0.5, 2.0. Double.CompareTo places NaN below every number.
        /// </summary>
        public static int CompareReaderZoomByValue(ReaderZoom zoom1, ReaderZoom zoom2)
        {
            if (zoom1 == null)
            {
                if (zoom2 == null)
                {
                    // Both are null, so they are equal.
                    return 0;
                }

                // zoom2 is greater.
                return -1;
            }
            else
            {
                if (zoom2 == null)
                {
                    // zoom1 is greater.
                    return 1;
                }
                else
                {
                    return zoom1.Value.CompareTo(zoom2.Value);
                }
            }
        }
        #endregion //Methods
    }
}
