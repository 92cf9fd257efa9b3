/*
 * Final success step of the device activation workflow, reporting only a Next button labelled OK,
 * which calls DeviceActivationWorkflow.Next. DeviceActivationDialogViewModel hides Back and Cancel
 * because CanGoBack and CanCancel return false, and their handlers are empty. The overloads taking
 * an ActivationWorkflow do nothing. The UserName setter fills in the success message.
 */
using DE.LocalResources;
using DE.Model.Activation;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace DE.View.Activation
{
    public partial class DeviceComputerActivationSuccDialog : UserControl, IDeviceActivationDialog
    {
        #region IDeviceActivationDialog 成员

        public event EventHandler UIStatusChanged;

        public String UserName
        {
            set
            {
                // Text and Inlines are both cleared first so an earlier user name does not remain.
                SuccInfo.Text = "";
                SuccInfo.Inlines.Clear();
                // A non-blank name is shown in bold between the prefix and suffix resources. A
                // null, empty or whitespace name leaves the message empty rather than showing a
                // generic text.
                if (value != null && value.Trim() != "")
                {
                    SuccInfo.Inlines.Add(new Run(ActivationRes.STR_DEVICE_ACTSUCC_SUCCINFO_WITHUSERNAME_PRE));
                    SuccInfo.Inlines.Add(new Bold(new Run(value)));
                    SuccInfo.Inlines.Add(new Run(ActivationRes.STR_DEVICE_ACTSUCC_SUCCINFO_WITHUSERNAME_SUB));
                }
                else
                {
                    SuccInfo.Text = "";
                }
            }
        }

        public void Next(DeviceActivationWorkflow aw)
        {
            aw.Next();
        }
        public void Cancel(DeviceActivationWorkflow aw)
        {

        }
        public void GoBack(DeviceActivationWorkflow aw)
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
            // Gives DeviceActivationDialogViewModel.AutomationName an empty string for this step.
            return "";
        }
        #endregion

        #region IActivationDialog 成员

        public void Next(ActivationWorkflow aw)
        {
           
        }

        public void Cancel(ActivationWorkflow aw)
        {
            
        }

        public void GoBack(ActivationWorkflow aw)
        {
            
        }

        #endregion

        #region 构造方法

        public DeviceComputerActivationSuccDialog()
        {
            InitializeComponent();
        }
        #endregion




    }
}
