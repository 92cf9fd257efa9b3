/*
 * Confirmation step in the activation workflow, shown when activation is being cancelled. Through
 * IActivationDialog it asks for Next and Back buttons and no Cancel button. Next, labelled as a
 * close button, calls the workflow's Next, and Back calls its GoBack. The BookTitle setter builds
 * the description text, and UIStatusChanged is declared but not raised here.
 */
using DE.Model.Activation;
using DE.LocalResources;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace DE.View.Activation
{
    public partial class ActivationCancelConfirmDialog : UserControl, IActivationDialog
    {
        #region IActivationDialog 成员

        public event EventHandler UIStatusChanged;

        #endregion

        #region 构造方法

        public ActivationCancelConfirmDialog()
        {
            InitializeComponent();
        }
        #endregion

        public string BookTitle
        {
            set
            {
                // Both Text and Inlines are cleared so nothing from an earlier title remains.
                DescriptionTextBlock.Text = "";
                DescriptionTextBlock.Inlines.Clear();

                // A null, empty or whitespace-only title falls back to the generic description.
                // Otherwise the title is shown in bold between the prefix text and a period mark.
                if (value != null && value.Trim() != "")
                {
                    DescriptionTextBlock.Inlines.Add(new Run(ActivationRes.STR_CANCEL_DESP_WITHBOOKTITLE));
                    DescriptionTextBlock.Inlines.Add(new Bold(new Run(value)));
                    DescriptionTextBlock.Inlines.Add(new Run(ActivationRes.STR_PERIOD_MARK));
                }
                else
                {
                    DescriptionTextBlock.Text = ActivationRes.STR_CANCEL_DESP;
                }
            }
        }

        #region IActivationDialog 成员

        public void Next(ActivationWorkflow aw)
        {
            aw.Next();
        }

        /// <summary>
        /// Left empty; CanCancel returns false for this step.
        /// </summary>
        public void Cancel(ActivationWorkflow aw)
        {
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
            return false;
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
            return ActivationRes.STR_CLOSE_BUTTON_LABEL;
        }
        public string AutomationText()
        {
            return "";
        }
        #endregion


    }
}
