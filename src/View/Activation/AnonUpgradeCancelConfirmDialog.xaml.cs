/*
 * Activation-workflow step shown when cancelling an anonymous upgrade is confirmed. It implements
 * IActivationDialog, so the workflow host can ask which buttons to enable and what to label them,
 * and button presses are passed back into the ActivationWorkflow.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for AnonUpgradeCancelConfirmDialog.xaml
    /// </summary>
    public partial class AnonUpgradeCancelConfirmDialog : UserControl, IActivationDialog
    {
        public AnonUpgradeCancelConfirmDialog()
        {
            InitializeComponent();
        }

        #region IActivationDialog Custom Members

        /// <summary>
        /// Implements IActivationDialog UIStatusChanged event
        /// </summary>
        public event EventHandler UIStatusChanged;

        public void Next(Model.Activation.ActivationWorkflow aw)
        {
            aw.Next();
        }

        /// <summary>
        /// CanCancel returns false, which disables cancelling, so this handler does nothing.
        /// </summary>
        public void Cancel(Model.Activation.ActivationWorkflow aw)
        {
            return;
        }

        public void GoBack(Model.Activation.ActivationWorkflow aw)
        {
            aw.GoBack();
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
            return true;
        }

        public string GoBackButtonText()
        {
            return LocalResources.ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        /// <summary>
        /// The forward button is labelled with the Close text, but pressing it still calls
        /// aw.Next() to move the workflow on.
        /// </summary>
        public string NextButtonText()
        {
            return LocalResources.ActivationRes.STR_CLOSE_BUTTON_LABEL;
        }

        /// <summary>
        /// This step supplies no automation text.
        /// </summary>
        public string AutomationText()
        {
            return "";
        }
        #endregion

    }
}
