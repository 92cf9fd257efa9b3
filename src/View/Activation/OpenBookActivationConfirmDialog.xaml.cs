/*
 * Shows the confirmation step of the activation workflow before a book opens. Setting BookTitle
 * rebuilds the description as a lead-in, the bold title and a period. Next and Cancel pass control
 * to the workflow; going back is never offered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DE.Model.Activation;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for OpenBookActivationConfirmDialog.xaml
    /// </summary>
    public partial class OpenBookActivationConfirmDialog : UserControl, IActivationDialog
    {
        public event EventHandler UIStatusChanged;

        public string BookTitle
        {
            set {
                // Clearing Text and Inlines first stops a second BookTitle assignment from adding
                // to the previous sentence.
                DescriptionTextBlock.Text = "";
                DescriptionTextBlock.Inlines.Clear();

                DescriptionTextBlock.Inlines.Add(new Run(DE.LocalResources.ActivationRes.STR_OPENBOOK_CONFIRM_DESP_PRE));

                // Only the title itself is bold; the surrounding runs stay in normal weight.
                DescriptionTextBlock.Inlines.Add(new Bold(new Run(value)));

                DescriptionTextBlock.Inlines.Add(new Run(DE.LocalResources.ActivationRes.STR_PERIOD_MARK));
            }
        }

        public OpenBookActivationConfirmDialog()
        {
            InitializeComponent();     
        }

        public void Next(ActivationWorkflow aw)
        {
            aw.Next();
        }

        public void Cancel(ActivationWorkflow aw)
        {
            aw.Cancel();
        }

        /// <summary>
        /// Does nothing; CanGoBack returns false, so this step offers no way back.
        /// </summary>
        public void GoBack(ActivationWorkflow aw)
        {
            //will not take effect.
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
            return DE.LocalResources.ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }


        public string NextButtonText()
        {
            // The Next button here is labelled with the continue string.
            return DE.LocalResources.ActivationRes.STR_CONTINUE_BUTTON_LABEL;
        }

        public string AutomationText()
        {
            return "";
        }

    }
}
