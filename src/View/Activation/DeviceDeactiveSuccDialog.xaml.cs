/*
 * Confirmation step shown after a device is deactivated. Only Next is enabled, labelled OK, and it
 * ends the deactivation workflow; Cancel and GoBack are disabled and empty. UIStatusChanged is not
 * raised here.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DE.Model.Activation;
using DE.LocalResources;

namespace DE.View.Activation
{
    public partial class DeviceDeactiveSuccDialog : UserControl, IDeviceActivationDialog
    {

        // Event called when UI status changes.
        public event EventHandler UIStatusChanged;

        public DeviceDeactiveSuccDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Next is the only way out of this step, since CanCancel and CanGoBack return false.
        /// </summary>
        public void Next(DeviceActivationWorkflow aw)
        {
            aw.CloseDeactiveDeviceWorkflow();
        }

        public void Cancel(DeviceActivationWorkflow aw)
        {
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

        /// <summary>
        /// No extra automation text is supplied for this step.
        /// </summary>
        public String AutomationText()
        {
            return "";
        }





    }
}
