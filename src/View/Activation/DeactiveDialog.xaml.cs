/*
 * Confirmation page for removing this computer's authorization. Its Next button carries the erase
 * label and calls Deactivate on the workflow; Cancel closes the deactivation workflow; going back
 * is disabled.
 */
using System;
using System.Windows.Controls;
using DE.Model.Activation;
using DE.LocalResources;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for DeactiveDialog.xaml
    /// </summary>
    public partial class DeactiveDialog : UserControl, IActivationDialog
    {
        public event EventHandler UIStatusChanged;

        public DeactiveDialog()
        {
            InitializeComponent();
        }

        #region IActivationDialog Members

        /// <summary>
        /// Confirms the erase of the computer's authorization; Cancel leaves it in place and
        /// closes the workflow.
        /// </summary>
        public void Next(ActivationWorkflow aw)
        {
            aw.Deactivate();
        }

        public void Cancel(ActivationWorkflow aw)
        {
            aw.CloseDeactiveWorkflow();
        }

        /// <summary>
        /// Left empty to match CanGoBack returning false.
        /// </summary>
        public void GoBack(ActivationWorkflow aw)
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

        /// <summary>
        /// The Go Back label is returned even though this page disables going back.
        /// </summary>
        public string GoBackButtonText()
        {
            return ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        public string NextButtonText()
        {
            return ActivationRes.STR_ERASEACT_BUTTON_LABEL;
        }

        /// <summary>
        /// Empty: this page adds no text for screen readers.
        /// </summary>
        public string AutomationText()
        {
            return "";
        }

        #endregion
    }
}
