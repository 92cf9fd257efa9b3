/*
 * Window that hosts the device activation steps and shows one at a time. Each Show method prepares
 * a step dialog and passes it to ChangeCurrentDialog, which records it as the view model's
 * CurrentDialog, selects it in DialogFrame, resets the title and, on a short timer, moves keyboard
 * focus into it. The Next, Cancel and GoBack buttons only raise events, leaving outside code to
 * act on CurrentDialog. The system menu is stripped from the window and Alt+F4 is swallowed, so
 * the window's own close shortcuts are disabled.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using DE.LocalResources;
using DE.Model.Activation;
using System.Runtime.InteropServices;
using DE.Model.VO;
using DE.Utils;
using DE.Model.Fulfillment;
using DE.Model;
using DE.ViewModel;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for DeviceActivationDialog.xaml
    /// </summary>
    public partial class DeviceActivationDialog : Window
    {
        /// <summary>
        /// Backing delegates for the three button events; each is raised with this window as sender
        /// and null event args.
        /// </summary>
        private System.EventHandler nextButtonClicked;
        private System.EventHandler cancelButtonClicked;
        private System.EventHandler goBackButtonClicked;

        private DeviceActivationDialogViewModel ViewModel;
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern Int32 SetWindowLong(IntPtr hWnd, int nIndex, Int32 dwNewLong);  
        /// <summary>
        /// Shared timer used to defer the focus move after each dialog switch.
        /// </summary>
        private DispatcherTimer Timer = new DispatcherTimer();

        /// <summary>
        /// Win32 window style index and the system-menu style bit cleared in Window_Loaded.
        /// </summary>
        private const Int32 GWL_STYLE = -16;
        private const Int32 WS_SYSMENU = 0x80000;

        public DeviceActivationDialog()
        {
            InitializeComponent();

            ViewModel = new DeviceActivationDialogViewModel();
            this.DataContext = this.ViewModel;
            Timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
        }

        //Event handler
        public event EventHandler NextButtonClicked
        {
            add
            {
                nextButtonClicked += value;
            }
            remove
            {
                nextButtonClicked -= value;
            }
        }
        
        public event EventHandler CancelButtonClicked
        {
            add
            {
                cancelButtonClicked += value;
            }
            remove
            {
                cancelButtonClicked -= value;
            }
        }
        
        public event EventHandler GoBackButtonClicked
        {
            add
            {
                goBackButtonClicked += value;
            }
            remove
            {
                goBackButtonClicked -= value;
            }
        }

        /// <summary>
        /// Reads from the view model, which ChangeCurrentDialog keeps up to date.
        /// </summary>
        public IDeviceActivationDialog CurrentDialog
        {
            get
            {
                return this.ViewModel.CurrentDialog;     
            }
        }

        public void ShowDeviceActivationInfoDialog(ObservableCollection<ActivationVO> ActivationList)
        {
            DeviceActivationInfoDialog.ShowActivationList(ActivationList);

            //All of the dialogs switch to current dialog
            ChangeCurrentDialog(this.DeviceActivationInfoDialog);
        }  

        public void ShowChooseActivationAccountDialog(ObservableCollection<ActivationVO> ActivationList)
        {
            ChooseActivationAccountDialog.ShowActivationList(ActivationList);

            //All of the dialogs switch to current dialog
            ChangeCurrentDialog(this.ChooseActivationAccountDialog);
        }

        public String ActivatedAccountName()
        {
            return ChooseActivationAccountDialog.ActivatedAccountName();
        }

        public void ShowDeviceDeactiveDialog()
        {
            ChangeCurrentDialog(this.DeviceDeactiveDialog);
        }

        public void ShowDeviceDeactiveSuccDialog()
        {
            ChangeCurrentDialog(this.DeviceDeactiveSuccDialog);
        }

        /// <summary>
        /// An incorrect password takes precedence over other errors; another error means
        /// UNEXPECTED_USER for the two OPEN_BOOK types and USER_ALREADY_REGISTERED for any other
        /// type. For example (OPEN_BOOK_ACTIVATED, false, true) gives UNEXPECTED_USER, and two
        /// false flags show no error.
        /// </summary>
        public void ShowUserPasswdDialog(ACT_TYPE type, bool IsPasswordIncorrect, bool IsOtherError)
        {
            if (IsPasswordIncorrect)
            {
                DeviceUserPasswdDialog.UpdateUIStatus(type, USER_INPUT_ERROR_TYPE.USER_PASSWD_INCORRECT);
            }
            else if (IsOtherError)
            {
                if (type == ACT_TYPE.OPEN_BOOK_ACTIVATED || type == ACT_TYPE.OPEN_BOOK_NOT_ACTIVATED)
                {
                    DeviceUserPasswdDialog.UpdateUIStatus(type, USER_INPUT_ERROR_TYPE.UNEXPECTED_USER);
                }
                else
                {
                    DeviceUserPasswdDialog.UpdateUIStatus(type, USER_INPUT_ERROR_TYPE.USER_ALREADY_REGISTERED);
                }
            }
            else
            {
                DeviceUserPasswdDialog.UpdateUIStatus(type);
            }

            // The vendor list is reloaded each time the dialog is shown, after its error state is
            // set.
            DeviceUserPasswdDialog.LoadVendorList();

            //All of the dialogs switch to current dialog
            ChangeCurrentDialog(DeviceUserPasswdDialog);
        }

        public void ShowDeviceActivationWaitingDialog()
        {
            ChangeCurrentDialog(DeviceActivationWaitingDialog);
        }

        public void ShowActivationWaitingDialog()
        {
            ChangeCurrentDialog(DeviceComputerActivationWaitingDialog);
        }

        public void ShowDeviceActivationSuccDialog(String userName)
        {
            DeviceActivationSuccDialog.UserName = userName;
            ChangeCurrentDialog(DeviceActivationSuccDialog);
        }

        public void ShowActivationSuccDialog(String userName)
        {
            DeviceComputerActivationSuccDialog.UserName = userName;
            ChangeCurrentDialog(DeviceComputerActivationSuccDialog);
        }

        public void ShowActivationErrorDialog(string errMsg)
        {
            this.DeviceActivationErrorDialog.ShowErrorMessage(errMsg);
            ChangeCurrentDialog(DeviceActivationErrorDialog);
        }

        public void ShowAnonUpgradeConfirmDialog()
        {
            ChangeCurrentDialog(DeviceAnonUpgradeConfirmDialog);
        }

        /*
         * Private function 
         * Switch to the given dialog, update the title and schedule the focus update
         */
        private void ChangeCurrentDialog(IDeviceActivationDialog currentDialog)
        {
            // Focus goes to the frame first, so it stays there when UpdateCurrentFocus finds
            // nothing better to focus.
            DialogFrame.Focus();

            //Change the current dialog
            this.ViewModel.CurrentDialog = currentDialog;
            DialogFrame.SelectedItem = currentDialog;

            // The title is rebuilt on each switch as the activation title, a dash and the current
            // library's name.
            this.Title = ActivationRes.STR_DEVICE_ACT_TITLE + " - " + MainDataProxy.Instance.CurrentLibrary.Name;

            // Stopping before re-adding restarts the 10 ms wait; if a switch comes before the
            // previous tick, a second handler is attached, and each copy removes one instance on
            // the next tick.
            Timer.Stop();
            Timer.Tick += new EventHandler(Timer_OnTick);
            Timer.Start();           
        }

        private void Timer_OnTick(object sender, EventArgs e)
        {
            Timer.Stop();
            // Removing with a fresh delegate works because delegates compare equal by target and
            // method, so the handler fires once per switch.
            Timer.Tick -= new EventHandler(Timer_OnTick);

            UpdateCurrentFocus();
        }

        private void UpdateCurrentFocus()
        {
            IDeviceActivationDialog currentDialog = this.ViewModel.CurrentDialog;

            if (currentDialog == null) return;

            // The password step focuses the error text when in error and the ID text box
            // otherwise, except in anonymous activation, which falls through to the generic rule.
            if (currentDialog == this.DeviceUserPasswdDialog && !DeviceUserPasswdDialog.IsAnonActivate)
            {
                if (DeviceUserPasswdDialog.IsInErrorState)
                {
                    DeviceUserPasswdDialog.ErrTextBlock.Focus();
                }
                else
                {
                    DeviceUserPasswdDialog.AdobeIDTextBox.Focus();
                }
            }
            else if (currentDialog == ActivationErrorDialog)
            {
                ActivationErrorDialog.ErrTitleTextBlock.Focus();
            }
            else
            {
                // Other steps get the OK button focused only when they allow Next.
                if (currentDialog.CanNext())
                {
                    OKBtn.Focus();
                }
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Raised only when something is subscribed; the args are null, so handlers must not
            // read them.
            if (nextButtonClicked != null) nextButtonClicked(this, null);
        }

        private void GoBackButton_Click(object sender, RoutedEventArgs e)
        {
            if (goBackButtonClicked != null) goBackButtonClicked(this, null);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelButtonClicked != null) cancelButtonClicked(this, null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing WS_SYSMENU from the window style hides the title-bar system menu and close
            // button.
            var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        /// <summary>
        /// Set on Alt key-down and cleared on Alt key-up, so an F4 system key press can be
        /// recognized as Alt+F4.
        /// </summary>
        private Boolean AltDown = false;

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt ||
                e.SystemKey == Key.RightAlt)
            {
                AltDown = true;
            }
            else if(e.SystemKey == Key.F4 && AltDown)
            {
                // Marking Alt+F4 handled stops the window from closing through that shortcut.
                e.Handled = true;
            }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt ||
                e.SystemKey == Key.RightAlt)
            {
                AltDown = false;
            }
        }
    }
}
