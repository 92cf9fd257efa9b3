/*
 * Waiting step of the device activation workflow that accepts no input. All Can* checks return
 * false, and the Next, Cancel and GoBack handlers are empty for both workflow types. It still
 * supplies Go Back and OK labels from ActivationRes and an empty automation text, and
 * UIStatusChanged is never raised here.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DE.Model.Activation;
using DE.LocalResources;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for DeviceActivationWaitingDialog.xaml
    /// </summary>
    public partial class DeviceActivationWaitingDialog : UserControl, IDeviceActivationDialog
    {

        // Event called when UI status changes.
        public event EventHandler UIStatusChanged;

        public DeviceActivationWaitingDialog()
        {
            InitializeComponent();
        }

        public void Next(DeviceActivationWorkflow aw)
        {
        }

        public void Cancel(DeviceActivationWorkflow aw)
        {
        }

        public void GoBack(DeviceActivationWorkflow aw)
        {
        }

        /// <summary>
        /// With all three Can* methods false, leaving this step depends on the workflow, not on
        /// this dialog's buttons.
        /// </summary>
        public bool CanNext()
        {
            return false;
        }

        public bool CanCancel()
        {
            return false;
        }

        public bool CanGoBack()
        {
            return false;
        }

        public String GoBackButtonText()
        {
            return ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        public String NextButtonText()
        {
            return ActivationRes.STR_OK_BUTTON_LABEL;
        }

        public String AutomationText()
        {
            return "";
        }

        /// <summary>
        /// The ActivationWorkflow overloads are empty as well.
        /// </summary>
        public void Next(ActivationWorkflow aw)
        {

        }

        public void Cancel(ActivationWorkflow aw)
        {

        }

        public void GoBack(ActivationWorkflow aw)
        {

        }

    }
}
