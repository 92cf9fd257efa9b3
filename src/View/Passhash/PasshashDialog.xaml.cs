using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using DE.LocalResources;
using DE.Model.Utils;
using System.Runtime.InteropServices;
using DE.Model.Events;
using DE.View.Passhash;

namespace DE.View.Passhash
{
    /// <summary>
    /// Passhash dialog window.
    /// </summary>
    public partial class PasshashDialog : Window
    {
        #region Win32

        #region Attributes

        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Attribute to show/hide systemmenu whithin this window
        /// </summary>
        private const int GWL_STYLE = -16;

        /// <summary>
        /// Real name ws_sysmenu
        /// </summary>
        private const int WS_SYSMENU = 0x80000;

        #endregion Attributes

        #endregion Win32

        #region Fields
        #region Title
        /// <summary>
        /// The title.
        /// </summary>
        private string _title;
        #endregion Title
        #region Cancel
        /// <summary>
        /// The cancel process event.
        /// </summary>
        private event EventHandler _fulfillCancel;

        /// <summary>
        /// Cancel event.
        /// </summary>
        public event EventHandler FulfillCancel
        {
            add { _fulfillCancel += value; }
            remove { _fulfillCancel -= value; }
        }
        #endregion Cancel
        #region Ok
        /// <summary>
        /// Ok event on the drm fullfillement.
        /// </summary>
        private event EventHandler<UserPasswordEventArgs> _fulfillOK;

        /// <summary>
        /// Ok event handler for drm fullfillement.
        /// </summary>
        public event EventHandler<UserPasswordEventArgs> FulfillOK
        {
            add{ _fulfillOK+=value;}
            remove{ _fulfillOK-=value;}
        }
        #endregion Ok
        #region First Time
        /// <summary>
        /// isFirstTime
        /// </summary>
        private bool _isFirstTime;
        #endregion First Time
        #endregion Fields
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="title">Dialog title.</param>
        /// <param name="isFirstTime">is dialog shown for the first time ?</param>
        public PasshashDialog(string title, bool isFirstTime) {
            _title = title;
            _isFirstTime = isFirstTime;
            
            // InitializeComponent must run first because the named elements below do not exist
            // before it.
            InitializeComponent();
            
            DescriptionTextBlock.Text = "";
            // Clear existing inlines so the description is built only from the runs added below,
            // with the book title in bold between two resource strings.
            DescriptionTextBlock.Inlines.Clear();

            DescriptionTextBlock.Inlines.Add(new Run(PasshashRes.STR_PASSHASHDIALOG_CONTENT3));
            DescriptionTextBlock.Inlines.Add(new Bold(new Run(title)));
            DescriptionTextBlock.Inlines.Add(new Run(PasshashRes.STR_PASSHASHDIALOG_CONTENT4));
        }

        #endregion Constructors

        #region Events

        #region Actions

        /// <summary>
        /// Authenticate the user on loadings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // The window handle exists only once the window has a source, so the style change is
            // done on Loaded and not in the constructor.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            
            // On a repeated prompt the error panel stays visible and takes focus, so a failed
            // earlier attempt is visible to the user.
            if (_isFirstTime)
                ErrPanel.Visibility = Visibility.Collapsed;
            else {
                ErrDescriptionTextBlock.Text = PasshashRes.STR_PASSHASHDIALOG_ERROR;
                ErrPanel.Visibility = Visibility.Visible;
                ErrDescriptionTextBlock.Focus();
            }
        }

        #endregion Actions

        #region Fields

        /// <summary>
        /// set the title of the book.
        /// </summary>
        /// <returns>title.</returns>
        public string BookTitle
        {
            get { return _title; }
            set { _title = value; }
        }
        #endregion Fields
        #region Buttons

        /// <summary>
        /// OK event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e) {
            //Is input box empty ?
            if (UserBox.Text.Trim() == string.Empty || PasswordBox.Password.Trim() == string.Empty)
            {
                // Whitespace-only entries count as empty, but the values passed on are untrimmed.
                UserBox.Focus();
                ErrDescriptionTextBlock.Text = PasshashRes.STR_PASSHASHDIALOG_MISSING;
                ErrPanel.Visibility = Visibility.Visible;
                ErrDescriptionTextBlock.Focus();
            }
            else
            {
                // The dialog closes before OK is raised, and at least one FulfillOK subscriber
                // must be attached, or the invocation throws NullReferenceException.
                Close();
                _fulfillOK(this, new UserPasswordEventArgs(UserBox.Text, PasswordBox.Password));
            }
        }

        /// <summary>
        /// Cancel button event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            // At least one FulfillCancel subscriber must be attached, because it is invoked
            // without a null check. The main window is re-enabled here only on cancel, before the
            // subscriber goes on to the next token.
            Close();
            MainWindow.Instance.IsEnabled = true;
            _fulfillCancel(this, null);
        }

        #endregion Buttons

        #region Keys

        /// <summary>
        /// Tracks Alt because Alt+F4 arrives as separate system key events. Together with removing
        /// the system menu, the dialog can only close through its buttons, including Esc via the
        /// Cancel button.
        /// </summary>
        bool AltDown = false;

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.SystemKey == System.Windows.Input.Key.LeftAlt || e.SystemKey == System.Windows.Input.Key.RightAlt)
            {
                AltDown = true;
            }
            else if (e.SystemKey == System.Windows.Input.Key.F4 && AltDown)
            {
                // Marking the event handled stops WPF from closing the window on Alt+F4.
                e.Handled = true;
            }
        }

        private void Window_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.SystemKey == System.Windows.Input.Key.LeftAlt || e.SystemKey == System.Windows.Input.Key.RightAlt)
            {
                AltDown = false;
            }
        }

        #endregion

        #endregion Event
    }
}
