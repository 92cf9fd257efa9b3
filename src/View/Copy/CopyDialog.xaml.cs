using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using DE.LocalResources;
using DE.Model.VO;
using DE.ViewModel;

namespace DE.View.Copy
{
    /// <summary>
    /// Interaction logic for CopyDialog.xaml
    /// </summary>
    public partial class CopyDialog : Window
    {
        /// <summary>
        /// Records whether an Alt key is held, so that a later F4 is recognized as Alt+F4. It is
        /// reset on Alt key-up.
        /// </summary>
        private bool AltDown = false;
        private CopyDialogViewModel _viewModel;

        public event EventHandler NextButtonClicked;
        public event EventHandler CancelButtonClicked;

        public CopyDialog()
        {
            InitializeComponent();

            _viewModel = new CopyDialogViewModel();
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// The workflow writes the texts and progress of the pages through this model.
        /// </summary>
        public CopyDialogViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
        }

        public ICopyDialog CurrentDialog
        {
            get
            {
                return _viewModel.CurrentDialog;
            }
        }

        public void ShowCopytoComputerProgressDialog()
        {
            _viewModel.CopytoTitle = CopyRes.STR_COPY_TO_COMPUTER;
            ChangeCurrentDialog(CopytoComputerProgressDialog);
        }

        public void ShowCopytoDeviceProgressDialog()
        {
            _viewModel.CopytoTitle = CopyRes.STR_COPY_TO_DEVICE;
            ChangeCurrentDialog(CopytoDeviceProgressDialog);
        }

        public void ShowCopyDuplicateDialog()
        {
            ChangeCurrentDialog(CopyDuplicateDialog);
        }

        public void ShowCopyErrorDialog(List<CopyErrorVO> copyErrorList)
        {
            CopyErrorDialog.ShowCopyErrorList(copyErrorList);
            ChangeCurrentDialog(CopyErrorDialog);
        }

        public void ShowCopyAuthorizingDialog()
        {
            ChangeCurrentDialog(CopyActivationWaitingDialog);
        }

        /// <summary>
        /// The view model and the selected tab are changed together, so the buttons always follow
        /// the page on show.
        /// </summary>
        private void ChangeCurrentDialog(ICopyDialog currentDialog)
        {
            _viewModel.CurrentDialog = currentDialog;
            DialogFrame.SelectedItem = currentDialog;
        }

        #region dlg button click
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (NextButtonClicked != null)
            {
                // The sender is this window and the arguments are null, so handlers must not read
                // them.
                NextButtonClicked(this, null);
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

        /// <summary>
        /// Index of the window style for GetWindowLong and SetWindowLong.
        /// </summary>
        const int GWL_STYLE = -16;
        /// <summary>
        /// Style bit for the title-bar system menu, which carries the close button.
        /// </summary>
        const int WS_SYSMENU = 0x00080000;

        /// <summary>
        /// Clearing WS_SYSMENU removes the close button, so the dialog is only closed by its
        /// workflow.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // At Loaded the window's HWND exists. Before the window source is created, this handle
            // would be zero.
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            // Reads the current style and clears only WS_SYSMENU, so the other style bits are
            // kept.
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        /// <summary>
        /// Alt+F4 is swallowed for the same reason.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held, WPF reports keys through SystemKey rather than Key, so both
            // checks use SystemKey.
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                AltDown = true;
            }
            else if (e.SystemKey == Key.F4 && AltDown)
            {
                // Only the F4 key-down is swallowed. Other Alt combinations still reach the
                // window.
                e.Handled = true;
            }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                AltDown = false;
            }
        }
        #endregion
    }
}
