/*
 * Runs a confirm dialog whose texts are pushed in through write-only properties and whose checkbox
 * and confirm button forward to an IConfirmDialogViewModel held as DataContext. Its title and
 * bottom-panel colours live in four static brushes. UpdateHighContrast recolours them at
 * construction and whenever the shared HighContrastDetector reports a change. Every way of closing
 * runs Dispose, which detaches the handlers added in the constructor.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DE.ViewModel.Dialogs;
using DE.Model;
using DE.Model.Events;
using DE.View.Automation;

namespace DE.View.Dialogs
{
    /// <summary>
    /// ConfirmDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmDialog
    {
        private HighContrastDetector _highContrastDetector = HighContrastDetector.Instance;
        /// <summary>
        /// These are static, so every ConfirmDialog instance shares them, and a recolour triggered
        /// by any dialog reaches all open dialogs.
        /// </summary>
        private static readonly SolidColorBrush BottomPanelBackground = new SolidColorBrush();
        private static readonly SolidColorBrush TitleTextBlockForeground = new SolidColorBrush();
        private static readonly SolidColorBrush TitleTextBlockBackground = new SolidColorBrush();
        private static readonly SolidColorBrush BottomPanelBorder = new SolidColorBrush();

        public ConfirmDialog()
        {
            InitializeComponent();

            // The shared brushes get their colours before the controls start using them.
            UpdateHighContrast();
            BottomPanel.Background = BottomPanelBackground;
            TitleTextBlock.Foreground = TitleTextBlockForeground;
            TitleTextBlock.Background = TitleTextBlockBackground;
            BottomPanel.BorderBrush = BottomPanelBorder;
            
            SourceInitialized += Window_SourceInitialized;
			_highContrastDetector.HighContrastStatusChanged += HighContrastChanged;
        }

        /// <summary>
        /// Detaching from the singleton detector keeps it from holding this dialog after close.
        /// This can run twice, for example from ConfirmBtn_Click and then OnClosed. Removing a
        /// handler that is no longer attached does nothing, so the second call is harmless.
        /// </summary>
        public void Dispose()
        {
            SourceInitialized -= Window_SourceInitialized;
			_highContrastDetector.HighContrastStatusChanged -= HighContrastChanged;
        }

        protected override void OnClosed(System.EventArgs e)
        {
            Dispose();
            base.OnClosed(e);
        }

        #region 初始化

        private void Window_SourceInitialized(object sender, System.EventArgs e)
        {
            // Making ConfirmBtn the default button lets Enter confirm.
            ConfirmBtn.IsDefault = true;
        }

        #endregion

        #region 显示模型事件处理

		private void HighContrastChanged(object sender, HighContrastEventArgs e)
		{
			UpdateHighContrast();
		}


        #endregion

        #region UI事件处理
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ViewModel.Check();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ViewModel.UnCheck();
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            Dispose();
            Close();
            // Confirm runs after the window has closed. DataContext is still set at that point, so
            // ViewModel still resolves.
            ViewModel.Confirm();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Dispose();
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes without confirming, even when IsCancelable has hidden the cancel
            // button.
            if (e.Key == Key.Escape)
            {
                Dispose();
                Close();
            }
        }

        private void UpdateHighContrast()
        {
            // Black and white high-contrast themes both take the system control colours, read at
            // call time. Any other status leaves the brushes unchanged.
            switch (_highContrastDetector.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    BottomPanelBackground.Color = Color.FromRgb(240, 240, 240);
                    TitleTextBlockForeground.Color = Color.FromRgb(0, 51, 153);
                    TitleTextBlockBackground.Color = Color.FromRgb(255, 255, 255);
                    BottomPanelBorder.Color = Color.FromRgb(223, 223, 223);
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                case HIGH_CONTRAST_STATUS.WHITE:
                    BottomPanelBackground.Color = System.Windows.SystemColors.ControlColor;
                    TitleTextBlockForeground.Color = System.Windows.SystemColors.ControlTextColor;
                    TitleTextBlockBackground.Color = System.Windows.SystemColors.ControlColor;
                    BottomPanelBorder.Color = System.Windows.SystemColors.ControlColor;
                    break;
            }

        }
        #endregion

        public IConfirmDialogViewModel ViewModel
        {
            // Yields null when DataContext is unset or is not an IConfirmDialogViewModel. Both
            // setter branches end with DataContext equal to value.
            get { return DataContext as IConfirmDialogViewModel; }
            set {
				if (value == null)
				{
					DataContext = null;
				}
				else
				{
					DataContext = value;
				}
            }
        }

        public string TitleTxt
        {
            set { TitleTextBlock.Text = value; }
        }

        public string ContentTxt
        {
            set { ContentTextBlock.Text = value; }
        }

        public string ConfirmTxt
        {
            set { ConfirmCheckBox.Content = value; }
        }

        public string ConfirmBtnTxt
        {
            set { ConfirmBtn.Content = value; }
        }

        public bool IsCancelable
        {
            set
            {
                // Collapsed rather than Hidden, so a disabled cancel button also gives up its
                // layout space.
                CancelBtn.IsEnabled = value;
                if (value)
                {
                    CancelBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    CancelBtn.Visibility = Visibility.Collapsed;
                }
            }
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            // Screen readers get the title and body text joined with nothing between them, read
            // when the peer is created.
            return new DialogAutomationPeer(this) { content = TitleTextBlock.Text + ContentTextBlock.Text };
        }
    }
}
