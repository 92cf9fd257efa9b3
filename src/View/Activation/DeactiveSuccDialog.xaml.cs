/*
 * Closing page shown after the computer's authorization has been erased. Its OK button calls
 * CloseDeactiveWorkflow on the workflow, and Cancel and GoBack are empty to match their Can
 * methods returning false.
 */
using System;
using System.Windows.Controls;
using DE.Model.Activation;
using DE.LocalResources;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for DeactiveSuccDialog.xaml
    /// </summary>
    public partial class DeactiveSuccDialog : UserControl, IActivationDialog
    {
        public event EventHandler UIStatusChanged;

        public DeactiveSuccDialog()
        {
            InitializeComponent();
        }

        #region IActivationDialog Members

        /// <summary>
        /// Final page of deactivation: OK closes the workflow, and it is the only action.
        /// </summary>
        public void Next(ActivationWorkflow aw)
        {
            aw.CloseDeactiveWorkflow();
        }

        /// <summary>
        /// Empty to match CanCancel returning false.
        /// </summary>
        public void Cancel(ActivationWorkflow aw)
        {
        }

        public void GoBack(ActivationWorkflow aw)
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

        /// <summary>
        /// Returned even though CanGoBack is false.
        /// </summary>
        public string GoBackButtonText()
        {
            return ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        public string NextButtonText()
        {
            // Unlike the confirmation page, the Next button here reads OK instead of the erase
            // label.
            return ActivationRes.STR_OK_BUTTON_LABEL;
        }

        public string AutomationText()
        {
            return "";
        }

        #endregion
    }
}
