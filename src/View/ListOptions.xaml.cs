/*
 * Keeps the info button's background images in step with the system high-contrast status reported
 * by the HighContrastDetector singleton. The constructor applies the images for the current status
 * once, then subscribes, so each later status change reapplies them through the same switch.
 */
using System.Windows;
using System.Windows.Controls;
using DE.Model;
using DE.Model.Events;

namespace DE.View
{
    /// <summary>
    /// Interaction logic for ListOptions.xaml
    /// </summary>
    public partial class ListOptions : UserControl
    {
        private HighContrastDetector _highContrastDetector;

        public ListOptions()
        {
            this.InitializeComponent();
            _highContrastDetector = HighContrastDetector.Instance;
            // Applied before subscribing so the button is already correct at construction, not
            // only after the first change.
            this.UpdateHighContrast();
            HighContrastDetector.Instance.HighContrastStatusChanged += HighContrastChanged;
        }

        /// <summary>
        /// Ignores the event arguments and rereads the singleton's Status instead.
        /// </summary>
        private void HighContrastChanged(object sender, HighContrastEventArgs e)
        {
            this.UpdateHighContrast();
        }

        private void UpdateHighContrast()
        {
            // The black and white themes share the InfoWht image set, and NONE gets the regular
            // Info set. Any other status leaves the four backgrounds unchanged.
            switch (HighContrastDetector.Instance.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    this.BtnInfo.BackgroundNormal = DE.Model.Resources.DEResources.InfoBtn_Normal;
                    this.BtnInfo.BackgroundOver = DE.Model.Resources.DEResources.InfoBtn_Over;
                    this.BtnInfo.BackgroundPress = DE.Model.Resources.DEResources.InfoBtn_Press;
                    this.BtnInfo.BackgroundDisable = DE.Model.Resources.DEResources.InfoBtn_Disable;
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                    this.BtnInfo.BackgroundNormal = DE.Model.Resources.DEResources.InfoWhtBtn_Normal;
                    this.BtnInfo.BackgroundOver = DE.Model.Resources.DEResources.InfoWhtBtn_Over;
                    this.BtnInfo.BackgroundPress = DE.Model.Resources.DEResources.InfoWhtBtn_Press;
                    this.BtnInfo.BackgroundDisable = DE.Model.Resources.DEResources.InfoWhtBtn_Disable;
                    break;
                case HIGH_CONTRAST_STATUS.WHITE:
                    this.BtnInfo.BackgroundNormal = DE.Model.Resources.DEResources.InfoWhtBtn_Normal;
                    this.BtnInfo.BackgroundOver = DE.Model.Resources.DEResources.InfoWhtBtn_Over;
                    this.BtnInfo.BackgroundPress = DE.Model.Resources.DEResources.InfoWhtBtn_Press;
                    this.BtnInfo.BackgroundDisable = DE.Model.Resources.DEResources.InfoWhtBtn_Disable;
                    break;
                default:
                    break;
            }
        }
    }
}
