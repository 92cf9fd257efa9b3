/*
 * Runs the native copy of one book into a library and keeps a copy dialog in step with it.
 * InitWorkflow must run first: it builds the dialog, hooks its buttons and creates the native
 * workflow handle with _callback. StartCopyWorkflow then starts the copy through CopyDataProxy.
 * The native side reports each state change to CopyWorkflowCallBack, which switches dialog pages,
 * collects errors and, at the end, moves MainWindow's copy queue on with CopyNext. User choices go
 * back to the native side through UpdateCopyWorkflow, and CleanUpWorkflow releases the handle and
 * the dialog.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using DE.Model.VO;
using DE.Model.Utils;
using DE.View.Copy;
using DE.ViewModel;
using DE.LocalResources;

namespace DE.Model.Copy
{
    public class CopyWorkflow
    {
        /// <summary>
        /// Record handle of the book being copied, set by StartCopyWorkflow and passed to the
        /// native start call.
        /// </summary>
        private IntPtr record_handle;
        /// <summary>
        /// Target library handle; comparing it with the primary library's handle picks "to
        /// computer" wording over "to device" wording throughout.
        /// </summary>
        private IntPtr lib_handle;

        /// <summary>
        /// Set by InitWorkflow and set to null by CleanUpWorkflow; the callback states use it
        /// without checking, so InitWorkflow must come before any callback.
        /// </summary>
        public DE.View.Copy.CopyDialog CurrentCopyDialog
        {
            get { return _cd; }
            set { _cd = value; }
        }

        /// <summary>
        /// Cdecl matches the native caller; param1 and param2 change meaning with the state: a
        /// progress double, an error code, or an error string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallBackDelegate(COPY_STATE newState, IntPtr handle, IntPtr param1, IntPtr param2);
        /// <summary>
        /// Held in a field so the delegate object passed to CreateCopyWorkflow stays reachable, and
        /// is not garbage collected, while native code may still call it.
        /// </summary>
        private CallBackDelegate _callback;

        private CopyDialog _cd = null;
        private CopyDataProxy CopyDataProxy = null;
        /// <summary>
        /// Book title used in progress, prompt and error text; set by StartCopyWorkflow.
        /// </summary>
        private string bookName;
        /// <summary>
        /// Filled by CS_REPORT_ERROR callbacks and shown when the last book finishes or the copy is
        /// cancelled; CleanUpWorkflow empties it.
        /// </summary>
        private List<CopyErrorVO> copyErrorList = new List<CopyErrorVO>();
        
        //Current copy workflow handle, copy book
        private IntPtr CurrentCWHandler = IntPtr.Zero;

        /// <summary>
        /// Read by the terminal callback states. When true, the error-or-cleanup branch runs even
        /// while books remain, and the rest of the queue is dropped instead of advanced.
        /// </summary>
        public bool isCanceled = false;

        /// <summary>
        /// Builds the callback delegate once, so the same instance is handed to CreateCopyWorkflow.
        /// </summary>
        public CopyWorkflow(CopyDataProxy copyDataProxy, IntPtr lib_handle)
        {
            this.CopyDataProxy = copyDataProxy;
            this.lib_handle = lib_handle;
            _callback = new CallBackDelegate(CopyWorkflowCallBack);
        }

        /// <summary>
        /// CurrentCWHandler stays IntPtr.Zero until InitWorkflow has created the native workflow,
        /// so call that first.
        /// </summary>
        public void StartCopyWorkflow(BookViewModel book, IntPtr tagHandle)
        {
            bookName = book.Title;
            record_handle = book.Book.Handle;
            this.CopyDataProxy.StartCopyWorkflow(CurrentCWHandler, record_handle, lib_handle, tagHandle);
        }

        /// <summary>
        /// Drops every remaining book in the queue, not just the current one, and re-enables the
        /// main window.
        /// </summary>
        public void CloseCopyWorkflow()
        {
            CleanUpWorkflow();
            
            MainWindow.Instance.copyBooks.Clear();
            MainWindow.Instance.IsEnabled = true;
        }

        /// <summary>
        /// Answers the duplicate prompt with CUA_NEXT and two unmanaged 32-bit ints: the option
        /// (CDO_DUPLICATE) and the checkbox flag (1 or 0). Marshal.SizeOf(int_size) gives the size
        /// of an int, 4, whatever value int_size holds. For example, isChecked true sends buffers
        /// holding CDO_DUPLICATE and 1.
        /// </summary>
        public void DuplicateCopy(bool isChecked)
        {
            int int_size = 1;
            IntPtr dataChecked = Marshal.AllocHGlobal(Marshal.SizeOf(int_size));
            if (isChecked)
                Marshal.WriteInt32(dataChecked, 1);
            else
                Marshal.WriteInt32(dataChecked, 0);
            IntPtr dataUserAction = Marshal.AllocHGlobal(Marshal.SizeOf(int_size));
            Marshal.WriteInt32(dataUserAction, (int)COPY_DUPLICATE_OPTION.CDO_DUPLICATE);

            this.CopyDataProxy.UpdateCopyWorkflow(CurrentCWHandler, COPY_USER_ACTION.CUA_NEXT, dataUserAction, dataChecked);
        }

        /// <summary>
        /// Same as DuplicateCopy, but sends CDO_REPLACE as the option.
        /// </summary>
        public void ReplaceCopy(bool isChecked)
        {
            int int_size = 1;
            IntPtr dataChecked = Marshal.AllocHGlobal(Marshal.SizeOf(int_size));
            if (isChecked)
                Marshal.WriteInt32(dataChecked, 1);
            else
                Marshal.WriteInt32(dataChecked, 0);
            IntPtr dataUserAction = Marshal.AllocHGlobal(Marshal.SizeOf(int_size));
            Marshal.WriteInt32(dataUserAction, (int)COPY_DUPLICATE_OPTION.CDO_REPLACE);

            this.CopyDataProxy.UpdateCopyWorkflow(CurrentCWHandler, COPY_USER_ACTION.CUA_NEXT, dataUserAction, dataChecked);
        }

        /// <summary>
        /// Same as DuplicateCopy, but sends CDO_SKIP as the option.
        /// </summary>
        public void SkipCopy(bool isChecked)
        {
            int int_size = 1;
            IntPtr dataChecked = Marshal.AllocHGlobal(Marshal.SizeOf(int_size));
            if (isChecked)
                Marshal.WriteInt32(dataChecked, 1);
            else
                Marshal.WriteInt32(dataChecked, 0);
            IntPtr dataUserAction = Marshal.AllocHGlobal(Marshal.SizeOf(int_size));
            Marshal.WriteInt32(dataUserAction, (int)COPY_DUPLICATE_OPTION.CDO_SKIP);

            this.CopyDataProxy.UpdateCopyWorkflow(CurrentCWHandler, COPY_USER_ACTION.CUA_NEXT, dataUserAction, dataChecked);
        }

        /// <summary>
        /// Passes the click to whichever page the dialog shows now; that page calls back into this
        /// object, such as Next or SkipCopy.
        /// </summary>
        void NextButtonClicked(object sender, System.EventArgs e)
        {
            this.CurrentCopyDialog.CurrentDialog.Next(this);
        }

        void CancelButtonClicked(object sender, System.EventArgs e)
        {
            this.CurrentCopyDialog.CurrentDialog.Cancel(this);
        }

        /// <summary>
        /// Moves the native workflow on with no payload, unlike the duplicate-option answers.
        /// </summary>
        public void Next()
        {
            this.CopyDataProxy.UpdateCopyWorkflow(CurrentCWHandler, COPY_USER_ACTION.CUA_NEXT, IntPtr.Zero, IntPtr.Zero);
        }

        public void Cancel()
        {
            this.CopyDataProxy.UpdateCopyWorkflow(CurrentCWHandler, COPY_USER_ACTION.CUA_CANCEL, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// The description shows the book's place in the queue as copyBookCount - copyBooks.Count +
        /// 1. With copyBookCount 5 and 3 books left in copyBooks, it reads 3 of 5. The dialog is
        /// not shown here; CS_PREPARE shows it.
        /// </summary>
        public void InitWorkflow()
        {
            CurrentCopyDialog = new CopyDialog();
            if (lib_handle == MainDataProxy.Instance.GetPrimaryLibrary().Handle)
            {
                this.CurrentCopyDialog.ShowCopytoComputerProgressDialog();
                CurrentCopyDialog.ViewModel.CopytoDesc = String.Format(CopyRes.STR_COPY_TO_COMPUTER_DESP, Convert.ToString(MainWindow.Instance.copyBookCount - MainWindow.Instance.copyBooks.Count + 1), Convert.ToString(MainWindow.Instance.copyBookCount));
            }
            else
            {
                this.CurrentCopyDialog.ShowCopytoDeviceProgressDialog();
                CurrentCopyDialog.ViewModel.CopytoDesc = String.Format(CopyRes.STR_COPY_TO_DEVICE_DESP, Convert.ToString(MainWindow.Instance.copyBookCount - MainWindow.Instance.copyBooks.Count + 1), Convert.ToString(MainWindow.Instance.copyBookCount));
            }
            this.CurrentCopyDialog.NextButtonClicked += new System.EventHandler(NextButtonClicked);
            this.CurrentCopyDialog.CancelButtonClicked += new System.EventHandler(CancelButtonClicked);
            // Creates the native workflow last, after the dialog and handlers exist, because
            // callbacks use CurrentCopyDialog.
            this.CurrentCWHandler = this.CopyDataProxy.CreateCopyWorkflow(_callback);
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates compare equal by
        /// target and method. Afterwards CurrentCopyDialog is null, so InitWorkflow is needed
        /// before another copy.
        /// </summary>
        public void CleanUpWorkflow()
        {
            this.CopyDataProxy.ReleaseCopyWorkflow(CurrentCWHandler);
            this.CurrentCopyDialog.NextButtonClicked -= new System.EventHandler(NextButtonClicked);
            this.CurrentCopyDialog.CancelButtonClicked -= new System.EventHandler(CancelButtonClicked);
            this.copyErrorList.Clear();
            if (CurrentCopyDialog.IsVisible)
            {
                this.CurrentCopyDialog.Close();
            }
            this.CurrentCopyDialog = null;
        }

        /// <summary>
        /// Shows the dialog only when it exists and is hidden, so repeated CS_PREPARE callbacks do
        /// not show it again.
        /// </summary>
        private void ShowDialog()
        {
            if (CurrentCopyDialog != null)
            {
                if (!CurrentCopyDialog.IsVisible)
                {
                    CurrentCopyDialog.Show();
                }
            }
        }

        /// <summary>
        /// Runs once per native state change; only the states listed do anything, and any other
        /// state is ignored.
        /// </summary>
        private void CopyWorkflowCallBack(COPY_STATE newState, IntPtr handle, IntPtr param1, IntPtr param2)
        {
            switch (newState)
            {                
                // Resets the progress page for a new book: description, preparing text, progress
                // 0, then makes the dialog visible.
                case COPY_STATE.CS_PREPARE:
                    if (lib_handle == MainDataProxy.Instance.GetPrimaryLibrary().Handle)
                    {
                        this.CurrentCopyDialog.ShowCopytoComputerProgressDialog();
                        CurrentCopyDialog.ViewModel.CopytoDesc = String.Format(CopyRes.STR_COPY_TO_COMPUTER_DESP, Convert.ToString(MainWindow.Instance.copyBookCount - MainWindow.Instance.copyBooks.Count + 1), Convert.ToString(MainWindow.Instance.copyBookCount));
                    }
                    else
                    {
                        this.CurrentCopyDialog.ShowCopytoDeviceProgressDialog();
                        CurrentCopyDialog.ViewModel.CopytoDesc = String.Format(CopyRes.STR_COPY_TO_DEVICE_DESP, Convert.ToString(MainWindow.Instance.copyBookCount - MainWindow.Instance.copyBooks.Count + 1), Convert.ToString(MainWindow.Instance.copyBookCount));
                    }
                    CurrentCopyDialog.ViewModel.ProgressContent = String.Format(Properties.Resources.STR_PREPARING0, bookName);
                    CurrentCopyDialog.ViewModel.ProgressValue = 0;
                    ShowDialog();
                    break;
                case COPY_STATE.CS_SHOW_PROGRESS:
                    if (lib_handle == MainDataProxy.Instance.GetPrimaryLibrary().Handle)
                    {
                        this.CurrentCopyDialog.ShowCopytoComputerProgressDialog();
                        CurrentCopyDialog.ViewModel.ProgressContent = String.Format(Properties.Resources.STR_COPYING0TOCOMPUTER, bookName);
                    }
                    else
                    {
                        this.CurrentCopyDialog.ShowCopytoDeviceProgressDialog();
                        CurrentCopyDialog.ViewModel.ProgressContent = String.Format(Properties.Resources.STR_COPYING0TODEVICE, bookName);
                    }
                    // param1 points to a native double read as a fraction; 0.42 becomes 42 on the
                    // progress bar.
                    CurrentCopyDialog.ViewModel.ProgressValue = (double)Marshal.PtrToStructure(param1, typeof(double)) * 100;
                    break;
                // Shows the duplicate prompt; the user's answer returns through DuplicateCopy,
                // ReplaceCopy or SkipCopy.
                case COPY_STATE.CS_SHOW_FILE_DUPLICATION_OPTIONS:                    
                    CurrentCopyDialog.ShowCopyDuplicateDialog();
                    if (lib_handle == MainDataProxy.Instance.GetPrimaryLibrary().Handle)
                    {
                        CurrentCopyDialog.ViewModel.CopytoTitle = CopyRes.STR_COPY_TO_COMPUTER;
                        CurrentCopyDialog.ViewModel.CopytoDesc = String.Format(CopyRes.STR_COPY_TO_COMPUTER_DESP, Convert.ToString(MainWindow.Instance.copyBookCount - MainWindow.Instance.copyBooks.Count + 1), Convert.ToString(MainWindow.Instance.copyBookCount));
                        CurrentCopyDialog.ViewModel.CopytoProp = String.Format(CopyRes.STR_COPY_TO_COMPUTER_PROP, bookName);
                    }
                    else
                    {
                        CurrentCopyDialog.ViewModel.CopytoTitle = CopyRes.STR_COPY_TO_DEVICE;
                        CurrentCopyDialog.ViewModel.CopytoDesc = String.Format(CopyRes.STR_COPY_TO_DEVICE_DESP, Convert.ToString(MainWindow.Instance.copyBookCount - MainWindow.Instance.copyBooks.Count + 1), Convert.ToString(MainWindow.Instance.copyBookCount));
                        CurrentCopyDialog.ViewModel.CopytoProp = String.Format(CopyRes.STR_COPY_TO_DEVICE_PROP, bookName);
                    }
                    break;
                // param1 points to an int error code. A code not listed leaves errMsg empty.
                // param2 is read as an ANSI string and kept as the error's detail.
                case COPY_STATE.CS_REPORT_ERROR:
                    int error_code = Marshal.ReadInt32(param1);
                    string errMsg = string.Empty;
                    switch (error_code)
                    {
                        case (int)COPY_ERROR.CE_COPY_NOT_ALLOWED:
                            errMsg = CopyRes.STR_COPY_NOT_ALLOWED;
                            break;
                        case (int)COPY_ERROR.CE_FAILED_TO_ADD_TARGET_LIBRARY:
                            errMsg = CopyRes.STR_FAILED_TO_ADD_TARGET_LIBRARY;
                            break;
                        case (int)COPY_ERROR.CE_FAILED_TO_READ_SRC_FILE:
                            errMsg = CopyRes.STR_FAILED_TO_READ_SRC_FILE;
                            break;
                        case (int)COPY_ERROR.CE_FAILED_TO_WRITE_DEST_FILE:
                            errMsg = CopyRes.STR_FAILED_TO_WRITE_DEST_FILE;
                            break;
                        case (int)COPY_ERROR.CE_FATAL_ERROR:
                            errMsg = CopyRes.STR_FATAL_ERROR;
                            break;
                        case (int)COPY_ERROR.CE_TARGET_PARTITION_REMOVED:
                            errMsg = CopyRes.STR_TARGET_PARTITION_REMOVED;
                            break;
                        // For this error only, the message comes from the first word of param2
                        // through getErrorMessage.
                        case (int)COPY_ERROR.CE_FAILED_TO_AUTHORIZE_TAGET_DEVICE:                            
                            errMsg = getErrorMessage(Marshal.PtrToStringAnsi(param2));
                            break;
                    }
                    CopyErrorVO error_vo = new CopyErrorVO(bookName, errMsg, Marshal.PtrToStringAnsi(param2));
                    copyErrorList.Add(error_vo);
                    // Shows the error list at once only when fewer than two books remain, meaning
                    // this is the last one; otherwise errors pile up for the end.
                    if (MainWindow.Instance.copyBooks.Count < 2)
                    {
                        CurrentCopyDialog.ShowCopyErrorDialog(copyErrorList);
                        if (lib_handle == MainDataProxy.Instance.GetPrimaryLibrary().Handle)
                        {
                            CurrentCopyDialog.ViewModel.CopyErrorDesp = CopyRes.STR_COPY_TO_COMPUTER_ERROR;
                        }
                        else
                        {
                            CurrentCopyDialog.ViewModel.CopyErrorDesp = CopyRes.STR_COPY_TO_DEVICE_ERROR;
                        }
                    }

                    MainWindow.Instance.CopyNext();

                    break;
                // Every end state, success or not, closes out the current book the same way.
                case COPY_STATE.CS_DONE:
                case COPY_STATE.CS_SKIPPED:
                case COPY_STATE.CS_CANCELLED:
                case COPY_STATE.CS_LIBRARY_PARTITION_REMOVED:
                    // On the last book or after cancel, a non-empty error list keeps the dialog
                    // open to show errors; with no errors the workflow is cleaned up.
                    if (MainWindow.Instance.copyBooks.Count < 2 || isCanceled)
                    {
                        //show error list
                        if (copyErrorList.Count > 0)
                        {                            
                            CurrentCopyDialog.ShowCopyErrorDialog(copyErrorList);
                            if (lib_handle == MainDataProxy.Instance.GetPrimaryLibrary().Handle)
                            {
                                CurrentCopyDialog.ViewModel.CopyErrorDesp = CopyRes.STR_COPY_TO_COMPUTER_ERROR;
                            }
                            else
                            {
                                CurrentCopyDialog.ViewModel.CopyErrorDesp = CopyRes.STR_COPY_TO_DEVICE_ERROR;
                            }
                        }
                        else
                            CleanUpWorkflow();
                    }

                    // Cancel empties the queue; otherwise CopyNext starts the next book.
                    if(isCanceled)
                        MainWindow.Instance.copyBooks.Clear();
                    else
                        MainWindow.Instance.CopyNext();                   

                    MainWindow.Instance.IsEnabled = true;
                    break;
                case COPY_STATE.CS_SHOW_DEVICE_AUTHORIZING_PROGRESS:                    
                    CurrentCopyDialog.ShowCopyAuthorizingDialog();
                    break;
                // After authorizing, the dialog returns to the device progress page with the
                // copying text.
                case COPY_STATE.CS_AUTHORIZING_DEVICE_DONE:
                    CurrentCopyDialog.ShowCopytoDeviceProgressDialog();
                    CurrentCopyDialog.ViewModel.ProgressContent = String.Format(Properties.Resources.STR_COPYING0TODEVICE, bookName);
                    break;
                default:
                    break;            
            }
        }

        /*
        Following two errommsg are supported:
        ("E_ADEPT_NETWORK") Network Connection be Unavailable
        ("E_ACT_TOO_MANY_ACTIVATIONS") Maximum Device Authorizations Reached
        */
        public string getErrorMessage(string errMsg)
        {
            String errType = null;
            String message = null;

            String[] sub_errMsgs = null;
            if (errMsg != null)
            {
                sub_errMsgs = errMsg.Split(new char[] { ' ' }, 2);
                if (sub_errMsgs != null)
                {
                    if (sub_errMsgs.Length > 0)
                        errType = sub_errMsgs[0];
                    if (sub_errMsgs.Length > 1)
                        message = sub_errMsgs[1];
                }
            }           
            if (errType == "E_ADEPT_NETWORK")
                return ActivationRes.STR_ERROR_DEVICE_COPY_ACT_CONNECT;
            else if (errType == "E_ACT_TOO_MANY_ACTIVATIONS") //limit a number of total authorized computer/device 
                return ActivationRes.STR_ERROR_DEVICE_COPY_ACT_LIMIT;
            else
                return ActivationRes.STR_ERROR_DEVICE_COPY_ACT_DEFAULT;
        }
    }
}
