/*
 * A waiting screen for the activation workflow that blocks all navigation. Each Can method returns
 * false, and Next, Cancel and GoBack ignore the workflow passed in. Button labels still come from
 * the activation resources, and the automation text is empty.
 */
using System;
using System.Windows.Controls;
using DE.Model.Activation;

namespace DE.View.Activation
{
    public partial class ActivationWaitingDialog : UserControl , IActivationDialog
    {
        #region Contructor

        public ActivationWaitingDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region IActivationDialog Members

        public event EventHandler UIStatusChanged;

        public void Next(ActivationWorkflow aw) 
        { 
        }
        public void Cancel(ActivationWorkflow aw) {}
        public void GoBack(ActivationWorkflow aw) {}

        public bool CanNext() { return false; }
        public bool CanCancel() { return false; }
        public bool CanGoBack() { return false; }

        public string GoBackButtonText() { return LocalResources.ActivationRes.STR_GOBACK_BUTTON_LABEL; }
        public string NextButtonText() { return LocalResources.ActivationRes.STR_OK_BUTTON_LABEL; }

        public string AutomationText() { return ""; }
        #endregion
    }
}
