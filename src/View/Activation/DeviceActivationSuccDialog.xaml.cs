/*
 * Final success step of device activation. It shows a confirmation message that can name the user,
 * and the only button it enables for the DeviceActivationWorkflow is Next, labelled OK. It also
 * provides ActivationWorkflow overloads of Next, Cancel and GoBack that take no action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for DeviceActivationSuccDialog.xaml
    /// </summary>
    public partial class DeviceActivationSuccDialog : UserControl, IDeviceActivationDialog
    {
        /// <summary>
        /// Implements IActivationDialog UIStatusChanged event
        /// </summary>
        public event EventHandler UIStatusChanged;

        /// <summary>
        /// This property is write-only. Each assignment first clears both Text and Inlines so
        /// earlier content does not pile up. For a name like "Ann", the text becomes the localized
        /// prefix, then "Ann" in bold, then the period mark. Null, empty or whitespace-only values
        /// leave the text empty.
        /// </summary>
        public string UserName
        {
            set
            {
                SuccInfo.Text = "";

                SuccInfo.Inlines.Clear();

                if (value != null && value.Trim() != "")
                {
                    SuccInfo.Inlines.Add(new Run(LocalResources.ActivationRes.STR_ACTDEVICESUCC_SUCCINFO_WITHUSERNAME_PRE));
                    SuccInfo.Inlines.Add(new Bold(new Run(value)));
                    SuccInfo.Inlines.Add(new Run(LocalResources.ActivationRes.STR_PERIOD_MARK));
                }
                else
                {
                    SuccInfo.Text = "";
                }
            }
        }

        public DeviceActivationSuccDialog()
        {
            InitializeComponent();
        }


        #region IDeviceActivationDialog Members

        public void Next(Model.Activation.DeviceActivationWorkflow aw)
        {
            aw.Next();
        }

        public void Cancel(Model.Activation.DeviceActivationWorkflow aw)
        {
            return;
        }

        /// <summary>
        /// CanGoBack returns false, which disables going back, so this handler does nothing.
        /// </summary>
        public void GoBack(Model.Activation.DeviceActivationWorkflow aw)
        {
            return;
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
            return LocalResources.ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        public string NextButtonText()
        {
            return LocalResources.ActivationRes.STR_OK_BUTTON_LABEL;
        }

        public string AutomationText()
        {
            return "";
        }
        #endregion

        #region IActivationDialog Members - For anonymous user

        /// <summary>
        /// These ActivationWorkflow overloads ignore the workflow passed in and return at once.
        /// </summary>
        public void Next(Model.Activation.ActivationWorkflow aw)
        {
            return;
        }

        public void Cancel(Model.Activation.ActivationWorkflow aw)
        {
            return;
        }

        public void GoBack(Model.Activation.ActivationWorkflow aw)
        {
            return;
        }

        #endregion
    }
}
