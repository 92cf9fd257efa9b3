/*
 * Shows an activation failure as one of three pages: a failed connection, too many activations, or
 * any other server error. ShowErrorMessage splits the raw message into a code and a detail,
 * getErrorType maps the code to a kind, and ShowError fills the title, code, description and
 * prompt text blocks for that kind. The page offers Try Again and Cancel, both of which hand
 * control back to the ActivationWorkflow, and it has no way back.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using DE.Model.Activation;
using DE.LocalResources;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for ActivationErrorDialog.xaml
    /// </summary>
    public partial class ActivationErrorDialog : UserControl, IActivationDialog
    {
        public event EventHandler UIStatusChanged;

        public ActivationErrorDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The message has the form "Error_Code Error_Detail" and is split at the first space. A
        /// null message leaves both parts null.
        /// </summary>
        public void ShowErrorMessage(String errMsg)
        {
            String errorCode = null;
            String errorDetail = null;

            if (errMsg != null)
            {
                // The count of 2 keeps any later spaces inside the detail, so "E_X bad reply from
                // host" gives the code "E_X" and the detail "bad reply from host".
                String[] strGroup = errMsg.Split(new Char[] { ' ' }, 2);
                if (strGroup.Length > 0) errorCode = strGroup[0];
                if (strGroup.Length > 1) errorDetail = strGroup[1];
            }

            ShowError(getErrorType(errorCode), errorCode, errorDetail);
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any other code, including null, falls through to
        /// SERVER_ERROR, so an unknown failure still gets the generic server page with its code
        /// shown.
        /// </summary>
        private ERROR_TYPE getErrorType(String errorCode)
        {
            if (errorCode == "E_ADEPT_NETWORK")
                return ERROR_TYPE.CONNECT_ERROR;
            else if (errorCode == "E_ACT_TOO_MANY_ACTIVATIONS")
                return ERROR_TYPE.NUMBER_LIMIT_ERROR;
            else
                return ERROR_TYPE.SERVER_ERROR;
        }

        private void ShowError(ERROR_TYPE type, String errorCode, String errorDetail)
        {
            switch (type)
            {
                case ERROR_TYPE.CONNECT_ERROR:
                    ErrTitleTextBlock.Text = ActivationRes.STR_ERROR_CONNECTION_TITLE;
                    // The connection page has no code line, so the received code and detail are
                    // not displayed here.
                    ErrCodeTextBlock.Text = null;
                    ErrDescriptionTextBlock.Text = ActivationRes.STR_ERROR_CONNECTION_DESP;
                    ProptTextBlock.Text = ActivationRes.STR_ERROR_CONNECTION_PROPT;
                    break;
                case ERROR_TYPE.NUMBER_LIMIT_ERROR:
                    ErrTitleTextBlock.Text = ActivationRes.STR_ERROR_NUMBERLIMIT_TITLE;
                    // A null detail concatenates as empty, which leaves the code followed by a
                    // single space.
                    ErrCodeTextBlock.Text = ActivationRes.STR_ERROR_CODE_PRE + errorCode + " " + errorDetail;
                    ErrDescriptionTextBlock.Text = ActivationRes.STR_ERROR_NUMBERLIMIT_DESP;
                    // Clearing Text also drops the inlines of an earlier call before the prefix,
                    // link and suffix are added.
                    ProptTextBlock.Text = null;
                    // The prompt is built from inlines so that only its middle part is a clickable
                    // link between the localized prefix and suffix.
                    ProptTextBlock.Inlines.Add(new Run(ActivationRes.STR_ERROR_NUMBERLIMIT_PROPT_PRE));
                    Hyperlink hlink = new Hyperlink(new Run(ActivationRes.STR_ERROR_NUMBERLIMIT_PROPT_LINK_TEXT));
                    hlink.NavigateUri = new System.Uri("http://www.vendor.example/support/digitaleditions/");
                    // A Hyperlink inside a plain TextBlock, with no navigation host, does not open
                    // its target by itself, so every new link gets this handler.
                    hlink.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
                    ProptTextBlock.Inlines.Add(hlink);
                    ProptTextBlock.Inlines.Add(new Run(ActivationRes.STR_ERROR_NUMBERLIMIT_PROPT_SUB));
                    break;
                case ERROR_TYPE.SERVER_ERROR:
                    ErrTitleTextBlock.Text = ActivationRes.STR_ERROR_ACTSERVER_TITLE;
                    ErrCodeTextBlock.Text = ActivationRes.STR_ERROR_CODE_PRE + errorCode + " " + errorDetail;
                    ErrDescriptionTextBlock.Text = ActivationRes.STR_ERROR_ACTSERVER_DESP;
                    ProptTextBlock.Text = ActivationRes.STR_ERROR_ACTSERVER_PROPT;
                    break;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Uri uri = e.Uri;
            if (uri != null)
            {
                // The URI string is passed to the shell, which opens it with the default handler
                // for its scheme.
                Process.Start(uri.ToString());
            }
            // Handled is set even when the URI is null, so the request does not route further up
            // the tree.
            e.Handled = true;
        }

        #region IActivationDialog Members

        /// <summary>
        /// Next is labelled as trying again and hands the choice back to the workflow.
        /// </summary>
        public void Next(ActivationWorkflow aw)
        {
            aw.Next();
        }

        public void Cancel(ActivationWorkflow aw)
        {
            aw.Cancel();
        }

        /// <summary>
        /// Left empty to match CanGoBack returning false.
        /// </summary>
        public void GoBack(ActivationWorkflow aw)
        {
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

        /// <summary>
        /// The label is still supplied, although going back is disabled on this page.
        /// </summary>
        public string GoBackButtonText()
        {
            return ActivationRes.STR_GOBACK_BUTTON_LABEL;
        }

        public string NextButtonText()
        {
            return ActivationRes.STR_TRYAGAIN_BUTTON_LABEL;
        }

        /// <summary>
        /// Empty: this page adds no text for screen readers.
        /// </summary>
        public string AutomationText()
        {
            return "";
        }

        #endregion
    }
}
