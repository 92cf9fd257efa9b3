using System;

namespace DE.Model.Events
{
    /// <since>2013. 10. 18.</since>
    public class HighContrastEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// The status is fixed when the object is created and cannot be changed afterwards.
        /// </summary>
        private HIGH_CONTRAST_STATUS mStatus;

        #endregion

        #region Constructor

        /// <summary>
        /// Create High Contrast event arguments.
        /// </summary>
        /// <param name="status">High contrast status.</param>
        public HighContrastEventArgs(HIGH_CONTRAST_STATUS status)
        {
            Status = status;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get High contrast status (AeroEnabled, HC#1, HC#2, HC Black, HC White)
        /// </summary>
        public HIGH_CONTRAST_STATUS Status
        {
            get { return mStatus; }
            private set { mStatus = value; }
        }

        #endregion
    }
}
