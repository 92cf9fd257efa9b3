/*
 * Confirmation step in an activation workflow: it forwards next, cancel and go-back straight to
 * the workflow and allows all three at any time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DE.ViewModel.Dialogs;
using DE.Model.Activation;
using DE.LocalResources;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for AnonActivationConfirmDialog.xaml
    /// </summary>
    public partial class AnonActivationConfirmDialog : UserControl, IActivationDialog
    {
        public event EventHandler UIStatusChanged;

        public AnonActivationConfirmDialog()
        {
            InitializeComponent();
        }

        #region IActivationDialog 메서드
        /// <summary>
        /// None of the actions checks anything itself; the workflow decides which step follows.
        /// </summary>
        public void Next(ActivationWorkflow aw)
        {
            aw.Next();
        }

        public void Cancel(ActivationWorkflow aw)
        {
            aw.Cancel();
        }

        public void GoBack(ActivationWorkflow aw)
        {
            aw.GoBack();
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
            return true;
        }

        public string GoBackButtonText()
        {
            return ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        public string NextButtonText()
        {
            // The forward button is labeled as an authorize action rather than a plain next.
            return ActivationRes.STR_AUTHORIZE_BUTTON_LABEL;
        }

        public string AutomationText()
        {
            // An empty string is returned, so this step supplies no automation text.
            return "";
        }
        #endregion
    }
}
