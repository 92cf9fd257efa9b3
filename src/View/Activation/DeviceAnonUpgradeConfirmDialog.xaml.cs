/*
 * Activation workflow step that offers only continue and cancel: Next and Cancel pass straight to
 * the workflow, going back is disabled and does nothing, and no automation text is supplied. A
 * back label is still returned even though CanGoBack is false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using DE.Model.Activation;
using DE.Utils;
using DE.LocalResources;
using DE.Model.Utils;

namespace DE.View.Activation
{
    public partial class DeviceAnonUpgradeConfirmDialog : UserControl, IDeviceActivationDialog
    {
        public event EventHandler UIStatusChanged;

        public DeviceAnonUpgradeConfirmDialog()
        {
            InitializeComponent();
        }

        public void Next(DeviceActivationWorkflow aw)
        {
            aw.Next();
        }

        public void Cancel(DeviceActivationWorkflow aw)
        {
            aw.Cancel();
        }

        /// <summary>
        /// Empty, since CanGoBack returns false.
        /// </summary>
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
            return ActivationRes.STR_CONTINUE_BUTTON_LABEL;
        }

        public string AutomationText()
        {
            return "";
        }
    }
}
