/*
 * Shows an activation error in the device activation workflow. ShowErrorMessage splits the message
 * into a code and a detail, and getErrorType maps the code to an ERROR_TYPE. ShowError fills the
 * title, code, description and prompt text blocks for that type. For a device error, ShowError
 * also turns off Next and raises UIStatusChanged so the workflow can read the new state. After
 * every ShowError, a 200 ms timer moves focus to the title. The dialog interface members make Next
 * the try-again action and always allow Cancel. Going back is never offered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Windows.Documents;
using DE.Model.Activation;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for DeviceActivationErrorDialog.xaml
    /// </summary>
    public partial class DeviceActivationErrorDialog : UserControl, IDeviceActivationDialog
    {
        public event EventHandler UIStatusChanged;

        /// <summary>
        /// Starts true and is set to false only by the device-error case. No shown code sets it
        /// back to true.
        /// </summary>
        private bool _canNext = true;
        /// <summary>
        /// One timer is reused. ShowError attaches the tick handler and starts the timer;
        /// Timer_OnTick stops it and detaches itself.
        /// </summary>
        private DispatcherTimer Timer = new DispatcherTimer();

        public DeviceActivationErrorDialog()
        {
            InitializeComponent();      
        }

        public void ShowErrorMessage(String errMsg)
        {
            //error message format: Error_Code Error_Detail
            String errorCode = null;
            String errorDetail = null;
            String[] strGroup = null;

            if (errMsg != null)
            {
                // The split stops at the first space. "E_ACT_TOO_MANY_ACTIVATIONS some text" gives
                // code "E_ACT_TOO_MANY_ACTIVATIONS" and detail "some text". A message with no
                // space leaves the detail null. A null message leaves both null, which maps to
                // SERVER_ERROR.
                strGroup = errMsg.Split(new Char[] { ' ' }, 2);
                if (strGroup != null)
                {
                    if(strGroup.Length>0)    errorCode = strGroup[0];
                    if(strGroup.Length>1)    errorDetail = strGroup[1];
                }
            }

            ShowError(getErrorType(errorCode),errorCode, errorDetail);
        }

        private ERROR_TYPE getErrorType(String errorCode)
        {           
            // Codes are compared exactly and case-sensitively. Any other code, including null,
            // falls through to SERVER_ERROR.
            if(errorCode == "E_ADEPT_NETWORK")
                return ERROR_TYPE.CONNECT_ERROR;
            else if (errorCode == "E_ACT_TOO_MANY_ACTIVATIONS")
                return ERROR_TYPE.NUMBER_LIMIT_ERROR;
            else if (errorCode == "E_ACT_DEVICE_ERROR")
                return ERROR_TYPE.E_ACT_DEVICE_ERROR;
            else
                return ERROR_TYPE.SERVER_ERROR;
        }


        private void ShowError(ERROR_TYPE type, String errorCode, String errorDetail)
        {
            switch (type)
            {
                case ERROR_TYPE.CONNECT_ERROR:
                    {
                        ErrTitleTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_CONNECTION_TITLE;           
                        ErrCodeTextBlock.Text = null;
                        ErrDescriptionTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_CONNECTION_DESP;           
                        ProptTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_CONNECTION_PROPT;
                    }
                    break;
                case ERROR_TYPE.NUMBER_LIMIT_ERROR:
                    {
                        ErrTitleTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_NUMBERLIMIT_TITLE;
                        // A null detail joins as an empty string, so the code line becomes the
                        // prefix, the code and a trailing space.
                        ErrCodeTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_CODE_PRE + errorCode + " "+ errorDetail; 
                        ErrDescriptionTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_NUMBERLIMIT_DESP; 
                        ProptTextBlock.Text = null; 

                        // The prompt is built from three inlines: a lead-in run, the hyperlink and
                        // a closing run.
                        Run preInfoRun = new Run(DE.LocalResources.ActivationRes.STR_ERROR_NUMBERLIMIT_PROPT_PRE);
                        ProptTextBlock.Inlines.Add(preInfoRun);

                        Run hlinkRun = new Run(DE.LocalResources.ActivationRes.STR_ERROR_NUMBERLIMIT_PROPT_LINK_TEXT);
                        Hyperlink hlink = new Hyperlink(hlinkRun);
                        hlink.NavigateUri = new System.Uri("http://www.vendor.example/support/digitaleditions/");
                        // Outside a navigation host, a WPF Hyperlink does not open its NavigateUri
                        // by itself. Hyperlink_RequestNavigate opens it instead.
                        hlink.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
                        ProptTextBlock.Inlines.Add(hlink);

                        Run subInfoRun = new Run(DE.LocalResources.ActivationRes.STR_ERROR_NUMBERLIMIT_PROPT_SUB);
                        ProptTextBlock.Inlines.Add(subInfoRun);
                    }
                    break;
                case ERROR_TYPE.SERVER_ERROR:
                    {   
                        ErrTitleTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_ACTSERVER_TITLE;
                        ErrCodeTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_CODE_PRE + errorCode + " " + errorDetail;
                        ErrDescriptionTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_ACTSERVER_DESP; 
                        ProptTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_ACTSERVER_PROPT; 
                    }
                    break;
                // This is the only case that turns off Next, and it calls OnUIStatusChanged so
                // listeners re-query CanNext.
                case ERROR_TYPE.E_ACT_DEVICE_ERROR:
                    ErrTitleTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_ACTDEVICE_TITLE;
                    ErrCodeTextBlock.Text = null;
                    ErrDescriptionTextBlock.Text = DE.LocalResources.ActivationRes.STR_ERROR_ACTDEVICE_DESP;
                    ProptTextBlock.Text = null;
                    _canNext = false;
                    OnUIStatusChanged();
                    break;
            }

            //set focus to the error title, so that when screenreader launches it will read the error.
            Timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            Timer.Tick += this.Timer_OnTick;
            Timer.Start();

           
        }

         private void Timer_OnTick(object sender, EventArgs e)
         {
            Timer.Stop();
            Timer.Tick -= this.Timer_OnTick;
            // The title gets focus only after the 200 ms delay; this handler then stops the timer.
            ErrTitleTextBlock.Focus();
         }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Uri uri = e.Uri;
            if (uri != null)
            {
                // Process.Start with a URL string hands it to the shell to open. Setting Handled
                // stops the event from routing further.
                Process.Start(uri.ToString());
            }
            e.Handled = true;
        }

        private void OnUIStatusChanged()
        {
            if (UIStatusChanged != null)
            {
                // Raised with this dialog as sender and null event data. Nothing is raised when no
                // handler is attached.
                UIStatusChanged(this, null);
            }
        }

        public void Next(DeviceActivationWorkflow aw)
        {
            // Next is labelled with the try-again string from NextButtonText and hands control to
            // the workflow.
            aw.Next();
        }

        public void Cancel(DeviceActivationWorkflow aw)
        {
            aw.Cancel();
        }

        public void GoBack(DeviceActivationWorkflow aw)
        {
            //will not take effect.
        }

        public bool CanNext()
        {
            return _canNext;
        }

        public bool CanCancel()
        {
            return true;
        }

        public bool CanGoBack()
        {
            // Back is never offered here, which matches the empty GoBack.
            return false;
        }

        public string GoBackButtonText()
        {
            return DE.LocalResources.ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }


        public string NextButtonText()
        {
            return DE.LocalResources.ActivationRes.STR_TRYAGAIN_BUTTON_LABEL;
        }

        public string AutomationText()
        {
           return "";
        }

    }
}
