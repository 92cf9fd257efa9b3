/*
 * Modal progress window for a fulfillment, driven by an IProgressDialogViewModel held as its
 * DataContext. The window disposes and closes itself when the view model raises ProgressEnd or the
 * Cancel button finishes. Dispose unhooks every event and releases the view model, so it runs
 * before Close. Once the native window exists, the last two system-menu entries are removed.
 * Colors come from four static brushes that UpdateHighContrast recolors whenever the high-contrast
 * status changes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using System.Windows.Input;

using DE.Model.Events;
using DE.View.Automation;
using DE.ViewModel.Dialogs;

namespace DE.View.Dialogs
{
    /// <summary>
    /// Interaction logic for FulfillmentProgressDialog.xaml
    /// </summary>
    public partial class FulfillmentProgressDialog : Window
    {
        #region Properties

        #region Private

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hwnd, int revert);

        [DllImport("user32.dll")]
        private static extern int GetMenuItemCount(IntPtr hmenu);

        [DllImport("user32.dll")]
        private static extern int RemoveMenu(IntPtr hmenu, int npos, int wflags);

        [DllImport("user32.dll")]
        private static extern int DrawMenuBar(IntPtr hwnd);

        /// <summary>
        /// With MF_BYPOSITION, RemoveMenu treats npos as a zero-based position, not a command ID.
        /// </summary>
        const int MF_BYPOSITION = 0x400;
        const int MF_DISABLED = 0x2;

        private DE.Model.HighContrastDetector _highContrastDetector = DE.Model.HighContrastDetector.Instance;
        #endregion

        #region Public
        public IProgressDialogViewModel ViewModel
        {
            private get
            {
                // Null when no view model is set or after Dispose.
                return this.DataContext as IProgressDialogViewModel;
            }
            set
            {
                if (this.DataContext == value)
                    return;

                // Unsubscribes from the outgoing view model first, so it can no longer close this
                // window.
                if (this.DataContext != null)
                {
                    this.ViewModel.ProgressEnd -= this.ViewModel_OnProgressEnd;
                }

                this.DataContext = value;

                if (this.DataContext != null)
                {
                    this.ViewModel.ProgressEnd += this.ViewModel_OnProgressEnd;
                }
            }
        }

        #endregion

        #region High contrast
        /// <summary>
        /// Static, so every instance shares them; changing a Color updates all open dialogs at
        /// once.
        /// </summary>
        private static readonly SolidColorBrush BottomPanelBackground = new SolidColorBrush();
        private static readonly SolidColorBrush TitleTextBlockForeground = new SolidColorBrush();
        private static readonly SolidColorBrush TitleTextBlockBackground = new SolidColorBrush();
        private static readonly SolidColorBrush BottomPanelBorder = new SolidColorBrush();
        #endregion

        #endregion Properties

        #region Methods

        #region Constructors

        public FulfillmentProgressDialog()
        {
            InitializeComponent();

            // Colors are set before the brushes are assigned, so the first render already has the
            // right scheme.
            this.UpdateHighContrast();

            this.BottomPanel.Background = BottomPanelBackground;
            this.TitleTextBlock.Foreground = TitleTextBlockForeground;
            this.TitleTextBlock.Background = TitleTextBlockBackground;
            this.BottomPanel.BorderBrush = BottomPanelBorder;

            this.SourceInitialized += this.Window_SourceInitialized;
            this._highContrastDetector.HighContrastStatusChanged += this.HighContrastChanged;
        }

        #endregion Constructors

        #region Public

        public void Dispose()
        {
            this.SourceInitialized -= this.Window_SourceInitialized;
            this._highContrastDetector.HighContrastStatusChanged -= this.HighContrastChanged;

            this.ViewModel.Dispose();
            // Going through the setter also removes the ProgressEnd handler before DataContext is
            // cleared.
            this.ViewModel = null;
        }

        #endregion Public

        #region Private

        #region Events

        /// <summary>
        /// handler of Dialog load time event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            System.Windows.Interop.WindowInteropHelper _helper = new System.Windows.Interop.WindowInteropHelper(this);
            IntPtr _hwnd = _helper.Handle;
            // The HWND only exists from SourceInitialized on, which is why this runs here and not
            // in the constructor.
            IntPtr _menu = GetSystemMenu(_hwnd, 0);

            int _menuItemNo = GetMenuItemCount(_menu);
            // The higher position is removed first so the lower one still points at the same
            // entry: with 7 items, positions 6 and then 5 go.
            RemoveMenu(_menu, _menuItemNo - 1, MF_BYPOSITION | MF_DISABLED);
            RemoveMenu(_menu, _menuItemNo - 2, MF_BYPOSITION | MF_DISABLED);

            // Redraws the window's menu so the removal takes effect.
            DrawMenuBar(_hwnd);
        }

        private void HighContrastChanged(object sender, HighContrastEventArgs e)
        {
            this.UpdateHighContrast();
        }

        private void ViewModel_OnProgressEnd(object sender, EventArgs e)
        {
            // Dispose runs before Close so the handlers and view model are released even while the
            // window shuts down.
            this.Dispose();

            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Cancel();

            // A final state reported inside Cancel has already disposed and closed the dialog.
            if (this.ViewModel == null) return;
            this.Dispose();

            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape only asks the view model to cancel; unlike the Cancel button it doesn't
                // dispose or close the window itself.
                this.ViewModel.Cancel();
            }
        }

        #endregion Events

        #region High contrast
        private void UpdateHighContrast()
        {
            switch (this._highContrastDetector.Status)
            {
                // The normal scheme uses fixed RGB values; both high-contrast schemes use system
                // control colors instead, and any other status leaves the brushes unchanged.
                case HIGH_CONTRAST_STATUS.NONE:
                    BottomPanelBackground.Color = Color.FromRgb(240, 240, 240);
                    TitleTextBlockForeground.Color = Color.FromRgb(0, 51, 153);
                    TitleTextBlockBackground.Color = Color.FromRgb(255, 255, 255);
                    BottomPanelBorder.Color = Color.FromRgb(223, 223, 223);
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                case HIGH_CONTRAST_STATUS.WHITE:
                    BottomPanelBackground.Color = SystemColors.ControlColor;
                    TitleTextBlockForeground.Color = SystemColors.ControlTextColor;
                    TitleTextBlockBackground.Color = SystemColors.ControlColor;
                    BottomPanelBorder.Color = SystemColors.ControlColor;
                    break;
            }
        }
        #endregion

        #region Automation

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The title text is copied once, when the peer is created.
            return new DialogAutomationPeer(this) { content = this.TitleTextBlock.Text };
        }

        #endregion

        #region Events

        #region KeyGesture
        private void UnlockMainWindow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void UnlockMainWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Re-enables this window whenever the command runs, since CanExecute always reports
            // true.
            this.IsEnabled = true;
        }
        #endregion

        #endregion Events

        #endregion Private
        #endregion Methods
    }
}
