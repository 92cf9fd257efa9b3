/*
 * Dialog step in a copy workflow where the user chooses to duplicate, replace or skip a copied
 * file, and whether that choice applies to all later conflicts. Next reads the radio buttons and
 * checkbox and passes the result to the workflow.
 */
using System;
using System.Windows.Controls;
using DE.ViewModel.Dialogs;
using System.Windows;
using DE.LocalResources;
using DE.Model;
using DE.Model.Utils;

using DE.ViewModel;
using DE.Model.Copy;

namespace DE.View.Copy
{
    /// <summary>
    /// Interaction logic for CopyDuplicateDialog.xaml
    /// </summary>
    public partial class CopyDuplicateDialog : UserControl, ICopyDialog
    {
        public event EventHandler UIStatusChanged;

        public CopyDuplicateDialog()
        {
            InitializeComponent();
        }

        #region ICopyDialog 멤버

        public void Next(CopyWorkflow cw)
        {

            // Apply-to-all defaults to true; only an explicitly unchecked box turns it off. A null
            // (indeterminate) state still counts as checked.
            bool bForAll = true;

            if (CBForAll.IsChecked != null && (bool)CBForAll.IsChecked == false)
                bForAll = false;

            // Skip is checked by default, so one of the three calls is always made.
            if (RBDuplicate.IsChecked != null && (bool)RBDuplicate.IsChecked)
                cw.DuplicateCopy(bForAll);
            else if (RBReplace.IsChecked != null && (bool)RBReplace.IsChecked)
                cw.ReplaceCopy(bForAll);
            else if (RBSkip.IsChecked != null && (bool)RBSkip.IsChecked)
                cw.SkipCopy(bForAll);
        }

        public void Cancel(CopyWorkflow cw)
        {
            // Cancel closes the entire copy workflow rather than skipping only this file.
            cw.CloseCopyWorkflow();
        }

        public bool CanNext()
        {
            return true;
        }

        public bool CanCancel()
        {
            return true;
        }

        public string NextButtonText()
        {
            return DE.Properties.Resources.STR_CONTINUE;
        }

        public string AutomationText()
        {
            // Returns the skip-file resource string.
            return CopyRes.STR_SKIP_FILE;
        }

        #endregion
    }
}
