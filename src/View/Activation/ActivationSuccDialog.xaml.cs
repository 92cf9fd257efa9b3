/*
 * Last page of a successful activation. It shows a success message, naming the activated account
 * when one is given, and offers only OK, which passes control to ActivationWorkflow.Next.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using DE.Model.Activation;
using DE.LocalResources;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for ActivationSuccDialog.xaml
    /// </summary>
    public partial class ActivationSuccDialog : UserControl, IActivationDialog
    {
        public event EventHandler UIStatusChanged;

        public ActivationSuccDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only. Each set rebuilds the message; without a name the generic success text is
        /// shown.
        /// </summary>
        public string UserName
        {
            set
            {
                // Both resets drop whatever an earlier set left behind, so repeated sets do not
                // pile up runs.
                SuccInfo.Text = "";
                SuccInfo.Inlines.Clear();

                // A name made only of spaces counts as missing. For example, "   " shows the
                // generic text, while "reader1" shows the prefix, then reader1 in bold, then the
                // suffix.
                if (value != null && value.Trim() != "")
                {
                    SuccInfo.Inlines.Add(new Run(ActivationRes.STR_ACTSUCC_SUCCINFO_WITHUSERNAME_PRE));
                    SuccInfo.Inlines.Add(new Bold(new Run(value)));
                    SuccInfo.Inlines.Add(new Run(ActivationRes.STR_ACTSUCC_SUCCINFO_WITHUSERNAME_SUB));
                }
                else
                {
                    SuccInfo.Text = ActivationRes.STR_ACTSUCC_SUCCINFO;
                }
            }
        }

        #region IActivationDialog Members

        /// <summary>
        /// Final step: OK lets the workflow finish; Cancel and GoBack do nothing.
        /// </summary>
        public void Next(ActivationWorkflow aw)
        {
            aw.Next();
        }

        /// <summary>
        /// Empty because CanCancel returns false, so there is nothing to undo here.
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

        public string GoBackButtonText()
        {
            return ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        public string NextButtonText()
        {
            return ActivationRes.STR_OK_BUTTON_LABEL;
        }

        public string AutomationText()
        {
            return "";
        }

        #endregion
    }
}
