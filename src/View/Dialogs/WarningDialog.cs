using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Automation.Peers;
using DE.View.Automation;
using DE.Model;
using DE.Model.Events;

namespace DE.View.Dialogs
{
    /// <summary>
    /// Warning dialog. Shows warning messages to the user.
    /// </summary>
    public partial class WarningDialog : Window
    {
        #region Fields

        /// <summary>
        /// Static and shared by every warning dialog. UpdateHighContrast changes their Color, which
        /// recolors all open dialogs at once.
        /// </summary>
        private static readonly SolidColorBrush BottomPanelBackground = new SolidColorBrush();
        private static readonly SolidColorBrush TitleTextBlockForeground = new SolidColorBrush();
        private static readonly SolidColorBrush TitleTextBlockBackground = new SolidColorBrush();
        private static readonly SolidColorBrush BottomPanelBorder = new SolidColorBrush();

        // HighContrastDetector instance.
        private HighContrastDetector _highContrastDetector = HighContrastDetector.Instance;

        #endregion // Fields

        #region Properties
        
        public string TitleTxt 
        {
            set
            {
                TitleTextBlock.Text = value;
            }
        }
        
        public string ContentTxt
        {
            set
            {
                ContentTextBlock.Text = value;
            }
        }

        #endregion //Properties

        #region Constructors.

        /// <summary>
        /// Constructor
        /// </summary>
        public WarningDialog()
        {
            InitializeComponent();

            // Colors are set before the brushes are assigned, so the first render already matches
            // the theme.
            UpdateHighContrast();
            BottomPanel.Background = BottomPanelBackground;
            TitleTextBlock.Foreground = TitleTextBlockForeground;
            TitleTextBlock.Background = TitleTextBlockBackground;
            BottomPanel.BorderBrush = BottomPanelBorder;

            // Until the window handle exists, OK does not become the default button.
            SourceInitialized += new EventHandler(Window_SourceInitialized);

            // Subscribe HighContrast Change.
            _highContrastDetector.HighContrastStatusChanged += new EventHandler<HighContrastEventArgs>(HighContrastChanged);
        }

        #endregion // Constructor.

        #region Event Handlers.

        /// <summary>
        /// Unsubscribes both handlers and is called before Close on OK and Escape. Calling it twice
        /// has no effect.
        /// </summary>
        public void Dispose()
        {
            SourceInitialized -= this.Window_SourceInitialized;
            _highContrastDetector.HighContrastStatusChanged -= this.HighContrastChanged;
        }

        /// <summary>
        /// Called once the window's native handle has been created.
        /// </summary>
        /// <param name="sender">Originator of the Event.</param>
        /// <param name="e">A EventArgs that contains the event data.</param>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // Enter now activates OK.
            OkBtn.IsDefault = true;
        }

        /// <summary>
        /// Called when the current Appliction's Highcontrast status changed.
        /// </summary>
        /// <param name="sender">Originator of the Event.</param>
        /// <param name="e">A HighContrastEventArgs that contains the event data.</param>
        private void HighContrastChanged(object sender, HighContrastEventArgs e)
        {
            UpdateHighContrast();
        }

        /// <summary>
        /// When Mouse Click the OK button, close the dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Dispose();
            Close();
        }

        /// <summary>
        /// Key Down Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Dispose();
                Close();
            }
        }

        #endregion // EventHandlers.

        #region Methods.

        /// <summary>
        /// Update Dialog's Appearance when Application's Highcontrast status changed.
        /// </summary>
        private void UpdateHighContrast()
        {
            // Any other status leaves the shared colors as they were.
            switch (_highContrastDetector.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    BottomPanelBackground.Color = Color.FromRgb(0xf0, 0xf0, 0xf0);
                    TitleTextBlockForeground.Color = Color.FromRgb(0x00, 0x33, 0x99);
                    TitleTextBlockBackground.Color = Color.FromRgb(0xff, 0xff, 0xff);
                    BottomPanelBorder.Color = Color.FromRgb(0xdf, 0xdf, 0xdf);
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                // Both high-contrast themes use system colors, so the actual colors follow
                // whichever theme is active.
                case HIGH_CONTRAST_STATUS.WHITE:
                    BottomPanelBackground.Color = SystemColors.ControlColor;
                    TitleTextBlockForeground.Color = SystemColors.ControlTextColor;
                    TitleTextBlockBackground.Color = SystemColors.ControlColor;
                    BottomPanelBorder.Color = SystemColors.ControlColor;
                    break;
            }
        }

        #endregion //Methods.

        #region Override methods

        protected override void OnClosed(EventArgs e)
        {
            Dispose();
            base.OnClosed(e);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Title and content are joined with no separator in the text given to the automation
            // peer.
            return new DialogAutomationPeer(this) { content = TitleTextBlock.Text + ContentTextBlock.Text };
        }
        #endregion // Override methods
    }
}
