/*
 * A user control that fills the waiting step of the device activation workflow. Its Next, Cancel
 * and GoBack actions do nothing, and CanNext, CanCancel and CanGoBack all return false, so none of
 * the navigation actions is offered while it is shown. Button captions come from ActivationRes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using DE.Model.Activation;

namespace DE.View.Activation
{
    public partial class DeviceComputerActivationWaitingDialog : UserControl, IDeviceActivationDialog
    {
        #region IDeviceActivationDialog Members

        #region Events

        /// <summary>
        /// Event notifing the workflow about state change, which in turn
        /// enable or diable the buttons in the Message box.
        /// </summary>
        public event EventHandler UIStatusChanged;

        #endregion // Events

        public DeviceComputerActivationWaitingDialog()
        {
            InitializeComponent();
        }

        #region Buttons Actions

        /// <summary>
        /// The workflow argument is ignored here, as it is in Cancel and GoBack.
        /// </summary>
        public void Next(DeviceActivationWorkflow aw)
        {
        }

        public void Cancel(DeviceActivationWorkflow aw)
        {
        }

        public void GoBack(DeviceActivationWorkflow aw)
        {
        }

        #endregion // Buttons Actions

        #region Buttons State

        public bool CanNext()
        {
            // All three checks return false unconditionally, whatever the workflow state.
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

        #endregion // Buttons State

        #region Buttons Captions

        public string GoBackButtonText()
        {
            return LocalResources.ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        public string NextButtonText()
        {
            return LocalResources.ActivationRes.STR_OK_BUTTON_LABEL;
        }

        public string AutomationText()
        {
            // No automation text is supplied for this step.
            return "";
        }

        #endregion // Buttons Captions

        #endregion // IDeviceActivationDialog Members
    }
}
