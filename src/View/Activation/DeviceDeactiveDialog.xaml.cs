using System;
using System.Windows.Controls;
using DE.Model.Activation;
using DE.LocalResources;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for DeviceDeactiveDialog.xaml
    /// </summary>
    public partial class DeviceDeactiveDialog : UserControl, IDeviceActivationDialog
    {
        public event EventHandler UIStatusChanged;

        public DeviceDeactiveDialog()
        {
            InitializeComponent();
        }

        #region IDeviceActivationDialog Members

        /// <summary>
        /// Confirms the erase of the device's authorization; Cancel leaves it in place and closes
        /// the workflow.
        /// </summary>
        public void Next(DeviceActivationWorkflow aw)
        {
            // Asks the device workflow to erase the device's authorization. The button carries the
            // erase label.
            aw.DeactivateDevice();
        }

        public void Cancel(DeviceActivationWorkflow aw)
        {
            aw.CloseDeactiveDeviceWorkflow();
        }

        public void GoBack(DeviceActivationWorkflow aw)
        {
        }

        public bool CanNext()
        {
            return true;
        }

        public bool CanCancel()
        {
            return true;
        }

        /// <summary>
        /// There is no earlier page to return to, so GoBack is left empty to match.
        /// </summary>
        public bool CanGoBack()
        {
            return false;
        }

        public string GoBackButtonText()
        {
            return ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        public string NextButtonText()
        {
            return ActivationRes.STR_ERASEACT_BUTTON_LABEL;
        }

        public string AutomationText()
        {
            return "";
        }

        #endregion
    }
}
