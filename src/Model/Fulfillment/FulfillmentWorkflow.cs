/*
 * Runs the fulfilment of one file through a native workflow that reports its progress by calling
 * back into managed code. StartFulfillmentWorkflow creates a fresh progress view model and native
 * workflow handle and starts the workflow. After that, each state reported to
 * FulfillmentWorkflowCallBack decides the next step: supplying the file name and default account,
 * starting an activation when none exists, prompting for a password, or updating the progress
 * dialog. Terminal states release the handle, close the progress dialog and in most cases hand
 * control back to MainWindow.FulfillNext for the next queued file. The handle, the view model and
 * the first-prompt flag are shared by the callback and the dialog and activation event handlers.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;

using DE.Model.VO;
using DE.Model.Utils;
using DE.View.Dialogs;
using DE.ViewModel.Dialogs;
using DE.View.Passhash;
using DE.Model.Events;
using DE.Model.Activation;

namespace DE.Model.Fulfillment
{
    public class FulfillmentWorkflow
    {
        /// <summary>
        /// Error codes compared against the first word of the message reported with FS_SHOW_ERRORS.
        /// </summary>
        private const string connctionError = "E_ADEPT_NETWORK";
        private const string loanNotOnRecordError = "W_ADEPT_CORE_LOAN_NOT_ON_RECORD";
        private FulfillmentDataProxy FulfillmentDataProxy = null;
        
        private string _fname = null;
        
        private object _viewModel = null;
        /// <summary>
        /// Native workflow handle, replaced on every StartFulfillmentWorkflow and passed to each
        /// update and release call.
        /// </summary>
        private nint CurrentFWHandler = IntPtr.Zero;
        /// <summary>
        /// Kept in a field so the delegate stays reachable for the garbage collector while native
        /// code holds the function pointer made from it.
        /// </summary>
        private CallBackDelegate _callback;

        private ActivationWorkflow CurrentActivationWorkflow;

        public FulfillmentWorkflow(FulfillmentDataProxy fulfillmentDataProxy, string fname)
        {
           this.FulfillmentDataProxy = fulfillmentDataProxy;
           _fname = fname;
           _callback = new CallBackDelegate(FulfillmentWorkflowCallBack);
        }

        /// <summary>
        /// Passed to the password dialog: true for the first prompt of a fulfilment and false for
        /// repeats, and set back to true at FS_FULFILL_DONE and at the terminal states.
        /// </summary>
        private bool _isFirstTime = true;

        /// <summary>
        /// Must run before any callback arrives, because the callback casts _viewModel and uses the
        /// CurrentFWHandler set here.
        /// </summary>
        public void StartFulfillmentWorkflow()
        {
            _viewModel = new FulfillmentProgressDialogViewModel();
            
            this.CurrentFWHandler = this.FulfillmentDataProxy.CreateFulfillmentWorkflow(_callback);
            
            this.FulfillmentDataProxy.StartFulfilWorkflow(this.CurrentFWHandler, FULFILLMENT_WORKFLOWS.FW_FULFILLMENT);
        }


        /// <summary>
        /// Answers FS_REQUEST_ACSM_DATA by sending FUA_NEXT with the file name as a UTF-16 string
        /// and the default account as an ANSI string, or a zero pointer when getDefaultAccount
        /// finds no usable account.
        /// </summary>
        public void Fulfill()
        {
            IntPtr cID = IntPtr.Zero;
            
            // getDefaultAccount may clear the saved setting as a side effect, so the setting read
            // on the next line holds the validated account.
            if (getDefaultAccount() != string.Empty)
              cID = Marshal.StringToHGlobalAnsi(MainWindow.Instance._settings.DefaultAccount);
            IntPtr cfname = Marshal.StringToHGlobalUni(_fname);
            
            this.FulfillmentDataProxy.UpdateFulfillmentWorkflow(this.CurrentFWHandler, FULFILLMENT_USER_ACTION.FUA_NEXT, cfname, cID);
        }

       

        /// <summary>
        /// After a successful on-demand activation, the old handle is released and fulfilment
        /// restarts from the beginning with a new handle and view model.
        /// </summary>
        private void ActivationWorkFlowDone(object sender, EventArgs e)
        {
            ActivationWorkflow activation = sender as ActivationWorkflow;
            activation.WorkFlowDone -= ActivationWorkFlowDone;
            this.FulfillmentDataProxy.ReleaseFulfillmentWorkflow(this.CurrentFWHandler);
            StartFulfillmentWorkflow();
        }

        /// <summary>
        /// A failed activation abandons this file and moves on to the next one.
        /// </summary>
        private void ActivationWorkFlowFailed(object sender, EventArgs e)
        {
            ActivationWorkflow activation = sender as ActivationWorkflow;
            activation.WorkFlowFailed -= ActivationWorkFlowFailed;
            this.FulfillmentDataProxy.ReleaseFulfillmentWorkflow(this.CurrentFWHandler);
            MainWindow.Instance.IsEnabled = true;
            MainWindow.Instance.FulfillNext();
        }

        private void FulfillmentWorkflow_FulfillCancelled(object sender, EventArgs e)
        {
            // Sent when cancel is pressed in the progress dialog; the native workflow decides
            // which state is reported next.
            this.FulfillmentDataProxy.UpdateFulfillmentWorkflow(this.CurrentFWHandler, FULFILLMENT_USER_ACTION.FUA_CANCEL, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Starts an on-demand activation only when the DRM proxy holds no activations; its done
        /// and failed events then resume or abandon this fulfilment.
        /// </summary>
        private void ActivationWorkflow()
        {
            if (MainDataProxy.Instance.DRMDataProxy.ActivationList.Count == 0)
            {
                CurrentActivationWorkflow = new ActivationWorkflow(MainDataProxy.Instance.DRMDataProxy, ACT_TYPE.ON_DEMAND_ACTIVATE);
                CurrentActivationWorkflow.WorkFlowDone += ActivationWorkFlowDone;
                CurrentActivationWorkflow.WorkFlowFailed += ActivationWorkFlowFailed;
                CurrentActivationWorkflow.StartActivationWorkflow();
            }
        }
        
        
        #region Callbacks
        /// <summary>
        /// Declares the Cdecl calling convention for the function pointer handed to native code.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallBackDelegate(FULFILLMENT_STATE newState, IntPtr handle, IntPtr param1, IntPtr param2);
        
        /// <summary>
        /// Dispatches on the state reported by the native workflow. param1 and param2 carry data
        /// that depends on the state: an ANSI string in param1 for password requests and errors, a
        /// double in param2 for progress, and an ANSI fulfilment ID in param2 when fulfilment
        /// completes.
        /// </summary>
        private void FulfillmentWorkflowCallBack(FULFILLMENT_STATE newState, IntPtr handle, IntPtr param1, IntPtr param2)
        {
            switch (newState)
            {
                case FULFILLMENT_STATE.FS_REQUEST_ACSM_DATA:
                    Fulfill();
                    break;
                case FULFILLMENT_STATE.FS_CHECK_ACTIVATION:
                    
                    // A request to check activation while activations already exist is treated as
                    // an error that ends this file.
                    if (MainDataProxy.Instance.DRMDataProxy.ActivationList.Count == 0)
                        ActivationWorkflow();
                    else
                    {
                        MessageBox.Show("Error! Check Activation.");
                        this.FulfillmentDataProxy.ReleaseFulfillmentWorkflow(this.CurrentFWHandler);
                        MainWindow.Instance.IsEnabled = true;
                        MainWindow.Instance.FulfillNext();
                        ((FulfillmentProgressDialogViewModel)_viewModel).FulfillEnd();
                    }
                    break;
                case FULFILLMENT_STATE.FS_REQUEST_PASSHASH:
                    // ShowDialog is modal, so the callback does not return until the user answers;
                    // OK sends the credentials and Cancel ends the file.
                    PasshashDialog passhashDialog = new PasshashDialog(Marshal.PtrToStringAnsi(param1),_isFirstTime);
                    _isFirstTime = false;
                    passhashDialog.FulfillCancel += new EventHandler(FulfillmentWorkflow_FulfillCancel);
                    passhashDialog.FulfillOK += new EventHandler<UserPasswordEventArgs>(FulfillmentWorkflow_FulfillOK);
                    passhashDialog.ShowDialog();
                    break;
                case FULFILLMENT_STATE.FS_SHOW_PROGRESS:
                    ((FulfillmentProgressDialogViewModel)_viewModel).ProgressValue = (double)Marshal.PtrToStructure(param2, typeof(double)) * 100;
                    break;
                case FULFILLMENT_STATE.FS_FULFILL_DONE:
                    // get fulfillment ID
                    string value = Marshal.PtrToStringAnsi(param2);
                    
                    MainWindow.Instance._fulfillmentID = value;
                                        
                    // [title,author],index/N
                    ((FulfillmentProgressDialogViewModel)_viewModel).ProgressContent = this.FulfillmentDataProxy.GetBookTitle(CurrentFWHandler);
                    ((FulfillmentProgressDialogViewModel)_viewModel).ProgressIndicator = String.Format(Properties.Resources.STR_0OF1, Convert.ToString(MainWindow.Instance.fulfillmentCount -MainWindow.Instance.fnames.Count +1), Convert.ToString(MainWindow.Instance.fulfillmentCount));
                    // The first format argument counts from the first file: with fulfillmentCount
                    // 3 and two names left in fnames it is 3 - 2 + 1 = 2, and the second argument
                    // is 3. The indicator is hidden for a single file and left unchanged when the
                    // count is zero.
                    if (MainWindow.Instance.fulfillmentCount == 1)
                       ((FulfillmentProgressDialogViewModel)_viewModel).IndicatorVisible = Visibility.Collapsed;
                    else if (MainWindow.Instance.fulfillmentCount > 1)
                        ((FulfillmentProgressDialogViewModel)_viewModel).IndicatorVisible = Visibility.Visible;
                   
                    // 2. register cancel button handler
                    ((FulfillmentProgressDialogViewModel)_viewModel).FulfillCancelled += FulfillmentWorkflow_FulfillCancelled;
                    
                    // 3. show progress dialog
                    DialogFactory.ShowProgress(_viewModel);
                    _isFirstTime = true;
                    break;
                case FULFILLMENT_STATE.FS_DONE:
                    // Normal completion releases the handle, closes the progress dialog,
                    // re-enables the main window and continues with the next file.
                    this.FulfillmentDataProxy.ReleaseFulfillmentWorkflow(this.CurrentFWHandler);
                    ((FulfillmentProgressDialogViewModel)_viewModel).FulfillEnd();

                    MainWindow.Instance.IsEnabled = true;
                    MainWindow.Instance.FulfillNext();
                    
                    _isFirstTime = true;
                    break;
                case FULFILLMENT_STATE.FS_SHOW_ERRORS:
                    // Only the first word of the reported message decides which dialog is shown.
                    string errorMsg = getErrorCode(Marshal.PtrToStringAnsi(param1));
                    MainWindow.Instance.IsEnabled = true;
                    // Show error message
                    if (errorMsg.Equals(connctionError))
                    {                          
                     DialogFactory.FailtoConnect();
                     // Network and returned-loan errors clear the queued file names and do not
                     // call FulfillNext, so no further file is tried; any other error shows its
                     // code and continues with the next file.
                     MainWindow.Instance.fnames.Clear();
                    }
                    else if (errorMsg.Equals(loanNotOnRecordError))
                    {
                     DialogFactory.DownloadReturnedBook();
                     MainWindow.Instance.fnames.Clear();
                    }
                    else
                    {
                     DialogFactory.FailtoDownload(errorMsg);
                     MainWindow.Instance.FulfillNext();
                    }
                    // Whichever branch ran, the handle is released and the progress dialog closed
                    // after the error dialog.
                    this.FulfillmentDataProxy.ReleaseFulfillmentWorkflow(this.CurrentFWHandler);
                    ((FulfillmentProgressDialogViewModel)_viewModel).FulfillEnd();
                    _isFirstTime = true;
                    break;
                // Failure ends this file without an error dialog and moves on to the next one.
                case FULFILLMENT_STATE.FS_FAILED:
                    this.FulfillmentDataProxy.ReleaseFulfillmentWorkflow(this.CurrentFWHandler);
                    ((FulfillmentProgressDialogViewModel)_viewModel).FulfillEnd();
                    MainWindow.Instance.IsEnabled = true;
                    MainWindow.Instance.FulfillNext();
                    _isFirstTime = true;
                    break;
                // Cancel in the progress dialog is enabled only between the start and the end of
                // the download.
                case FULFILLMENT_STATE.FS_DOWNLOAD_START:
                    ((FulfillmentProgressDialogViewModel)_viewModel).Cancellable = true;
                    break;
                case FULFILLMENT_STATE.FS_DOWNLOAD_END:
                    ((FulfillmentProgressDialogViewModel)_viewModel).Cancellable = false;
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Cancel in the password dialog releases the handle without sending FUA_CANCEL, closes the
        /// progress dialog, then moves on.
        /// </summary>
        private void FulfillmentWorkflow_FulfillCancel(object sender, EventArgs e)
        {
            this.FulfillmentDataProxy.ReleaseFulfillmentWorkflow(this.CurrentFWHandler);
            ((FulfillmentProgressDialogViewModel)_viewModel).FulfillEnd();
            MainWindow.Instance.FulfillNext();
        }

        private void FulfillmentWorkflow_FulfillOK(object sender, UserPasswordEventArgs e)
        {
            // Credentials from the password dialog go back as two ANSI strings with FUA_NEXT; if
            // the native workflow asks again, the dialog is shown with _isFirstTime false.
            this.FulfillmentDataProxy.UpdateFulfillmentWorkflow(this.CurrentFWHandler, FULFILLMENT_USER_ACTION.FUA_NEXT, Marshal.StringToHGlobalAnsi(e.User), Marshal.StringToHGlobalAnsi(e.Password));

        }

        /// <summary>
        /// Returns the text before the first space: "E_ADEPT_NETWORK timeout" gives
        /// "E_ADEPT_NETWORK", a message with no space is returned whole, an empty string gives an
        /// empty string, and null gives null.
        /// </summary>
        public string getErrorCode(string errMsg)
        {
            string errCode = null;
            string msg = null;
            
            string [] split = null;
            
            if (errMsg != null)
            {     
             // The count of 2 keeps everything after the first space in one piece, so at most one
             // split happens.
             split=errMsg.Split(new char[] { ' ' }, 2);   
             if (split != null)
             {
              if (split.Length > 0)
                errCode = split[0];
              if (split.Length > 1)
                msg = split[1];
             }
            }
             
            return errCode;
        }
        #endregion

        /// <summary>
        /// Returns the saved default account only when it matches the UserID of a non-anonymous
        /// activation. A blank or whitespace setting returns empty and is left as it is, while a
        /// setting that matches nothing is cleared before empty is returned.
        /// </summary>
        public static string getDefaultAccount()
        {
            string uID = MainWindow.Instance._settings.DefaultAccount;
            
            if (uID == null || uID.Trim().Equals(""))
            {
             return string.Empty;
            }
            System.Collections.ObjectModel.ObservableCollection<ActivationVO> activationList = MainDataProxy.Instance.DRMDataProxy.ActivationList;
            if (activationList != null && activationList.Count > 0)
            {
                foreach (ActivationVO activation in activationList)
                {
                	if (activation.IsAnonymous == false && uID.Equals(activation.UserID))
                    {
                     return uID;   
                    }
                }
            }     

            setDefaultAccount(string.Empty);
            return string.Empty;
        }
        
        public static void setDefaultAccount(string defaultAccount)
        {
            MainWindow.Instance._settings.DefaultAccount = defaultAccount;
        }
        
    }
}
