/*
 * Progress step of the copy-to-computer workflow; CopyDialogViewModel shows only its Cancel
 * button, since CanNext is false and CanCancel is true. Next does nothing, and the automation text
 * names the copy-to-computer operation.
 */
using DE.LocalResources;
using DE.Model.Copy;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DE.View.Copy
{
    public partial class CopytoComputerProgressDialog : UserControl, ICopyDialog
    {
        #region ICopyDialog 成员

        public event EventHandler UIStatusChanged;
        public void Next(CopyWorkflow cw)
        {

        }
        /// <summary>
        /// Flags the batch as cancelled, so the rest of the queue is dropped, and cancels the
        /// native copy of this book.
        /// </summary>
        public void Cancel(CopyWorkflow cw)
        {
            cw.isCanceled = true;
            cw.Cancel();
        }
        public bool CanNext()
        {
            return false;
        }
        public bool CanCancel()
        {
            return true;
        }
        public string NextButtonText()
        {
            // Empty because the Next button stays hidden for this step.
            return "";
        }
        public string AutomationText()
        {
            return CopyRes.STR_COPY_TO_COMPUTER;
        }

        #endregion

        #region 构造方法

        public CopytoComputerProgressDialog()
        {
            InitializeComponent();
        }
        #endregion
    }
}
