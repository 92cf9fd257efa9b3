/*
 * Runs the device and computer activation, deactivation and activation-info flows by pairing a
 * modal DeviceActivationDialog with a workflow created through DrmDataProxy. Each flow starts with
 * InitWorkflow, which creates the dialog and wires its Next and Cancel buttons. The activation
 * flow then creates and starts a workflow, and the registered callback switches the dialog page
 * each time the workflow reports a new state. Button clicks are forwarded to the dialog's current
 * page together with this object, and Next, Cancel, Activate and Upgrade send user actions to the
 * workflow, passing their data in unmanaged memory. A done or failed state releases the workflow
 * on a later timer tick, and the flows end in CleanUpWorkflow, which closes the dialog and raises
 * DeviceWorkFlowDone or DeviceWorkFlowFailed.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using DE.Model.VO;
using DE.View.Activation;
using DE.Model.Utils;
using DE.View.Dialogs;

namespace DE.Model.Activation
{
    public class DeviceActivationWorkflow
    {
        
        /**************工作流初始化起点*****************/
        public DeviceActivationWorkflow(DRMDataProxy drmDataProxy, ACT_TYPE type, IntPtr handle)
        {
            this.DrmDataProxy = drmDataProxy;
            this.type = type;
            // The same handle is the device the workflow is created for and the one IsDeviceExist
            // looks up in the device library.
            this.handle = handle;

            //初始化激活工作流回调
            _callback = DeviceActivationWorkflowCallBack;
        }

        /// <summary>
        /// Raised only by CleanUpWorkflow, always with null event arguments.
        /// </summary>
        public event EventHandler DeviceWorkFlowDone;
        public event EventHandler DeviceWorkFlowFailed;

        private DeviceActivationDialog CurrentActivationDialog
        {
            get
            {
                return _ad;
            }
            set
            {
                _ad = value;
            }
        }

        /// <summary>
        /// Set by Activate and Upgrade, and shown on the computer authorizing success page.
        /// </summary>
        private string UserName = null;
        /// <summary>
        /// Set only by Upgrade, to the anonymous activation's user ID.
        /// </summary>
        private string UserID = null;
        private DRMDataProxy DrmDataProxy = null;
        private ACT_TYPE type = ACT_TYPE.UNKNOWN;
        private DeviceActivationDialog _ad = null;
        /// <summary>
        /// Defers releasing the workflow until after the callback that reported the final state;
        /// see CloseActivationWorkflow.
        /// </summary>
        private DispatcherTimer Timer = new DispatcherTimer();
        /// <summary>
        /// Carries the success flag from CloseActivationWorkflow to Timer_OnTick, which passes it
        /// to CleanUpWorkflow.
        /// </summary>
        private bool ActivationWorkflowResult = true;

        #region 领取激活
        /**
         * 显示设备的授权信息
         * */
        public void StartShowDeviceActivationInfoWorkflow(IntPtr handle)
        {
            // If the proxy returns null, no dialog is created or shown and neither completion
            // event is raised.
            ObservableCollection<ActivationVO> list = DrmDataProxy.DeviceActivationList(handle);

            if (list != null)
            {
                InitWorkflow();
                CurrentActivationDialog.ShowDeviceActivationInfoDialog(list);
                // Blocks until the dialog closes, because ShowDialog shows it modally.
                ShowDialog();
            }
        }

        public void ShowChooseActivationAccountDialog()
        {
            // Reads the proxy's ActivationList instead of querying per device, and does not create
            // a dialog, so InitWorkflow must already have run; a null list leaves the current page
            // unchanged.
            ObservableCollection<ActivationVO> list = DrmDataProxy.ActivationList;

            if (list != null)
            {
                CurrentActivationDialog.ShowChooseActivationAccountDialog(list);
            }
        }

        public void CloseActivationInfoWorkflow()
        {
            CleanUpWorkflow(true);
        }

        #endregion

        #region 解除激活

        /// <summary>
        /// Captured when device authorizing progress begins and shown later on the device success
        /// page.
        /// </summary>
        private string activatedAccountName = "";

        public bool IsDeviceExist(IntPtr handle)
        {
            // Linear search by handle; returns false for an empty library list.
            foreach (DeviceLibraryVO zDevice in MainDataProxy.Instance.ApplicationVO.DeviceLibraryList)
            {
                if (zDevice.DeviceHandle == handle)
                {
                    return true;
                }
            }
            return false;
        }

        public void DeactivateDevice()
        {
            if (IsDeviceExist(handle))
            {
                // The device is deactivated only if it is still in the library, and success is
                // shown without checking any result.
                DrmDataProxy.DeactiveDevice(handle);
                CurrentActivationDialog.ShowDeviceDeactiveSuccDialog();
            }
            else
            {
                DialogFactory.DeviceUnpluggedErase();
                // Cleanup passes true here, so DeviceWorkFlowDone is raised even though the device
                // was unplugged.
                CloseDeactiveDeviceWorkflow();
            }
            
        }

        /// <summary>
        /// Starts the deactivate device workflow.
        /// </summary>
        public void StartDeactivateDeviceWorkflow()
        {
            InitWorkflow();
            CurrentActivationDialog.ShowDeviceDeactiveDialog();
            ShowDialog();
        }

        public void CloseDeactiveDeviceWorkflow()
        {
            CleanUpWorkflow(true);
        }

        #endregion

        #region 激活设备与激活电脑

        /// <summary>
        /// IntPtr.Zero while no workflow is live; reset after the workflow is released in
        /// Timer_OnTick.
        /// </summary>
        private IntPtr CurrentAWHandler = IntPtr.Zero;

        public void StartActivationWorkflow()
        {
            // The dialog must exist before the workflow is created, because the callback draws on
            // it as soon as states arrive.
            InitWorkflow();
            CurrentAWHandler = DrmDataProxy.CreateDeviceActivationWorkflow(handle, _callback);
            // Any other type, such as UNKNOWN, leaves the workflow created but never started, so
            // no callback arrives and no completion event is raised.
            switch (type)
            {
                case ACT_TYPE.ON_DEMAND_UPGRADE_DEVICE:
                    DrmDataProxy.StartDeviceActivationWorkflow(CurrentAWHandler, DEVICE_ACTIVATION_WORKFLOWS.DAW_AUTHORIZE_COMPUTER_ANONYMOUS_DEVICE);
                    break;
                case ACT_TYPE.ON_AUTHORIZE_DEVICE:
                    DrmDataProxy.StartDeviceActivationWorkflow(CurrentAWHandler, DEVICE_ACTIVATION_WORKFLOWS.DAW_AUTHORIZE_DEVICE);
                    break;
                case ACT_TYPE.ON_AUTHORIZE_COMPUTER_DEVICE:
                    DrmDataProxy.StartDeviceActivationWorkflow(CurrentAWHandler, DEVICE_ACTIVATION_WORKFLOWS.DAW_AUTHORIZE_COMPUTER_DEVICE);
                    break;
            }

        }

        private void CloseActivationWorkflow(bool isSucc)
        {
            ActivationWorkflowResult = isSucc;
            // Disabling the dialog blocks user input during the short wait before cleanup.
            CurrentActivationDialog.IsEnabled = false;
            // A 20 ms interval moves release and cleanup out of the current callback and onto a
            // later dispatcher tick.
            Timer.Interval = new TimeSpan(0, 0, 0, 0, 20);
            Timer.Tick += Timer_OnTick;
            Timer.Start();
        }

        void Timer_OnTick(object sender, EventArgs e)
        {
            // Unsubscribing first runs the tick once per close and keeps a later
            // CloseActivationWorkflow from stacking a second handler.
            Timer.Tick -= Timer_OnTick;
            Timer.Stop();

            // Releases the native workflow before cleanup raises the completion event.
            DrmDataProxy.ReleaseDeviceActivationWorkflow(CurrentAWHandler);
            CurrentAWHandler = IntPtr.Zero;
            CleanUpWorkflow(ActivationWorkflowResult);
        }

        #endregion

        #region 激活工作流回调

        private void NextButtonClicked(object sender, EventArgs e)
        {
            // Passes this workflow so the current page can call back into Next, Cancel, Activate
            // or Upgrade.
            CurrentActivationDialog.CurrentDialog.Next(this);
        }

        private void CancelButtonClicked(object sender, EventArgs e)
        {
            CurrentActivationDialog.CurrentDialog.Cancel(this);
        }

        public void Next(string account)
        {
            IntPtr ip1 = IntPtr.Zero;

            // An empty account sends a null pointer instead of an empty ANSI string.
            if (account != string.Empty)
                ip1 = Marshal.StringToHGlobalAnsi(account);

            DrmDataProxy.UpdateDeviceActivationWorkflow(CurrentAWHandler,
                                                        DEVICE_ACTIVATION_USER_ACTION.DAUA_NEXT, ip1,
                                                        IntPtr.Zero);
            // The buffer is freed right after the call, so the workflow may only read it while
            // UpdateDeviceActivationWorkflow runs.
            if (ip1 != IntPtr.Zero)
                Marshal.FreeHGlobal(ip1);
        }
        public void Next()
        {
            DrmDataProxy.UpdateDeviceActivationWorkflow(CurrentAWHandler,
                                                        DEVICE_ACTIVATION_USER_ACTION.DAUA_NEXT, IntPtr.Zero,
                                                        IntPtr.Zero);
        }

        /// <summary>
        /// Sends a cancel action and leaves the workflow to report the resulting state through the
        /// callback.
        /// </summary>
        public void Cancel()
        {
            DrmDataProxy.UpdateDeviceActivationWorkflow(CurrentAWHandler,
                                            DEVICE_ACTIVATION_USER_ACTION.DAUA_CANCEL, IntPtr.Zero,
                                            IntPtr.Zero);
        }

        #endregion

        #region Private Functions
        private void InitWorkflow()
        {
            // Each flow gets a new dialog; the previous one was closed and dropped by
            // CleanUpWorkflow.
            CurrentActivationDialog = new DeviceActivationDialog();
            CurrentActivationDialog.NextButtonClicked += NextButtonClicked;
            CurrentActivationDialog.CancelButtonClicked += CancelButtonClicked;
        }
        private void CleanUpWorkflow(bool isSucc)
        {
            /** 激活工作流清理 */
            CurrentActivationDialog.NextButtonClicked -= NextButtonClicked;
            // Unhooking stops the old dialog's buttons from driving this workflow after cleanup.
            CurrentActivationDialog.CancelButtonClicked -= CancelButtonClicked; ;
            if (CurrentActivationDialog.IsVisible)
            {
                CurrentActivationDialog.Close();
            }

            // After this, InitWorkflow must run again before any method that uses
            // CurrentActivationDialog.
            CurrentActivationDialog = null;

            if (isSucc)
            {
                if (DeviceWorkFlowDone != null)
                {
                    DeviceWorkFlowDone(this, null);
                }
            }
            else
            {
                if (DeviceWorkFlowFailed != null)
                {
                    DeviceWorkFlowFailed(this, null);
                }
            }
        }

        private void ShowDialog()
        {
            // The visibility check stops a second ShowDialog on a window that is already showing,
            // which WPF rejects; later callbacks only change the page of the open dialog.
            if (CurrentActivationDialog != null && !CurrentActivationDialog.IsVisible)
            {
                CurrentActivationDialog.ShowDialog();
                // After the dialog closes, focus moves to the bookshelves list when the device is
                // no longer in the library.
                if (!IsDeviceExist(handle))
                    MainWindow.Instance.listBoxBookshelves.Focus();
            }
        }

        public void Activate(string adobeID, string password, string authprovider)
        {
            UserAuth Data = new UserAuth();
            Data.username = adobeID;
            Data.password = password;
            Data.authprovider = authprovider;

            // The credentials are copied into an unmanaged buffer in the UserAuth layout and freed
            // as soon as the call returns.
            IntPtr ip0 = Marshal.AllocHGlobal(Marshal.SizeOf(Data));
            Marshal.StructureToPtr(Data, ip0, false);

            IntPtr ip1 = IntPtr.Zero;

            DrmDataProxy.UpdateDeviceActivationWorkflow(CurrentAWHandler,
                                                        DEVICE_ACTIVATION_USER_ACTION.DAUA_NEXT, ip0,
                                                        ip1);
            Marshal.FreeHGlobal(ip0);
            Marshal.FreeHGlobal(ip1);
            // Recorded after the call, and used by the success page for the computer authorizing
            // state.
            UserName = adobeID;
        }

        public void Upgrade(string adobeID, string password, string authprovider)
        {
            UserAuth Data = new UserAuth();
            Data.username = adobeID;
            Data.password = password;
            Data.authprovider = authprovider;

            IntPtr ip0 = Marshal.AllocHGlobal(Marshal.SizeOf(Data));
            Marshal.StructureToPtr(Data, ip0, false);

            ActivationVO anonActivation = ActivationManager.Instance.getAnonymousActivation();
            // Without an anonymous activation no action is sent, and the buffer is only freed.
            if (anonActivation != null)
            {
                string anonUserID = anonActivation.UserID;
                IntPtr ip1 = Marshal.StringToHGlobalAnsi(anonUserID);
                DrmDataProxy.UpdateDeviceActivationWorkflow(CurrentAWHandler,
                                                    DEVICE_ACTIVATION_USER_ACTION.DAUA_NEXT, ip0,
                                                    ip1);
                Marshal.FreeHGlobal(ip0);
                Marshal.FreeHGlobal(ip1);
                UserName = adobeID;
                UserID = anonUserID;
            }
            else
            {
                Marshal.FreeHGlobal(ip0);
            }
        }

        /// <summary>
        /// Cdecl matches the calling convention expected by the unmanaged caller of this delegate
        /// type.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallBackDelegate(DEVICE_ACTIVATION_STATE newState, IntPtr handle, IntPtr param1, IntPtr param2);

        private IntPtr handle;
   
        /// <summary>
        /// Maps each workflow state to a dialog page or to closing the workflow; states not listed
        /// are ignored.
        /// </summary>
        private void DeviceActivationWorkflowCallBack(DEVICE_ACTIVATION_STATE newState, IntPtr handle,
                                                           IntPtr param1,
                                                           IntPtr param2)
        {
            switch (newState)
            {
                case DEVICE_ACTIVATION_STATE.DAS_INPUT_USER_PASSWORD:
                    bool hasVendorUpgrade = false;
                    bool hasDemandUpgrade = false;
                    // Each flag pointer holds an int, and only the value 1 counts as true; a null
                    // pointer means false.
                    if (param1 != IntPtr.Zero && Marshal.ReadInt32(param1) == 1)
                        hasVendorUpgrade = true;
                    if (param2 != IntPtr.Zero && Marshal.ReadInt32(param2) == 1)
                        hasDemandUpgrade = true;

                    CurrentActivationDialog.ShowUserPasswdDialog(type, hasVendorUpgrade, hasDemandUpgrade);
                    ShowDialog();

                    break;
                case DEVICE_ACTIVATION_STATE.DAS_SHOW_COMPUTER_DEVICE_AUTHORIZING_SUCCESS:
                    CurrentActivationDialog.ShowActivationSuccDialog(UserName);
                    break;
                case DEVICE_ACTIVATION_STATE.DAS_AUTHORIZE_DEVICE_CHOOSE_ACCOUNT:
                    ShowChooseActivationAccountDialog();
                    ShowDialog();
                    break;
                case DEVICE_ACTIVATION_STATE.DAS_SHOW_COMPUTER_AUTHORIZING_PROGRESS:
                    CurrentActivationDialog.ShowActivationWaitingDialog();
                    break;
                case DEVICE_ACTIVATION_STATE.DAS_SHOW_DEVICE_AUTHORIZING_PROGRESS:
                    // The chosen account name is read before the dialog switches to the waiting
                    // page.
                    activatedAccountName = CurrentActivationDialog.ActivatedAccountName();
                    CurrentActivationDialog.ShowDeviceActivationWaitingDialog();
                    break;
                case DEVICE_ACTIVATION_STATE.DAS_SHOW_DEVICE_AUTHORIZING_SUCCESS:
                    CurrentActivationDialog.ShowDeviceActivationSuccDialog(activatedAccountName);
                    break;
                // Done and failed both close the workflow and differ only in which completion
                // event is raised.
                case DEVICE_ACTIVATION_STATE.DAS_DONE:
                    CloseActivationWorkflow(true);
                    break;
                case DEVICE_ACTIVATION_STATE.DAS_FAILED:
                    CloseActivationWorkflow(false);
                    break;
                case DEVICE_ACTIVATION_STATE.DAS_SHOW_DEVICE_AUTHORIZING_ERROR:
                case DEVICE_ACTIVATION_STATE.DAS_SHOW_COMPUTER_AUTHORIZING_ERROR:
                    // For both error states param1 points to an ANSI error message.
                    string error_message = Marshal.PtrToStringAnsi(param1);
                    CurrentActivationDialog.ShowActivationErrorDialog(error_message);
                    break;
                case DEVICE_ACTIVATION_STATE.DAS_COMPUTER_ANONMOUS_UPGRADE_CONFIRMATION:
                    CurrentActivationDialog.ShowAnonUpgradeConfirmDialog();
                    ShowDialog();
                    break;
            }
        }

        /// <summary>
        /// Holds the delegate for this object's lifetime; a delegate handed to unmanaged code must
        /// stay referenced or it may be collected.
        /// </summary>
        private CallBackDelegate _callback;

        #endregion
    }
}
