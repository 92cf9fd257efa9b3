/*
 * Tracks whether Windows high-contrast mode is on and, if so, whether its control color is pure
 * white or pure black, through a static shared instance. The constructor reads the state once and
 * then subscribes to system preference changes. Each change re-runs the same check, which assigns
 * Status and so raises HighContrastStatusChanged, even when the value has not changed.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using DE.Model.Events;
using System.Windows.Media;

namespace DE.Model
{
    public class HighContrastDetector
    {
        private HIGH_CONTRAST_STATUS _status = HIGH_CONTRAST_STATUS.NONE;
        public event EventHandler<HighContrastEventArgs> HighContrastStatusChanged;

        private static HighContrastDetector _instance = new HighContrastDetector();

        public static HighContrastDetector Instance
        {
            get
            {
                return _instance;
            }
        }

        protected HighContrastDetector()
        {
            // The first check runs before any subscriber can attach, so its event reaches nobody;
            // callers read Status for the initial value.
            updateStatus();
            // SystemEvents is static, so this subscription keeps the instance reachable for the
            // life of the process.
            SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(This_OnUserPreferenceChanged);
        }
        private bool IfHighContrast;
        private Color ControlColor;

        private void This_OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            updateStatus();
        }

        private void updateStatus()
        {
            IfHighContrast = SystemParameters.HighContrast;   // 正在使用高对比度
            ControlColor = SystemColors.ControlColor;

            if (!IfHighContrast)
            {
                Status = HIGH_CONTRAST_STATUS.NONE;
                return;
            }

            // Only exact opaque white (#FFFFFFFF) or exact opaque black (#FF000000) is classified;
            // any other high-contrast palette, such as a tinted one, ends up as UNKNOW.
            if (IfHighContrast && ControlColor.ToString() == "#FFFFFFFF")
                Status = HIGH_CONTRAST_STATUS.WHITE;
            else if (IfHighContrast && ControlColor.ToString() == "#FF000000")
                Status = HIGH_CONTRAST_STATUS.BLACK;
            else
                Status = HIGH_CONTRAST_STATUS.UNKNOW;
        }

        public HIGH_CONTRAST_STATUS Status
        {
            get
            {
                return _status;
            }
            private set
            {
                _status = value;
                // The event fires on every assignment, not only on real transitions.
                if (HighContrastStatusChanged != null)
                {
                    HighContrastStatusChanged(this, new HighContrastEventArgs(_status));
                }
            }
        }
    }
}
