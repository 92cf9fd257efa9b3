/*
 * Final step of the copy workflow, listing the copy errors for each item. The caller fills the
 * list through ShowCopyErrorList. Only Next is enabled, labelled OK, and it closes the workflow,
 * while hyperlinks in the list open through the shell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using DE.Model.Copy;
using DE.Model.VO;
using DE.View.Utils;

namespace DE.View.Copy
{
    public partial class CopyErrorDialog : UserControl, ICopyDialog
    {
        // Event called when UI status changes.
        public event EventHandler UIStatusChanged;

        public CopyErrorDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The list becomes the ItemsSource as given; a List&lt;T&gt; raises no change
        /// notifications, so items added later do not appear until ItemsSource is set again.
        /// </summary>
        public void ShowCopyErrorList(List<CopyErrorVO> CopyErrorList)
        {
            this.CopyErrorListView.ItemsSource = CopyErrorList;
        }
        public void Next(CopyWorkflow cw)
        {
            //Close the copy workflow            
            cw.CloseCopyWorkflow();
        }

        public void Cancel(CopyWorkflow cw)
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

        public string NextButtonText()
        {
            return DE.Properties.Resources.STR_OK;
        }

        public string AutomationText()
        {
            return LocalResources.CopyRes.STR_COPY_ERROR;
        }


        /// <summary>
        /// Hands the link to the shell through Process.Start and only prints launch failures.
        /// e.Handled is set in every case, including a null URI, so the navigation request goes no
        /// further.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Uri uri= e.Uri;

            if (uri != null)
            {
                try
                {
                    Process.Start(uri.ToString());
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            e.Handled = true;
        }

    }
}
