/*
 * Waiting step of the copy workflow that blocks input: CanNext and CanCancel both return false and
 * both handlers are empty. It still provides a Continue label and, for screen readers, the device
 * waiting title as its automation text.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DE.Model.Copy;
using DE.LocalResources;

namespace DE.View.Copy
{
    /// <summary>
    /// Interaction logic for CopyActivationWaitingDialog.xaml
    /// </summary>
    public partial class CopyActivationWaitingDialog : UserControl, ICopyDialog
    {

        // Event called when UI status changes.
        public event EventHandler UIStatusChanged;

        public CopyActivationWaitingDialog()
        {
            InitializeComponent();
        }

        public void Next(CopyWorkflow aw)
        {
        }

        public void Cancel(CopyWorkflow aw)
        {
        }

        /// <summary>
        /// Returning false here disables the Next button for the whole time this step is shown.
        /// </summary>
        public bool CanNext()
        {
            return false;
        }

        public bool CanCancel()
        {
            return false;
        }

        public string NextButtonText()
        {
            return DE.Properties.Resources.STR_CONTINUE;
        }

        public String AutomationText()
        {
            return ActivationRes.STR_WAITING_TITLE_DEVICE;
        }

    }
}
