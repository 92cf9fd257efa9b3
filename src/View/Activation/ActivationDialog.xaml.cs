/*
 * Hosts the activation wizard as one window whose DialogFrame holds the individual step dialogs.
 * Each Show method fills in the data a step needs and then selects that step through
 * ChangeCurrentDialog. That call also records the step in the view model and starts a one-shot 10
 * ms timer, which moves keyboard focus into the new step. The Next, Back and Cancel buttons only
 * raise events and leave the flow to whoever subscribes. The window also removes its system menu
 * and swallows Alt+F4, so it cannot be closed from the title bar or the keyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DE.Model.Activation;
using DE.Model.VO;
using DE.ViewModel;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Collections.ObjectModel;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for ActivationDialog.xaml
    /// </summary>
    public partial class ActivationDialog : Window
    {
        /// <summary>
        /// Shared one-shot timer: its tick handler detaches itself, so focus is updated once per
        /// dialog change.
        /// </summary>
        private DispatcherTimer Timer = new DispatcherTimer();
        /// <summary>
        /// Tracks whether Alt is held so that Alt+F4 can be recognised in PreviewKeyDown.
        /// </summary>
        private bool AltDown = false;
        private ActivationDialogViewModel ViewModel;

        public event EventHandler NextButtonClicked;
        public event EventHandler CancelButtonClicked;
        public event EventHandler GoBackButtonClicked;

        public IActivationDialog CurrentDialog
        {
            get
            {
                return ViewModel.CurrentDialog;
            }
        }

        public ActivationDialog()
        {
            InitializeComponent();

            ViewModel = new ActivationDialogViewModel();

            this.DataContext = ViewModel;

            // Interval of 10 ms; only ChangeCurrentDialog starts the timer.
            Timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
        }

        public void ShowActivationInfoDialog(ObservableCollection<ActivationVO> ActivationList)
        {
            ActivationInfoDialog.ShowActivationList(ActivationList);
            ChangeCurrentDialog(ActivationInfoDialog);
        }

        public void ShowChangingDefaultAccountDialog(ObservableCollection<ActivationVO> ActivationList)
        {
            ChangingDefaultAccountDialog.ShowActivationList(ActivationList);
            ChangeCurrentDialog(ChangingDefaultAccountDialog);
        }

        public void ShowDeactiveDialog()
        {
            ChangeCurrentDialog(this.DeactiveDialog);
        }

        public void ShowDeactiveSuccDialog()
        {
            ChangeCurrentDialog(this.DeactiveSuccDialog);
        }

        public void ShowUserPasswdDialog(ACT_TYPE type, string bookTitle, string uuid, bool IsPasswordIncorrect, bool IsOtherError)
        {
            // The book name and UUID are set before the shared overload updates the UI and shows
            // the dialog.
            UserPasswdDialog.BookName = bookTitle;
            UserPasswdDialog.UUID = uuid;
            ShowUserPasswdDialog(type, IsPasswordIncorrect, IsOtherError);
        }

        public void ShowUserPasswdDialog(ACT_TYPE type, bool IsPasswordIncorrect, bool IsOtherError)
        {
            // An incorrect password takes precedence over any other error. A generic error maps to
            // UNEXPECTED_USER for the two open-book types and to USER_ALREADY_REGISTERED for every
            // other type.
            if (IsPasswordIncorrect)
            {
                UserPasswdDialog.UpdateUIStatus(type, USER_INPUT_ERROR_TYPE.USER_PASSWD_INCORRECT);
            }
            else if (IsOtherError)
            {
                if (type == ACT_TYPE.OPEN_BOOK_ACTIVATED || type == ACT_TYPE.OPEN_BOOK_NOT_ACTIVATED)
                {
                    UserPasswdDialog.UpdateUIStatus(type, USER_INPUT_ERROR_TYPE.UNEXPECTED_USER);
                }
                else
                {
                    UserPasswdDialog.UpdateUIStatus(type, USER_INPUT_ERROR_TYPE.USER_ALREADY_REGISTERED);
                }
            }
            else
            {
                UserPasswdDialog.UpdateUIStatus(type);
            }

            // The vendor list is reloaded each time this dialog is shown, before it becomes the
            // current step.
            UserPasswdDialog.LoadVendorList();

            ChangeCurrentDialog(UserPasswdDialog);
        }

        public void ShowActivationWaitingDialog()
        {
            ChangeCurrentDialog(ActivationWaitingDialog);
        }

        public void ShowActivationSuccDialog(string userName)
        {
            ActivationSuccDialog.UserName = userName;

            ChangeCurrentDialog(ActivationSuccDialog);
        }

        public void ShowActivationErrorDialog(string errMsg)
        {
            ActivationErrorDialog.ShowErrorMessage(errMsg);
            ChangeCurrentDialog(ActivationErrorDialog);
        }

        public void ShowActivationCancelConfirmDialog(string bookTitle)
        {
            ActivationCancelConfirmDialog.BookTitle = bookTitle;

            ChangeCurrentDialog(ActivationCancelConfirmDialog);
        }

        public void ShowAnonUpgradeCancelConfirmDialog()
        {
            ChangeCurrentDialog(AnonUpgradeCancelConfirmDialog);
        }

        public void ShowAnonActivationConfirmDialog()
        {
            this.ChangeCurrentDialog(this.AnonActivationConfirmDialog);
        }

        public void ShowAnonUpgradeConfirmDialog()
        {
            this.ChangeCurrentDialog(this.AnonUpgradeConfirmDialog);
        }

        public void ShowOpenBookActivationConfirmDialog(string bookTitle)
        {
            OpenBookActivationConfirmDialog.BookTitle = bookTitle;
            ChangeCurrentDialog(OpenBookActivationConfirmDialog);
        }

        public void ShowLinkedUserActivationErrorDialog()
        {
            ChangeCurrentDialog(LinkedUserActivationErrorDialog);
        }

        public void ShowLinkedUserActivationWaitingDialog()
        {
            ChangeCurrentDialog(LinkedUserActivationWaitingDialog);
        }

        #region assistant functions
        private void ChangeCurrentDialog(IActivationDialog currentDialog)
        {
            // Focusing the frame first leaves the window a focus target when UpdateCurrentFocus
            // finds no specific control to focus.
            DialogFrame.Focus();
            ViewModel.CurrentDialog = currentDialog;

            DialogFrame.SelectedItem = currentDialog;

            // Stopping first restarts the 10 ms delay if an earlier change is still pending.
            Timer.Stop();

            Timer.Tick += new EventHandler(Timer_OnTick);

            Timer.Start();
        }

        void Timer_OnTick(object sender, EventArgs e)
        {
            Timer.Stop();

            Timer.Tick -= Timer_OnTick;

            // Focus is set from the tick, 10 ms after the selection changed, rather than inside
            // ChangeCurrentDialog itself.
            UpdateCurrentFocus();
        }

        private void UpdateCurrentFocus()
        {
            IActivationDialog currentDialog = ViewModel.CurrentDialog;
            if (currentDialog == null) return;

            // Non-anonymous credential entry focuses the error text when in an error state and the
            // ID box otherwise. The error dialog focuses its title. Any other step focuses OK only
            // if it can advance; otherwise focus stays on the frame.
            if (currentDialog == UserPasswdDialog && !UserPasswdDialog.IsAnonActivate)
            {
                if (UserPasswdDialog.IsInErrorState)
                {
                    UserPasswdDialog.ErrTextBlock.Focus();
                }
                else
                {
                    UserPasswdDialog.AdobeIDTextBox.Focus();
                }
            }
            else if (currentDialog == ActivationErrorDialog)
            {
                ActivationErrorDialog.ErrTitleTextBlock.Focus();
            }
            else if (currentDialog.CanNext())
            {
                OKBtn.Focus();
            }
        }
        #endregion

        #region dlg button click
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (NextButtonClicked != null)
            {
                // Raised with null event args; the subscriber decides which step comes next.
                NextButtonClicked(this, null);
            }
        }

        private void GoBackButton_Click(object sender, RoutedEventArgs e)
        {
            if (GoBackButtonClicked != null)
            {
                GoBackButtonClicked(this, null);
            }
        }


        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CancelButtonClicked != null)
            {
                CancelButtonClicked(this, null);
            }
        }
        #endregion

        #region hides close button
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        const int GWL_STYLE = -16;
        /// <summary>
        /// Clearing WS_SYSMENU from the window style removes the title-bar system menu and, with
        /// it, the close button.
        /// </summary>
        const int WS_SYSMENU = 0x00080000;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Done in Loaded because the native window handle exists by then.
            IntPtr hWnd = new WindowInteropHelper(this).Handle; 
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Alt arrives as a system key. Once it is down, a later F4 system key is marked
            // handled, so Alt+F4 does not close the window.
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                AltDown = true;
            }
            else if (e.SystemKey == Key.F4 && AltDown)
            {
                e.Handled = true;
            }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                // Releasing Alt resets the flag so that a plain F4 is not suppressed.
                AltDown = false;
            }
        }
    #endregion
    }
}
