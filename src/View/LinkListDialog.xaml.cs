using System.Windows;
using System.Windows.Automation.Peers;
using DE.LocalResources;
using DE.Model;
using DE.Model.Utils;
using DE.View.Automation;
using DE.ViewModel;

namespace DE.View
{
    /// <summary>
    /// Lists the links of the current page. "Move To" shows and selects the chosen link in the
    /// reading view; "Activate" follows it. Either closes the dialog.
    /// </summary>
    public partial class LinkListDialog : Window
    {
        private ReaderDataProxy _readerDataProxy = MainDataProxy.Instance.MainReaderDataProxy;

        public LinkListDialog()
        {
            InitializeComponent();

            Title = SystemDialogRes.STR_LINKSLIST;
            MoveToBtn.Content = SystemDialogRes.STR_MOVETOLINK_BTN;
            ActivateBtn.Content = SystemDialogRes.STR_ACTIVATELINK_BTN;

            // The list is filled before the dialog is shown, so its automation name can tell
            // whether the page has links. Init also gives the list the focus it gets on showing.
            linkList.Init();
        }

        private void MoveToBtn_Click(object sender, RoutedEventArgs e)
        {
            LinkItemViewModel item = linkList.SelectedItem;
            if (item != null)
            {
                _readerDataProxy.NavigateToSelection(item.Range);
            }
            Close();
        }

        private void ActivateBtn_Click(object sender, RoutedEventArgs e)
        {
            LinkItemViewModel item = linkList.SelectedItem;
            if (item != null)
            {
                RMSDK_API.reader_activateLinkByLocation(_readerDataProxy.ReaderVO.Handle, item.Range.StartLocation);
            }
            Close();
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new LinkListDialogAutomationPeer(this);
        }
    }
}
