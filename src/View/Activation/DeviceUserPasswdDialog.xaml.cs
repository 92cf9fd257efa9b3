/*
 * Collects an ID, a password and an eBook vendor for one step of the device activation workflow
 * and hands them to that workflow. Next reads both boxes and, when neither value is blank or
 * whitespace, calls Upgrade if the last UpdateUIStatus chose the on-demand upgrade type, or
 * Activate otherwise; if a value is missing it shows the missing-input error. ReportErr puts the
 * control into an error state: it swaps the anonymous-check panel for an error panel, paints the
 * offending boxes red and moves focus to the error text on a later timer tick. While that state
 * lasts Next does nothing, and focusing either input box calls UpdateUIStatus again, which clears
 * it. Choosing a vendor other than the first relabels the inputs and hides the account links.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Automation;
using Automation = System.Windows.Automation;
using DE.LocalResources;
using DE.Model;
using DE.Model.VO;
using DE.Model.Activation;
using DE.Model.Utils;
using System.Diagnostics;
using System.Windows.Threading;

namespace DE.View.Activation
{
    public partial class DeviceUserPasswdDialog : UserControl, IDeviceActivationDialog
    {
        public event EventHandler UIStatusChanged;
        /// <summary>
        /// Last type passed to UpdateUIStatus; it is reused when a text box gets focus, to rebuild
        /// the UI and clear the error.
        /// </summary>
        private ACT_TYPE currentType = ACT_TYPE.UNKNOWN;

        /// <summary>
        /// Static, so every dialog instance shares the same two brushes.
        /// </summary>
        private static readonly SolidColorBrush TextBoxErrBorderBursh = new SolidColorBrush(Color.FromRgb(255, 0, 0));
        private static readonly SolidColorBrush TextBoxNormalBorderBursh = new SolidColorBrush(Color.FromRgb(127, 157, 185));

        public bool IsInErrorState { get { return _isInErrorState; } internal set { _isInErrorState = value; } }

        public bool IsAnonActivate { get { return _isAnonActivate; } internal set { _isAnonActivate = value; } }

        private string _bookName = null;
        private bool _isInErrorState = false;
        public bool _isAnonActivate = false; //True in case of Anonymous for NO password to Anon Activate
        private bool IsAnonUpgrade = false; //True only when upgrading the device (ON_DEMAND_UPGRADE_DEVICE)
        private bool _canGoback = false;
        private string _nextButtonText = ActivationRes.STR_AUTHORIZE_BUTTON_LABEL;
        private string _adobeID = null;
        private string _password = null;
        /// <summary>
        /// Delays moving focus to the error text; ReportErr attaches the Tick handler and
        /// Timer_OnTick detaches it after one tick.
        /// </summary>
        private DispatcherTimer Timer = new DispatcherTimer();

        public DeviceUserPasswdDialog()
        {
            InitializeComponent();
            // Index 0 is the default vendor; the selection handler shows the forgot-password and
            // create-account links only for it.
            this.eBookVendorComboBox.ItemsSource = MainDataProxy.Instance.VendorList;
            this.eBookVendorComboBox.SelectedIndex = 0;

            // Ten milliseconds, so focus moves on a later dispatcher tick rather than inside
            // ReportErr.
            Timer.Interval = new TimeSpan(0, 0, 0, 0, 10);

            this.forgotPasswdLink.NavigateUri = new Uri(ActivationRes.STR_USER_PASSWORD_LINK_FORGOTPASSWORD_URI);
            this.createAccountLink.NavigateUri = new Uri(ActivationRes.STR_USER_PASSWORD_LINK_CREATE_ACCOUNT_URI);
        }

        /// <summary>
        /// Loads the list only when the native vendor call reports the IDs are not yet loaded; the
        /// handler is kept in a field so the same delegate instance can be removed after the first
        /// load.
        /// </summary>
        public void LoadVendorList()
        {
            if (!(RMSDK_API.vendorID_isLoaded(MainDataProxy.Instance.VendorDataProxy.vendorHandle)))
            {
                vendorHandler = new VendorDataProxy.VendorEventHandler(vendorListHandler);
                MainDataProxy.Instance.VendorDataProxy.VendorListLoaded += vendorHandler;
                MainDataProxy.Instance.VendorDataProxy.LoadVendorList();
            }
        }

        /// <summary>
        /// Runs once: it reselects the first entry now that the list is filled, then unsubscribes
        /// itself.
        /// </summary>
        private void vendorListHandler()
        {
            this.eBookVendorComboBox.SelectedIndex = 0;
            MainDataProxy.Instance.VendorDataProxy.VendorListLoaded -= vendorHandler;
        }

        VendorDataProxy.VendorEventHandler vendorHandler;

        /// <summary>
        /// Resets the UI for the type before showing the error, so ReportErr runs after
        /// CleanErrorState and its red borders are not cleared.
        /// </summary>
        public void UpdateUIStatus(ACT_TYPE actType, USER_INPUT_ERROR_TYPE errType)
        {
            this.UpdateUIStatus(actType);
            this.ReportErr(errType);
        }

        /// <summary>
        /// Always clears any error first. The on-demand upgrade type fixes the vendor to the first
        /// entry and disables the combo box, and Next uses IsAnonUpgrade to choose Upgrade over
        /// Activate.
        /// </summary>
        public void UpdateUIStatus(ACT_TYPE type)
        {
            currentType = type;
            CleanErrorState();
            UpdateTexts(type);

            if (type == ACT_TYPE.ON_DEMAND_UPGRADE_DEVICE)
            {
                IsAnonUpgrade = true;
                this.eBookVendorComboBox.SelectedIndex = 0;
                this.eBookVendorComboBox.IsEnabled = false;
            }
            else
                IsAnonUpgrade = false;

            _canGoback = false;

        }

        /// <summary>
        /// Only the two listed types change the texts; any other type leaves the current title,
        /// description and prompt as they are.
        /// </summary>
        private void UpdateTexts(ACT_TYPE type)
        {
            switch (type)
            {
                case ACT_TYPE.ON_DEMAND_UPGRADE_DEVICE:
                    this.TitleTextBlock.Text = ActivationRes.STR_USER_PASSWORD_TITLE_ONDEMAND_DEVICE;
                    this.DescriptionTextBlock.Text = ActivationRes.STR_USER_PASSWORD_DESP_ONDEMAND_DEVICE;
                    this.ProptTextBlock.Text = ActivationRes.STR_USER_PASSWORD_PROPT_ONDEMAND;
                    break;
                case ACT_TYPE.ON_AUTHORIZE_COMPUTER_DEVICE:
                    this.TitleTextBlock.Text = ActivationRes.STR_USER_PASSWORD_TITLE_COMPUTER_DEVICE;
                    this.DescriptionTextBlock.Text = ActivationRes.STR_USER_PASSWORD_DESP_COMPUTER_DEVICE;
                    this.ProptTextBlock.Text = ActivationRes.STR_USER_PASSWORD_PROPT_ONDEMAND;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the error state that makes Next return early until the user focuses an input box.
        /// </summary>
        private void ReportErr(USER_INPUT_ERROR_TYPE type)
        {
            IsInErrorState = true;

            this.AnonCheckStackPanel.Visibility = Visibility.Hidden;
            this.ErrPanel.Visibility = Visibility.Visible;
            switch (type)
            {
                case USER_INPUT_ERROR_TYPE.USER_PASSWD_INCORRECT:
                    this.ErrTextBlock.Text = ActivationRes.STR_USER_PASSWORD_ERROR_INCORRECT_USER_PASSWORD;
                    this.AdobeIDTextBox.BorderBrush = TextBoxErrBorderBursh;
                    this.PasswdTextBox.BorderBrush = TextBoxErrBorderBursh;
                    break;
                case USER_INPUT_ERROR_TYPE.USER_ALREADY_REGISTERED:
                    this.ErrTextBlock.Text = ActivationRes.STR_USER_PASSWORD_ERROR_ALREADY_REGISTERED;
                    this.AdobeIDTextBox.BorderBrush = TextBoxErrBorderBursh;
                    this.PasswdTextBox.BorderBrush = TextBoxErrBorderBursh;
                    break;
                case USER_INPUT_ERROR_TYPE.UNEXPECTED_USER:
                    this.ErrTextBlock.Text = ActivationRes.STR_USER_PASSWORD_ERROR_UNEXPECTED_USER;
                    this.AdobeIDTextBox.BorderBrush = TextBoxErrBorderBursh;
                    this.PasswdTextBox.BorderBrush = TextBoxErrBorderBursh;
                    break;
                // For the missing case only the empty inputs turn red, judged from the values Next
                // captured. Example: ID "  " and password "x" mark only the ID box, because the ID
                // trims to empty.
                case USER_INPUT_ERROR_TYPE.USER_PASSWD_MISSING:
                    this.ErrTextBlock.Text = ActivationRes.STR_USER_PASSWORD_ERROR_USER_PASSWD_MISSING;
                    if (_adobeID == null || _adobeID.Trim() == string.Empty)
                        this.AdobeIDTextBox.BorderBrush = TextBoxErrBorderBursh;
                    if (_password == null || _password.Trim() == string.Empty)
                        this.PasswdTextBox.BorderBrush = TextBoxErrBorderBursh;
                    break;
                // An unlisted error still enters the error state but shows no message.
                default:
                    this.ErrTextBlock.Text = null;
                    break;
            }
            // Stop and then Start restarts the interval; each call adds one Tick handler, which
            // Timer_OnTick removes again.
            this.Timer.Stop();
            this.Timer.Tick += new EventHandler(Timer_OnTick);
            this.Timer.Start();
        }

        private void Timer_OnTick(object sender, EventArgs e)
        {
            // Stops after the first tick; removing a new delegate for the same method and target
            // detaches the one ReportErr added.
            Timer.Stop();
            this.Timer.Tick -= new EventHandler(Timer_OnTick);
            this.ErrTextBlock.Focus();
        }


        /// <summary>
        /// Reverses ReportErr: hides the error panel, shows the anonymous-check panel again and
        /// restores the normal border brush on both boxes.
        /// </summary>
        private void CleanErrorState()
        {
            IsInErrorState = false;

            this.AnonCheckStackPanel.Visibility = Visibility.Visible;
            this.ErrPanel.Visibility = Visibility.Hidden;
            this.ErrTextBlock.Text = null;
            this.AdobeIDTextBox.BorderBrush = TextBoxNormalBorderBursh;
            this.PasswdTextBox.BorderBrush = TextBoxNormalBorderBursh;
        }

        public void Next(DeviceActivationWorkflow aw)
        {
            // The values are read before the error check, so ReportErr's missing-input case sees
            // what the user typed last.
            _adobeID = this.AdobeIDTextBox.Text;
            _password = this.PasswdTextBox.Password;

            // While an error is shown Next is ignored; the error clears when either box gets
            // focus.
            if (IsInErrorState)
                return;

            if (IsAnonUpgrade)
            {
                // Both values must be non-null and not only whitespace; the vendor passed is the
                // combo box's selected value as text.
                if (_adobeID != null && _adobeID.Trim() != string.Empty &&
                   _password != null && _password.Trim() != string.Empty)
                    aw.Upgrade(_adobeID, _password, this.eBookVendorComboBox.SelectedValue.ToString());
                else
                    this.ReportErr(USER_INPUT_ERROR_TYPE.USER_PASSWD_MISSING);
            }
            else
            {
                if (_adobeID != null && _adobeID.Trim() != string.Empty &&
                   _password != null && _password.Trim() != string.Empty)
                    aw.Activate(_adobeID, _password, this.eBookVendorComboBox.SelectedValue.ToString());
                else
                    this.ReportErr(USER_INPUT_ERROR_TYPE.USER_PASSWD_MISSING);
            }
        }

        /// <summary>
        /// Only Cancel forwards to the workflow; GoBack does nothing and CanGoBack reports false.
        /// </summary>
        public void Cancel(DeviceActivationWorkflow aw)
        {
            aw.Cancel();
        }

        public void GoBack(DeviceActivationWorkflow aw)
        {
            //do nothing
        }

        public bool CanNext()
        {
            return true;
        }

        public bool CanCancel()
        {
            return true;
        }

        public bool CanGoBack()
        {
            return false;
        }

        public string GoBackButtonText()
        {
            return ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        /// <summary>
        /// Always the authorize label set at construction; nothing in this class changes it.
        /// </summary>
        public string NextButtonText()
        {
            return this._nextButtonText;
        }

        /// <summary>
        /// Focusing either input while an error is shown rebuilds the UI for the current type,
        /// which clears the error state.
        /// </summary>
        private void AdobeIDTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsInErrorState)
                this.UpdateUIStatus(currentType);
        }

        private void PasswdTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsInErrorState)
                this.UpdateUIStatus(currentType);
        }

        private void OnUIStatusChanged()
        {
            if (UIStatusChanged != null)
                UIStatusChanged(this, null);
        }

        public string AutomationText()
        {
            return "";
        }

        /// <summary>
        /// Opens the link through Process.Start instead of navigating inside the control, and marks
        /// the event handled even when the URI is null.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {

            Uri uri = e.Uri;
            if (uri != null)
            {
                Process.Start(uri.ToString());
            }
            e.Handled = true;
        }
        #region IDeviceActivationDialog Members


        /// <summary>
        /// The ActivationWorkflow overloads are empty; only the DeviceActivationWorkflow overloads
        /// act.
        /// </summary>
        public void Next(ActivationWorkflow aw)
        {
        }

        public void Cancel(ActivationWorkflow aw)
        {
        }

        public void GoBack(ActivationWorkflow aw)
        {
        }

        #endregion

        private void eBookVendorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any vendor except the first gets vendor ID and password labels, gives the boxes the
            // same names for automation clients, and hides and disables the account links; the
            // first vendor restores the default labels and links.
            if (this.eBookVendorComboBox.SelectedIndex != 0)
            {
                this.ForgotPasswordTextBlock.Visibility = Visibility.Collapsed;
                this.forgotPasswdLink.IsEnabled = false;
                this.CreateAdobeIDTextBlock.Visibility = Visibility.Collapsed;
                this.createAccountLink.IsEnabled = false;

                this.AdobeIDTextBlock.Text = ActivationRes.STR_USER_PASSWORD_FORM_VENDORID;
                this.PasswordTextBlock.Text = ActivationRes.STR_USER_PASSWORD_FORM_VENDORPASSWORD;

                AutomationProperties.SetName(this.AdobeIDTextBox, ActivationRes.STR_USER_PASSWORD_FORM_VENDORID);
                AutomationProperties.SetName(this.PasswdTextBox, ActivationRes.STR_USER_PASSWORD_FORM_VENDORPASSWORD);
            }
            else
            {
                this.ForgotPasswordTextBlock.Visibility = Visibility.Visible;
                this.forgotPasswdLink.IsEnabled = true;
                this.CreateAdobeIDTextBlock.Visibility = Visibility.Visible;
                this.createAccountLink.IsEnabled = true;

                this.AdobeIDTextBlock.Text = ActivationRes.STR_USER_PASSWORD_FORM_ADOBEID;
                this.PasswordTextBlock.Text = ActivationRes.STR_USER_PASSWORD_FORM_PASSWORD;

                AutomationProperties.SetName(this.AdobeIDTextBox, ActivationRes.STR_USER_PASSWORD_FORM_ADOBEID);
                AutomationProperties.SetName(this.PasswdTextBox, ActivationRes.STR_USER_PASSWORD_FORM_PASSWORD);
            }
        }


    }
}
