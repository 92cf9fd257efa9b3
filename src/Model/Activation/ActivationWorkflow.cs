/*
 * Runs account activation through a native DRM workflow reached via DrmDataProxy, and shows each
 * step in one ActivationDialog window. The native side reports every new state to
 * ActivationWorkflowCallBack, which switches the dialog to the matching page. Clicks on that page
 * come back through Next, Cancel, GoBack, Activate, Upgrade or AnonActivate, which call
 * UpdateActivationWorkflow on the same handle. A Start method has to run first, because
 * InitWorkflow creates the dialog and wires its buttons. CleanUpWorkflow unhooks and drops the
 * dialog and raises WorkFlowDone or WorkFlowFailed. Deactivation and the account info page use the
 * dialog without creating a native handle.
 */
using System;
using System.Collections.ObjectModel;
using DE.View.Activation;
using DE.Model.VO;
using DE.View.Utils;
using DE.Model.Utils;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using DE.Model.Fulfillment;

namespace DE.Model.Activation
{
    public class ActivationWorkflow
    {
        /// <summary>
        /// Matches the native callback signature; Cdecl tells the marshaller how the unmanaged side
        /// calls it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CallBackDelegate(ACTIVATION_STATE newState, IntPtr handle, IntPtr param1, IntPtr param2);
        
        /// <summary>
        /// Holds the delegate for as long as this object lives, so the garbage collector cannot
        /// collect it while the native workflow still calls through the pointer made from it.
        /// </summary>
        private CallBackDelegate _callback;
        /// <summary>
        /// UserName is set by Activate and Upgrade and shown on the success page; UserID comes from
        /// the constructor, from Upgrade, or from the activation list at success.
        /// </summary>
        private string UserName = null;
        private string UserID = null;
        /// <summary>
        /// Created by InitWorkflow and set to null by CleanUpWorkflow, so callbacks and public
        /// methods that use it need a started workflow.
        /// </summary>
        private ActivationDialog _ad = null;
        
        private DRMDataProxy DrmDataProxy = null;
        /// <summary>
        /// Picks the native workflow that StartActivationWorkflow starts, and whether Activate
        /// sends a user ID.
        /// </summary>
        private ACT_TYPE type = ACT_TYPE.UNKNOWN;
        private BookRecordVO BookToOpen = null;
        /// <summary>
        /// Handle from CreateActivationWorkflow that every UpdateActivationWorkflow call targets;
        /// reset to zero once released after a terminal state.
        /// </summary>
        private IntPtr CurrentAWHandler = IntPtr.Zero;

        /// <summary>
        /// Raised by CleanUpWorkflow with null EventArgs when a flow ends successfully;
        /// workFlowFailed is raised on failure instead.
        /// </summary>
        private event EventHandler workFlowDone;
        public event EventHandler WorkFlowDone
        {
            add
            {
                workFlowDone += value;
            }
            remove
            {
                workFlowDone -= value;
            }
        }

        private event EventHandler workFlowFailed;
        public event EventHandler WorkFlowFailed
        {
            add
            {
                workFlowFailed += value;
            }
            remove
            {
                workFlowFailed -= value;
            }
        }

        /// <summary>
        /// Shows the page for each new native state in the one dialog window. Cases that call
        /// ShowDialog open the window modally if it is not yet visible; the others only swap the
        /// page in a window that is already open. The meaning of param1 and param2 depends on the
        /// state: flags, an error string, or nothing.
        /// </summary>
        private void ActivationWorkflowCallBack(ACTIVATION_STATE newState, IntPtr handle, IntPtr param1, IntPtr param2)
        {
            switch (newState)
            {
                case ACTIVATION_STATE.AS_USER_PASSWORD:
                    {
                        // Non-zero param1 and param2 reach the page as two boolean flags.
                        CurrentActivationDialog.ShowUserPasswdDialog(type, param1 != IntPtr.Zero, param2 != IntPtr.Zero);
                        ShowDialog();
                    }
                    break;
                case ACTIVATION_STATE.AS_ANON_USER_PASSWORD:
                    {
                        CurrentActivationDialog.ShowUserPasswdDialog(type, param1 != IntPtr.Zero, param2 != IntPtr.Zero);
                        ShowDialog();
                    }
                    break;
                case ACTIVATION_STATE.AS_OPEN_BOOK_USER_PASSWORD:
                    {
                        // The open-book variant also passes the book title and the reader's DRM
                        // user ID from getBookUUID.
                        CurrentActivationDialog.ShowUserPasswdDialog(type, getBookTitle(BookToOpen), getBookUUID(BookToOpen),param1 != IntPtr.Zero, param2 != IntPtr.Zero);
                    }
                    break;
                case ACTIVATION_STATE.AS_SHOW_PROGRESS:
                    {
                        CurrentActivationDialog.ShowActivationWaitingDialog();
                    }
                    break;
                case ACTIVATION_STATE.AS_SHOW_LINK_ACCOUNTS_PROGRESS:
                    {
                        CurrentActivationDialog.ShowActivationWaitingDialog();
                    }
                    break;
                case ACTIVATION_STATE.AS_SHOW_SUCCESS:
                    {
                        // The account just activated becomes the default only when no default is
                        // set yet. Deactivate clears the default to empty so that this can happen
                        // again. Without a UserID (on demand), it is the ID of the new record for
                        // the user name.
                        if (UserID == null)
                            foreach (ActivationVO act in DrmDataProxy.ActivationList)
                                if (act.UserName == UserName) UserID = act.UserID;
                        if (FulfillmentWorkflow.getDefaultAccount() == string.Empty && UserID != null) FulfillmentWorkflow.setDefaultAccount(UserID);
                        CurrentActivationDialog.ShowActivationSuccDialog(UserName);
                    }
                    break;
                case ACTIVATION_STATE.AS_SHOW_ERRORS:
                    {
                        // param1 is read as a null-terminated ANSI string and copied into a
                        // managed string; this code does not free it.
                        string ers = Marshal.PtrToStringAnsi(param1);
                        CurrentActivationDialog.ShowActivationErrorDialog(ers);
                    }
                    break;
                case ACTIVATION_STATE.AS_USER_PASSWORD_CANCEL_CONFIRMATION:
                    {
                        // The three book cancel confirmations share a page that names the book;
                        // with no book the title is null.
                        CurrentActivationDialog.ShowActivationCancelConfirmDialog(getBookTitle(BookToOpen));
                    }
                    break;
                case ACTIVATION_STATE.AS_OPEN_BOOK_CANCEL_CONFIRMATION:
                    {
                        CurrentActivationDialog.ShowActivationCancelConfirmDialog(getBookTitle(BookToOpen));
                    }
                    break;
                case ACTIVATION_STATE.AS_NEED_ACTIVATION_CANCEL_CONFIRMATION:
                    {
                        CurrentActivationDialog.ShowActivationCancelConfirmDialog(getBookTitle(BookToOpen));
                    }
                    break;
                case ACTIVATION_STATE.AS_ANON_USER_PASSWORD_CANCEL_CONFIRMATION:
                    {
                        CurrentActivationDialog.ShowAnonUpgradeCancelConfirmDialog();
                    }
                    break;
                case ACTIVATION_STATE.AS_ANON_WARNING:
                    {
                        CurrentActivationDialog.ShowAnonUpgradeConfirmDialog();
                        ShowDialog();
                    }
                    break;
                case ACTIVATION_STATE.AS_ANON_UPGRADE_CONFIRMATION:
                    {
                        CurrentActivationDialog.ShowAnonUpgradeConfirmDialog();
                        ShowDialog();
                    }
                    break;
                case ACTIVATION_STATE.AS_ANON_ACTIVATE_CONFIRMATION:
                    {
                        CurrentActivationDialog.ShowAnonActivationConfirmDialog();
                    }
                    break;
                case ACTIVATION_STATE.AS_NEED_ACTIVATION:
                    {
                        CurrentActivationDialog.ShowOpenBookActivationConfirmDialog(getBookTitle(BookToOpen));
                        ShowDialog();
                    }
                    break;
                case ACTIVATION_STATE.AS_CHECK_LINK_ACCOUNTS:
                    {
                        // The user ID lives in unmanaged memory only for the length of this call
                        // and is freed as soon as UpdateActivationWorkflow returns; a null UserID
                        // gives a zero pointer.
                        IntPtr param = Marshal.StringToHGlobalAnsi(UserID);
                        DrmDataProxy.UpdateActivationWorkflow(CurrentAWHandler, ACTIVATION_USER_ACTION.AUA_NEXT, param, IntPtr.Zero);
                        Marshal.FreeHGlobal(param);
                        ShowDialog();
                    }
                    break;
                case ACTIVATION_STATE.AS_FAILED:
                    {
                        // Failed and Done both end the flow; they differ only in which event
                        // CleanUpWorkflow raises later.
                        CloseActivationWorkflow(false);
                    }
                    break;
                case ACTIVATION_STATE.AS_DONE:
                    {
                        CloseActivationWorkflow(true);
                    }
                    break;
            }
        }
        
        private ActivationDialog CurrentActivationDialog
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
        /// The book supplies the title shown on pages, and the user ID is sent to the native
        /// workflow when linking accounts or activating.
        /// </summary>
        public ActivationWorkflow(DRMDataProxy drmDataProxy, ACT_TYPE type, BookRecordVO book, string userID)
            : this(drmDataProxy, type)
        {
            BookToOpen = book;
            UserID = userID;
        }

        public ActivationWorkflow(DRMDataProxy drmDataProxy, ACT_TYPE type)
        {
            DrmDataProxy = drmDataProxy;
            this.type = type;
            // Built once and reused for every native workflow this object creates.
            _callback = new CallBackDelegate(ActivationWorkflowCallBack);
        }

        /// <summary>
        /// Needs the dialog from an earlier Start call; a null activation list shows nothing.
        /// </summary>
        public void ShowChangingDefaultAccountDialog()
        {
            ObservableCollection<ActivationVO> list = DrmDataProxy.ActivationList;
            if (list != null) {
                CurrentActivationDialog.ShowChangingDefaultAccountDialog(list);
            }
        }

        /// <summary>
        /// Lists activations without a native workflow; a null list creates no dialog and shows
        /// nothing.
        /// </summary>
        public void StartShowActivationInfoWorkflow()
        {
            ObservableCollection<ActivationVO> list = DrmDataProxy.ActivationList;
            if (list != null)
            {
                InitWorkflow();
                CurrentActivationDialog.ShowActivationInfoDialog(list);
                ShowDialog();
            }

        }

        public void CloseActivationInfoWorkflow()
        {
            CleanUpWorkflow(true);
        }

        /// <summary>
        /// Needs the dialog from StartDeactivateWorkflow; the success page is shown right after the
        /// proxy call.
        /// </summary>
        public void Deactivate()
        {
            DrmDataProxy.Deactive();
            FulfillmentWorkflow.setDefaultAccount("");
            CurrentActivationDialog.ShowDeactiveSuccDialog();
        }

        public void StartDeactivateWorkflow()
        {
            // Creates the dialog and opens the deactivation page modally, without a native
            // workflow.
            InitWorkflow();
            CurrentActivationDialog.ShowDeactiveDialog();
            ShowDialog();
        }

        public void CloseDeactiveWorkflow()
        {
            CleanUpWorkflow(true);
        }

        /// <summary>
        /// The dialog is created before the native workflow starts because callbacks use it from
        /// the first state on. ACT_TYPE.UNKNOWN creates a handle but starts no workflow.
        /// </summary>
        public void StartActivationWorkflow()
        {
            InitWorkflow();
            CurrentAWHandler = DrmDataProxy.CreateActivationWorkflow(_callback);
            switch (type)
            {
                case ACT_TYPE.ON_DEMAND_UPGRADE:
                    DrmDataProxy.StartActivationWorkflow(CurrentAWHandler, ACTIVATION_WORKFLOWS.AW_ANON_UPGRADE);
                    break;
                case ACT_TYPE.ON_DEMAND_ACTIVATE:
                    DrmDataProxy.StartActivationWorkflow(CurrentAWHandler, ACTIVATION_WORKFLOWS.AW_ON_DEMAND);
                    break;
                case ACT_TYPE.OPEN_BOOK_NOT_ACTIVATED:
                    DrmDataProxy.StartActivationWorkflow(CurrentAWHandler, ACTIVATION_WORKFLOWS.AW_OPEN_BOOK_NEED_ACTIVATION);
                    break;
                case ACT_TYPE.OPEN_BOOK_ACTIVATED:
                    DrmDataProxy.StartActivationWorkflow(CurrentAWHandler, ACTIVATION_WORKFLOWS.AW_OPEN_BOOK_LINK_ALL_ACCOUNTS);
                    break;
            }
        }

        /// <summary>
        /// Disabling the dialog stops further clicks from reaching the workflow. Cleanup then waits
        /// for a 20 ms dispatcher tick, so the native handle is released after this callback has
        /// returned, not from inside it.
        /// </summary>
        private void CloseActivationWorkflow(bool isSucc)
        {
            ActivationWorkflowResult = isSucc;
            CurrentActivationDialog.IsEnabled = false;
            Timer.Interval = new TimeSpan(0, 0, 0, 0, 20);
            Timer.Tick += new EventHandler(Timer_OnTick);
            Timer.Start();
        }

        /// <summary>
        /// Reused on each close; the tick handler removes itself and stops the timer, so it fires
        /// once per close.
        /// </summary>
        private DispatcherTimer Timer = new DispatcherTimer();
        private bool ActivationWorkflowResult = true;

        /// <summary>
        /// Unhooks and stops the timer, releases the native workflow, zeroes the handle, and then
        /// closes the dialog and raises done or failed from the stored result.
        /// </summary>
        private void Timer_OnTick(object sender, EventArgs e)
        {
            Timer.Tick -= new EventHandler(Timer_OnTick);
            Timer.Stop();
            DrmDataProxy.ReleaseActivationWorkflow(CurrentAWHandler);
            CurrentAWHandler = IntPtr.Zero;
            CleanUpWorkflow(ActivationWorkflowResult);
        }

        /// <summary>
        /// The page currently shown decides which workflow method a click maps to, and this object
        /// is passed to it.
        /// </summary>
        private void NextButtonClicked(object sender, EventArgs e)
        {
            CurrentActivationDialog.CurrentDialog.Next(this);
        }

        private void CancelButtonClicked(object sender, EventArgs e)
        {
            CurrentActivationDialog.CurrentDialog.Cancel(this);
        }

        private void GoBackButtonClicked(object sender, EventArgs e)
        {
            CurrentActivationDialog.CurrentDialog.GoBack(this);
        }

        /// <summary>
        /// Sends a plain user action with no parameters; the next state arrives through the
        /// callback.
        /// </summary>
        public void Next()
        {
            DrmDataProxy.UpdateActivationWorkflow(CurrentAWHandler, ACTIVATION_USER_ACTION.AUA_NEXT, IntPtr.Zero, IntPtr.Zero);
        }

        public void Cancel()
        {
            DrmDataProxy.UpdateActivationWorkflow(CurrentAWHandler, ACTIVATION_USER_ACTION.AUA_CANCEL, IntPtr.Zero, IntPtr.Zero);
        }

        public void GoBack()
        {
            DrmDataProxy.UpdateActivationWorkflow(CurrentAWHandler, ACTIVATION_USER_ACTION.AUA_GO_BACK, IntPtr.Zero, IntPtr.Zero);
        }

        private void InitWorkflow()
        {
            // Each start makes a new dialog and hooks its three buttons; CleanUpWorkflow unhooks
            // the same handlers.
            CurrentActivationDialog = new ActivationDialog();
            CurrentActivationDialog.NextButtonClicked += new EventHandler(NextButtonClicked);
            CurrentActivationDialog.CancelButtonClicked += new EventHandler(CancelButtonClicked);
            CurrentActivationDialog.GoBackButtonClicked += new EventHandler(GoBackButtonClicked);
        }

        /// <summary>
        /// Unhooks the buttons, closes the window if it is open and drops it, then raises one of
        /// the two events; with no subscribers nothing is raised.
        /// </summary>
        private void CleanUpWorkflow(bool isSucc)
        {
            CurrentActivationDialog.NextButtonClicked -= new EventHandler(NextButtonClicked);
            CurrentActivationDialog.CancelButtonClicked -= new EventHandler(CancelButtonClicked);
            CurrentActivationDialog.GoBackButtonClicked -= new EventHandler(GoBackButtonClicked);

            if (CurrentActivationDialog.IsVisible)
            {
                CurrentActivationDialog.Close();
            }
            CurrentActivationDialog = null;

            if (isSucc)
            {
                if (workFlowDone != null)
                {
                    workFlowDone(this, null);
                }
            }
            else
            {
                if (workFlowFailed != null)
                {
                    workFlowFailed(this, null);
                }
            }
        }

        private void ShowDialog()
        {
            // An open dialog is left alone, so repeated states reuse the window instead of opening
            // a second modal one; ShowDialog blocks until the window closes.
            if (CurrentActivationDialog != null && !CurrentActivationDialog.IsVisible)
            {
                CurrentActivationDialog.ShowDialog();
            }
        }

        /// <summary>
        /// param1 carries the credentials as a marshalled UserAuth struct. param2 carries the user
        /// ID as an ANSI string, but only for open-book flows. Both buffers are freed after the
        /// call, and FreeHGlobal does nothing on a zero param2.
        /// </summary>
        public void Activate(string adobeID, string password, string authprovider)
        {
            UserAuth userAuth;
            userAuth.username = adobeID;
            userAuth.password = password;
            userAuth.authprovider = authprovider;
            IntPtr param1 = Marshal.AllocHGlobal(Marshal.SizeOf(userAuth));
            Marshal.StructureToPtr(userAuth, param1, false);

            IntPtr param2 = IntPtr.Zero;
            if (type == ACT_TYPE.OPEN_BOOK_ACTIVATED ||
                type == ACT_TYPE.OPEN_BOOK_NOT_ACTIVATED)
            {
                param2 = Marshal.StringToHGlobalAnsi(UserID);
            }

            DrmDataProxy.UpdateActivationWorkflow(CurrentAWHandler, ACTIVATION_USER_ACTION.AUA_NEXT, param1, param2);
            Marshal.FreeHGlobal(param1);

            Marshal.FreeHGlobal(param2);
            // Kept for the success page and for finding the user ID in the activation list.
            UserName = adobeID;
        }

        /// <summary>
        /// Works like Activate, but param2 is always the anonymous activation's user ID, which
        /// becomes UserID so the success step can make it the default. With no anonymous
        /// activation, the credentials buffer is freed and nothing is sent.
        /// </summary>
        public void Upgrade(string adobeID, string password, string authprovider)
        {
            UserAuth userAuth;
            userAuth.username = adobeID;
            userAuth.password = password;
            userAuth.authprovider = authprovider;
            IntPtr param1 = Marshal.AllocHGlobal(Marshal.SizeOf(userAuth));
            Marshal.StructureToPtr(userAuth, param1, false);

            ActivationVO activation = ActivationManager.Instance.getAnonymousActivation();
            if(activation != null)
            {
                String anonUserID = activation.UserID;

                IntPtr param2 = Marshal.StringToHGlobalAnsi(anonUserID);

                DrmDataProxy.UpdateActivationWorkflow(CurrentAWHandler, ACTIVATION_USER_ACTION.AUA_NEXT, param1, param2);
                Marshal.FreeHGlobal(param1);
                
                Marshal.FreeHGlobal(param2);
                UserName = adobeID;
                UserID = anonUserID;
            }
            else
            {
                Marshal.FreeHGlobal(param1);
            }
        }

        public void AnonActivate()
        {
            DrmDataProxy.UpdateActivationWorkflow(CurrentAWHandler, ACTIVATION_USER_ACTION.AUA_USER_ANON_CONFIMATION, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Returns the reader's DRMUserID whenever a book is given, and null without one.
        /// </summary>
        private String getBookUUID(BookRecordVO book)
        {
            string returnStr = null;
            if (book != null)
            {
                returnStr = MainDataProxy.Instance.MainReaderDataProxy.ReaderVO.DRMUserID;
            }
            return returnStr;
        }

        /// <summary>
        /// With a null or whitespace Title, the file name from ContentURL is used instead, so a
        /// blank title shows the file part of the URL; a null book gives null.
        /// </summary>
        private String getBookTitle(BookRecordVO book)
        {
            string returnStr = null;
            if (book != null)
            {
                returnStr = book.Title;
                if (returnStr == null || returnStr.Trim() == "")
                {
                    returnStr = DE.Model.Utils.ModelUtils.GetFileName(book.ContentURL);
                }
            }
            return returnStr; 
        }        
    }
    
}
