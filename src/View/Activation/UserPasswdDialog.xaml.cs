/*
 * Runs the credentials step of an activation workflow. It is a WPF user control with ID and
 * password fields, a vendor picker and an anonymous-activation checkbox, and it forwards the
 * user's choice to an ActivationWorkflow. The host calls UpdateUIStatus with an ACT_TYPE, and
 * optionally an error type, to set the texts, the vendor selection and which panels show. Next
 * then reads the fields and calls AnonActivate, Upgrade or Activate, or enters the error state
 * when a field is blank. ReportErr sets IsInErrorState and shows the error panel; focusing either
 * text box rebuilds the UI for the stored type, which clears it. UIStatusChanged tells the host to
 * re-read NextButtonText after the checkbox toggles.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;

using DE.Model.Activation;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for UserPasswdDialog.xaml
    /// </summary>
    public partial class UserPasswdDialog : System.Windows.Controls.UserControl, IActivationDialog
    {
        /// <summary>
        /// Last type passed to UpdateUIStatus. It is reused when a text box regains focus in error
        /// state and when the vendor list finishes loading.
        /// </summary>
        private ACT_TYPE currentType = ACT_TYPE.UNKNOWN;
        private string _bookName = null;
        private string _uuid = null;
        /// <summary>
        /// While true, Next stores the field values and then returns without calling the workflow.
        /// CleanErrorState resets it.
        /// </summary>
        private bool _isInErrorState =false;
        /// <summary>
        /// Backing field for IsAnonActivate. It is set only by AnonCheckBox_Click and decides
        /// Next's first branch.
        /// </summary>
        public bool _isAnonActivate =false;
        /// <summary>
        /// True only for ON_DEMAND_UPGRADE, which makes Next call Upgrade instead of Activate.
        /// </summary>
        private bool IsAnonUpgrade = false;
        /// <summary>
        /// Value reported by CanGoBack. It is false only for ON_DEMAND_ACTIVATE.
        /// </summary>
        private bool _canGoback = false;
        /// <summary>
        /// Label returned by NextButtonText. AnonCheckBox_Click switches it between the authorize
        /// and next labels.
        /// </summary>
        private string _nextButtonText = DE.LocalResources.ActivationRes.STR_AUTHORIZE_BUTTON_LABEL;

        /// <summary>
        /// Copied from the text boxes on every Next call, before the error check. ReportErr's
        /// missing-field case reads these copies to decide which box to mark red.
        /// </summary>
        private string _adobeID = null;
        private string _password = null;

        /// <summary>
        /// Occurs when [UI status changed].
        /// </summary>
        public event EventHandler UIStatusChanged;

        /// <summary>
        /// Gets a value indicating whether the dialog shows an error.
        /// </summary>
        public bool IsInErrorState
        {
            get { return _isInErrorState; }
            internal set { _isInErrorState = value; }
        }

        /// <summary>
        /// Gets a value indicating whether activation without an account is chosen.
        /// </summary>
        public bool IsAnonActivate
        {
            get { return _isAnonActivate; }
            internal set { _isAnonActivate = value; }
        }

        /// <summary>
        /// One-shot timer that ReportErr uses to move focus to the error text on a later dispatcher
        /// tick, not inside ReportErr itself.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer Timer
            = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Creates an instance of <see cref="UserPasswdDialog"/>.
        /// </summary>
        public UserPasswdDialog()
        {
            InitializeComponent();
            // Index 0 is the default account entry. eBookVendorComboBox_SelectionChanged shows the
            // help links only for index 0 and relabels the fields for any other index.
            this.eBookVendorComboBox.ItemsSource = DE.Model.MainDataProxy.Instance.VendorList;
            this.eBookVendorComboBox.SelectedIndex = 0;
            // TimeSpan(days, hours, minutes, seconds, milliseconds), so the interval is 10 ms.
            this.Timer.Interval = new TimeSpan(0,0,0,0,10);
            this.forgotPasswdLink.NavigateUri=
                new Uri(DE.LocalResources.ActivationRes.STR_USER_PASSWORD_LINK_FORGOTPASSWORD_URI);
            this.createAccountLink.NavigateUri =
                new Uri(DE.LocalResources.ActivationRes.STR_USER_PASSWORD_LINK_CREATE_ACCOUNT_URI);
        }

        /// <summary>
        /// Kept in a field so vendorListHandler can unsubscribe the same delegate instance it was
        /// added with.
        /// </summary>
        private DE.Model.VendorDataProxy.VendorEventHandler vendorHandler;
        /// <summary>
        /// Starts an asynchronous load only when RMSDK_API reports the list is not loaded for the
        /// proxy's handle. When it is already loaded, nothing is subscribed, and UpdateUIStatus
        /// applies the vendor directly.
        /// </summary>
        public void LoadVendorList()
        {
            //add event handler to workaround async actvation it
            if (!DE.Model.Utils.RMSDK_API.vendorID_isLoaded(DE.Model.MainDataProxy.Instance.VendorDataProxy.vendorHandle))
            {
                vendorHandler=new DE.Model.VendorDataProxy.VendorEventHandler(vendorListHandler);
                DE.Model.MainDataProxy.Instance.VendorDataProxy.VendorListLoaded += vendorHandler;
                DE.Model.MainDataProxy.Instance.VendorDataProxy.LoadVendorList();
            }
        }

        /// <summary>
        /// Runs when VendorListLoaded fires. For OPEN_BOOK_NOT_ACTIVATED it selects the book's
        /// vendor; for any other type it resets to index 0. It then unsubscribes, so it runs once
        /// per load started by LoadVendorList.
        /// </summary>
        void vendorListHandler()
        {
            if (currentType == ACT_TYPE.OPEN_BOOK_NOT_ACTIVATED)
            {
                setVendorOpenBook();
            }
            else
                eBookVendorComboBox.SelectedIndex = 0;

            DE.Model.MainDataProxy.Instance.VendorDataProxy.VendorListLoaded -= vendorHandler;
        }

        /// <summary>
        /// Gets or sets the name of the book. (link to EPUB book)
        /// </summary>
        /// <value>The name of the book.</value>
        public string BookName
        {
            get { return _bookName; }
            set { _bookName = value; }
        }

        /// <summary>
        /// gets or sets the uuid of the book. (link to PDF book)
        /// </summary>
        /// <value>The UUID.</value>
        public string UUID
        {
            get { return _uuid; }
            set { _uuid = value; }
        }

        /// <summary>
        /// Updates the UI status.
        /// </summary>
        /// <param name="actType">Type of the act.</param>
        /// <param name="errType">Type of the err.</param>
        public void UpdateUIStatus(ACT_TYPE actType, USER_INPUT_ERROR_TYPE errType)
        {
            // Order matters here. UpdateUIStatus clears any earlier error first, and ReportErr
            // then applies the new one; in the reverse order the new error would be wiped at once.
            UpdateUIStatus(actType);

            ReportErr(errType);
        }

        /// <summary>
        /// Updates the UI status.
        /// </summary>
        /// <param name="type">The type.</param>
        public void UpdateUIStatus(ACT_TYPE type)
        {
            // Stored first so the focus handlers and vendorListHandler can refresh the dialog with
            // the same type.
            currentType = type;
            // Resets the error visuals and shows the anonymous panel again; the open-book cases
            // below hide that panel again.
            CleanErrorState();
            UpdateTexts(type);

            if (type == ACT_TYPE.ON_DEMAND_UPGRADE)
            {
                IsAnonUpgrade = true;
            }
            else
            {
                IsAnonUpgrade = false;
            }
            if (type == ACT_TYPE.ON_DEMAND_ACTIVATE)
            {
                _canGoback = false;
            }
            else
            {
                _canGoback = true;
            }

            switch (type)
            {
                case ACT_TYPE.ON_DEMAND_ACTIVATE:
                    break;
                case ACT_TYPE.ON_DEMAND_UPGRADE:
                    // Setting IsChecked in code does not raise Click, so the handler is called
                    // directly. This clears IsAnonActivate, re-enables the login form, restores
                    // the authorize label and raises UIStatusChanged.
                    this.AnonCheckBox.Visibility = Visibility.Collapsed;
                    this.AnonCheckBox.IsChecked = false;
                    AnonCheckBox_Click(this.AnonCheckBox, null);
                    // Upgrade forces the default vendor entry and locks the picker so it cannot be
                    // changed.
                    this.eBookVendorComboBox.SelectedIndex = 0;
                    this.eBookVendorComboBox.IsEnabled = false;
                    break;
                case ACT_TYPE.OPEN_BOOK_ACTIVATED:
                case ACT_TYPE.OPEN_BOOK_NOT_ACTIVATED:
                    // If the list is not loaded yet, the selection happens later in
                    // vendorListHandler, and only for OPEN_BOOK_NOT_ACTIVATED.
                    if (DE.Model.Utils.RMSDK_API.vendorID_isLoaded(DE.Model.MainDataProxy.Instance.VendorDataProxy.vendorHandle))
                    {
                        setVendorOpenBook();
                    }
                    // Hiding the panel in both open-book cases means anonymous activation is not
                    // offered when a book is being opened.
                    this.AnonCheckStackPanel.Visibility = Visibility.Collapsed;
                    
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Selects the vendor that RMSDK_API links to UUID and locks the picker. It falls back to
        /// index 0 when UUID is null or the lookup returns a zero handle; in that case the picker
        /// keeps its current enabled state.
        /// </summary>
        private void setVendorOpenBook()
        {
            string vendorName;
            //if not got uuid, set vendor to "Adobe ID"
            if (this.UUID == null)
            {
                this.eBookVendorComboBox.SelectedIndex = 0;
            }
            else
            {
                IntPtr bookVendorHandle = DE.Model.Utils.RMSDK_API.vendorID_getVendorItemByUUID(
                    DE.Model.MainDataProxy.Instance.VendorDataProxy.vendorHandle, this.UUID);
                if (bookVendorHandle != IntPtr.Zero)
                {
                    // Reads the vendor item's name through a buffer callback into RMSDK_API. The
                    // name is then matched against the bound list through SelectedValue.
                    vendorName = DE.Model.Utils.ModelUtils.GetMutableString(
                        delegate(byte[] buffer, ref uint s)
                        {
                            DE.Model.Utils.RMSDK_API.vendorItem_getMethod(bookVendorHandle, buffer, ref s);
                        }
                        );

                    this.eBookVendorComboBox.SelectedValue = vendorName;
                    this.eBookVendorComboBox.IsEnabled = false;
                }
                else
                    this.eBookVendorComboBox.SelectedIndex = 0;
            }
            
        }

        /// <summary>
        /// Sets the title, description and prompt for each known type. Any other type leaves the
        /// earlier texts in place.
        /// </summary>
        private void UpdateTexts(ACT_TYPE type)
        {
            switch (type)
            {
                case ACT_TYPE.ON_DEMAND_ACTIVATE:
                    TitleTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_TITLE_ONDEMAND;
                    DescriptionTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_DESP_ONDEMAND;
                    ProptTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_PROPT_ONDEMAND;
                    break;
                case ACT_TYPE.ON_DEMAND_UPGRADE:
                    TitleTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_TITLE_ONDEMAND;
                    DescriptionTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_DESP_ONDEMAND;
                    ProptTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_PROPT_ONDEMAND_UPGRADE;
                    break;
                case ACT_TYPE.OPEN_BOOK_ACTIVATED:
                case ACT_TYPE.OPEN_BOOK_NOT_ACTIVATED:
                    TitleTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_TITLE_OPENBOOK;
                    // Clearing both Text and Inlines drops the previous description. It is then
                    // rebuilt as plain prefix, bold book name and plain suffix; for a book named X
                    // it reads PRE + bold X + SUF. BookName must therefore be set before
                    // UpdateUIStatus runs.
                    DescriptionTextBlock.Text = "";
                    DescriptionTextBlock.Inlines.Clear();
                    DescriptionTextBlock.Inlines.Add(
                        new System.Windows.Documents.Run(DE.LocalResources.ActivationRes.STR_USER_PASSWORD_DESP_OPENBOOK_PRE));
                    DescriptionTextBlock.Inlines.Add(
                        new System.Windows.Documents.Bold(new System.Windows.Documents.Run(this.BookName)));
                    DescriptionTextBlock.Inlines.Add(
                        new System.Windows.Documents.Run(DE.LocalResources.ActivationRes.STR_USER_PASSWORD_DESP_OPENBOOK_SUF));
                    ProptTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_PROPT_OPENBOOK;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Enters the error state: it hides the anonymous panel, shows the error panel, sets the
        /// message and marks fields red. The three rejection errors mark both boxes, the
        /// missing-field error marks only the blank ones, and any other type shows the panel with
        /// no message.
        /// </summary>
        private void ReportErr(USER_INPUT_ERROR_TYPE type)
        {
            IsInErrorState = true;
            this.AnonCheckStackPanel.Visibility = Visibility.Collapsed;
            this.ErrPanel.Visibility = Visibility.Visible;

            switch (type)
            {
                case USER_INPUT_ERROR_TYPE.USER_PASSWD_INCORRECT:
                    ErrTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_ERROR_INCORRECT_USER_PASSWORD;
                    AdobeIDTextBox.BorderBrush = TextBoxErrBorderBursh;
                    PasswdTextBox.BorderBrush = TextBoxErrBorderBursh;
                    break;
                case USER_INPUT_ERROR_TYPE.USER_ALREADY_REGISTERED:
                    ErrTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_ERROR_ALREADY_REGISTERED;
                    AdobeIDTextBox.BorderBrush = TextBoxErrBorderBursh;
                    PasswdTextBox.BorderBrush = TextBoxErrBorderBursh;
                    break;
                case USER_INPUT_ERROR_TYPE.UNEXPECTED_USER:
                    ErrTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_ERROR_UNEXPECTED_USER;
                    AdobeIDTextBox.BorderBrush = TextBoxErrBorderBursh;
                    PasswdTextBox.BorderBrush = TextBoxErrBorderBursh;
                    break;
                case USER_INPUT_ERROR_TYPE.USER_PASSWD_MISSING:
                    ErrTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_ERROR_USER_PASSWD_MISSING;
                    // Blank means null, empty or whitespace only. For example, ID "a" with
                    // password "  " marks only the password box.
                    if (this._adobeID == null || this._adobeID.Trim() == "")
                    {
                        AdobeIDTextBox.BorderBrush = TextBoxErrBorderBursh;
                    }
                    if (this._password == null || this._password.Trim() == "")
                    {
                        PasswdTextBox.BorderBrush = TextBoxErrBorderBursh;
                    }
                    break;
                default:
                    ErrTextBlock.Text = null;
                    break;
            }

            // Stopping first restarts the 10 ms countdown. Timer_OnTick detaches itself after its
            // first tick, so focus moves once per report.
            Timer.Stop();
            Timer.Tick+=new EventHandler(Timer_OnTick);
            Timer.Start();
        }


        private void Timer_OnTick(object sender, EventArgs e)
        {
            Timer.Stop();
            Timer.Tick -= new EventHandler(Timer_OnTick);
            // Focus goes to the error text, not a text box. Focusing either text box would run its
            // GotFocus handler and clear the error at once.
            this.ErrTextBlock.Focus();
        }

        /// <summary>
        /// Undoes ReportErr: clears the flag and message, hides the error panel, shows the
        /// anonymous panel and restores both borders to the normal brush.
        /// </summary>
        private void CleanErrorState()
        {
            IsInErrorState = false;
            this.AnonCheckStackPanel.Visibility = Visibility.Visible;
            this.ErrPanel.Visibility = Visibility.Collapsed;
            ErrTextBlock.Text = null;
            AdobeIDTextBox.BorderBrush = TextBoxNormalBorderBursh;
            PasswdTextBox.BorderBrush = TextBoxNormalBorderBursh;
        }

        /// <summary>
        /// Next button pressed
        /// </summary>
        /// <param name="aw">Dest workflow</param>
        public void Next(ActivationWorkflow aw)
        {

            // Read before the error check, so the latest input is kept even when Next returns
            // early.
            _adobeID = this.AdobeIDTextBox.Text;
            _password = this.PasswdTextBox.Password;
                      
            // While an error is shown, Next does nothing until a text box gains focus or the host
            // calls UpdateUIStatus again.
            if (IsInErrorState)
                return;

            // The anonymous choice takes priority over upgrade and needs no credentials, because
            // the login form is disabled while it is checked.
            if (IsAnonActivate)
            {
                aw.AnonActivate();
            }
            else if (IsAnonUpgrade)
            {
                // Whitespace-only values count as blank, but the values passed on are not trimmed.
                if (_adobeID != null && _adobeID.Trim() != "" &&
                    _password != null && _password.Trim() != "")
                {
                    // The vendor argument is the picker's SelectedValue converted to text.
                    aw.Upgrade(_adobeID, _password, this.eBookVendorComboBox.SelectedValue.ToString());
                }
                else
                {
                    // A blank field keeps the user on this dialog and marks only the empty boxes.
                    ReportErr(USER_INPUT_ERROR_TYPE.USER_PASSWD_MISSING);
                }
            }
            else
            {
                if (_adobeID != null && _adobeID.Trim() != "" &&
                    _password != null && _password.Trim() != "")
                {
                    aw.Activate(_adobeID, _password, this.eBookVendorComboBox.SelectedValue.ToString());
                }
                else
                {
                    ReportErr(USER_INPUT_ERROR_TYPE.USER_PASSWD_MISSING);
                }
            }
        }

        /// <summary>
        /// Cancel button pressed
        /// </summary>
        /// <param name="aw">Dest workflow</param>
        public void Cancel(ActivationWorkflow aw)
        {
            // Nothing is validated; cancelling is left to the workflow.
            aw.Cancel();
        }

        /// <summary>
        /// Goes the back.
        /// </summary>
        /// <param name="aw">Dest Workflow</param>
        public void GoBack(ActivationWorkflow aw)
        {
            aw.GoBack();
        }

        /// <summary>
        /// Determines whether this instance can goto next dialog state.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can next; otherwise, <c>false</c>.
        /// </returns>
        public bool CanNext()
        {
            // Always true. Blank-field checks happen inside Next instead of disabling the button.
            return true;
        }

        /// <summary>
        /// Determines whether this instance can cancel the cur activation dialog.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can cancel; otherwise, <c>false</c>.
        /// </returns>
        public bool CanCancel()
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance can goto pre dialog state.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can goBack; otherwise, <c>false</c>.
        /// </returns>        
        public bool CanGoBack()
        {
            // Value set by UpdateUIStatus: false only for on-demand activation.
            return _canGoback;
        }

        /// <summary>
        /// The text used for Goback button
        /// </summary>
        /// <returns></returns>
        public string GoBackButtonText()
        {
            return DE.LocalResources.ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        /// <summary>
        /// The text used by Next button
        /// </summary>
        /// <returns></returns>
        public string NextButtonText()
        {
            return _nextButtonText;
        }

        #region Event Handlers

        /// <summary>
        /// Switches between anonymous activation and credential entry. When checked, it disables
        /// the login form, dims it and the prompt to 0.5 opacity, and uses the plain next label.
        /// OnUIStatusChanged lets the host refresh its button. UpdateUIStatus also calls this with
        /// a null event argument.
        /// </summary>
        private void AnonCheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing it with true treats the indeterminate
            // state as unchecked.
            if (this.AnonCheckBox.IsChecked == true)
            {
                IsAnonActivate = true;
                this.LoginForm.IsEnabled = false;
                this.LoginForm.Opacity = 0.5;
                this.ProptTextBlock.Opacity = 0.5;
                _nextButtonText = DE.LocalResources.ActivationRes.STR_NEXT_BUTTON_LABEL;
            }
            else
            {
                IsAnonActivate = false;
                this.LoginForm.IsEnabled = true;
                this.LoginForm.Opacity = 1;
                this.ProptTextBlock.Opacity = 1;
                _nextButtonText = DE.LocalResources.ActivationRes.STR_AUTHORIZE_BUTTON_LABEL;
            }
            OnUIStatusChanged();
        }

        /// <summary>
        /// Re-running UpdateUIStatus with the stored type clears the error state, so the next Next
        /// call proceeds.
        /// </summary>
        private void AdobeIDTextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IsInErrorState)
            {
                UpdateUIStatus(currentType);
            }
        }

        /// <summary>
        /// Same rule as the ID box: focusing the password box after an error clears it.
        /// </summary>
        private void PasswdTextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IsInErrorState)
            {
                UpdateUIStatus(currentType);
            }
        }


        #endregion

        /// <summary>
        /// Static brush shared by all instances, applied to the boxes that ReportErr marks.
        /// </summary>
        private static readonly SolidColorBrush TextBoxErrBorderBursh
            = new SolidColorBrush(Color.FromRgb(0xFF, 0x00, 0x00));

        /// <summary>
        /// Border brush that CleanErrorState restores on both text boxes.
        /// </summary>
        private static readonly SolidColorBrush TextBoxNormalBorderBursh
            = new SolidColorBrush(Color.FromRgb(127, 157, 185));

        /// <summary>
        /// Raised with null EventArgs, and only when someone has subscribed.
        /// </summary>
        private void OnUIStatusChanged()
        {
            if (UIStatusChanged != null)
            {
                UIStatusChanged(this, null);
            }
        }

        /// <summary>
        /// Automation object's text for a11y.
        /// </summary>
        /// <returns></returns>
        public string AutomationText()
        {
            // Returns an empty string, so this dialog adds no automation text of its own.
            return "";
        }

        /// <summary>
        /// Opens the link's URI through Process.Start and marks the event handled, so the hyperlink
        /// does not navigate itself. A null URI is skipped but still marked handled.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Uri uri = e.Uri;
            if (uri != null)
            {
                System.Diagnostics.Process.Start(uri.ToString());
            }
            e.Handled = true;
        }

        /// <summary>
        /// Any vendor other than index 0 hides the help links and disables them; Hidden keeps their
        /// layout space. It also relabels both fields for vendor credentials. Index 0 restores the
        /// default labels and links.
        /// </summary>
        private void eBookVendorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.eBookVendorComboBox.SelectedIndex != 0)
            {
                this.ForgotPasswordTextBlock.Visibility = Visibility.Hidden;
                this.forgotPasswdLink.IsEnabled = false;
                this.CreateAdobeIDTextBlock.Visibility = Visibility.Hidden;
                this.createAccountLink.IsEnabled = false;
                this.AdobeIDTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_FORM_VENDORID;
                this.PasswordTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_FORM_VENDORPASSWORD;
                // Automation names follow the visible labels, so screen readers announce the same
                // field names that are shown.
                System.Windows.Automation.AutomationProperties.SetName(this.AdobeIDTextBox,
                    DE.LocalResources.ActivationRes.STR_USER_PASSWORD_FORM_VENDORID);
                System.Windows.Automation.AutomationProperties.SetName(this.PasswdTextBox,
                    DE.LocalResources.ActivationRes.STR_USER_PASSWORD_FORM_VENDORPASSWORD);
            }
            else
            {
                this.ForgotPasswordTextBlock.Visibility = Visibility.Visible;
                this.forgotPasswdLink.IsEnabled = true;
                this.CreateAdobeIDTextBlock.Visibility = Visibility.Visible;
                this.createAccountLink.IsEnabled = true;
                this.AdobeIDTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_FORM_ADOBEID;
                this.PasswordTextBlock.Text = DE.LocalResources.ActivationRes.STR_USER_PASSWORD_FORM_PASSWORD;
                System.Windows.Automation.AutomationProperties.SetName(this.AdobeIDTextBox,
                    DE.LocalResources.ActivationRes.STR_USER_PASSWORD_FORM_ADOBEID);
                System.Windows.Automation.AutomationProperties.SetName(this.PasswdTextBox,
                    DE.LocalResources.ActivationRes.STR_USER_PASSWORD_FORM_PASSWORD);
            }
        }


    }

    /// <summary>
    /// Subclass of ComboBox to support Automation
    /// </summary>
    public class VendorComboBox : ComboBox
    {
        /// <summary>
        /// Creates Automation Peer for this control so that it can be exposed to Automation infrastructure.
        /// </summary>
        /// <returns>AutomationPeer for this control. It is overriden to provide custom Peer object.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Supplies the custom peer, so automation clients see this combo box through
            // VendorComboBoxAutomationPeer rather than the default combo box peer.
            return new DE.View.Automation.VendorComboBoxAutomationPeer(this);
        }
    }
}
