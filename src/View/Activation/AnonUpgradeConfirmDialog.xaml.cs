/*
 * Activation step that asks the user to confirm before the workflow continues: Next and Cancel
 * hand straight to the given ActivationWorkflow, and going back is switched off, with CanGoBack
 * false and GoBack a no-op.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DE.LocalResources;
using DE.Model.Activation;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for AnonUpgradeConfirmDialog.xaml
    /// </summary>
    public partial class AnonUpgradeConfirmDialog : UserControl, IActivationDialog
    {
        /// <summary>
        /// Backing delegate for UIStatusChanged; the accessors only add and remove handlers.
        /// </summary>
        private EventHandler uiStatusChanged; 
     
        public AnonUpgradeConfirmDialog()
        {
            InitializeComponent();
        }

        public event EventHandler UIStatusChanged
        {
            add
            {
                uiStatusChanged += value;
            }
            remove
            {
                uiStatusChanged -= value;
            }
        }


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
            // Returns without touching the workflow, in line with CanGoBack reporting false.
            return;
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
            // No extra automation text is supplied for this step.
            return "";
        }
    }
}
