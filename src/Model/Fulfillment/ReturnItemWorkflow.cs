using System;
using System.Runtime.InteropServices;

using DE.Model.VO;
using DE.Model.Utils;
using DE.View.Dialogs;

namespace DE.Model.Fulfillment
{
    /// <summary>
    /// Returns one borrowed book through a native return workflow, reacting to its state
    /// callbacks. Every ending state releases the workflow handle. On success the book is removed
    /// from its library and ReturnDone is raised.
    /// </summary>
    public class ReturnItemWorkflow
    {
        private BookRecordVO _item = null;
        private DeviceLibraryVO _deviceLibrary = null;
        private IntPtr CurrentRWHandler = IntPtr.Zero;
        /// <summary>
        /// Kept in a field so the delegate stays reachable for as long as native code holds its
        /// function pointer.
        /// </summary>
        private CallBackDelegate _callback;

        public event EventHandler ReturnDone;

        public ReturnItemWorkflow(BookRecordVO item, DeviceLibraryVO deviceLibrary)
        {
            _item = item;
            _deviceLibrary = deviceLibrary;
            _callback = new CallBackDelegate(ReturnItemWorkflowCallBack);
        }

        public void StartReturnItemWorkflow()
        {
            this.CurrentRWHandler = RMSDK_API.returnItem_createWorkflow(_callback);
            RMSDK_API.returnItem_startWorkflow(this.CurrentRWHandler, _item.Handle);
        }

        #region Callbacks
        /// <summary>
        /// The calling convention must match the native caller, or the stack is corrupted on
        /// return.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallBackDelegate(RETURNITEM_STATE newState, IntPtr handle, IntPtr param1, IntPtr param2);

        private void ReturnItemWorkflowCallBack(RETURNITEM_STATE newState, IntPtr handle, IntPtr param1, IntPtr param2)
        {
            switch (newState)
            {
                case RETURNITEM_STATE.RIS_DONE:
                    RMSDK_API.returnItem_releaseWorkflow(this.CurrentRWHandler);
                    MainDataProxy.Instance.RemoveBookRecord(_deviceLibrary, _item);
                    if (ReturnDone != null)
                    {
                        ReturnDone(this, EventArgs.Empty);
                    }
                    break;
                case RETURNITEM_STATE.RIS_CHECK_ACTIVATION:
                    RMSDK_API.returnItem_releaseWorkflow(this.CurrentRWHandler);
                    DialogFactory.NotActivatedtoReturn();
                    break;
                case RETURNITEM_STATE.RIS_FAILED:
                    // param1 carries an ANSI error text; only its first space-separated word is
                    // shown.
                    string errMsg = Marshal.PtrToStringAnsi(param1);
                    string errCode = errMsg == null ? null : errMsg.Split(new char[] { ' ' }, 2)[0];
                    RMSDK_API.returnItem_releaseWorkflow(this.CurrentRWHandler);
                    DialogFactory.FailtoReturn(errCode);
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
