/*
 * Dialog step in the activation workflow where the user picks which non-anonymous activation
 * becomes the default account. ShowActivationList filters out anonymous entries, binds the list
 * and remembers the entry matching the stored default. On Loaded that entry, or the first visible
 * one, is selected and its row radio button is checked. Radio button checks keep
 * defaultActivationVO in step with the selection. Next stores that entry's UserID through
 * FulfillmentWorkflow and closes the workflow. The ListView subclass at the end supplies custom
 * automation peers for the list and its items.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using DE.LocalResources;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for ChangingDefaultAccountDialog.xaml
    /// </summary>
    public partial class ChangingDefaultAccountDialog : UserControl, IActivationDialog
    {
        /// <summary>
        /// The activation to save on Next; set by ShowActivationList, the Loaded handler and
        /// RadioButton_Checked.
        /// </summary>
        private DE.Model.VO.ActivationVO defaultActivationVO = null;        

        #region IActivationInfo Members
        public event EventHandler UIStatusChanged;

        #endregion

        public ChangingDefaultAccountDialog()
        {            
            InitializeComponent();
        }

        /// <summary>
        /// all the activation will show in the listview
        /// </summary>
        /// <param name="ActivationList"></param>
        public void ShowActivationList(ObservableCollection<DE.Model.VO.ActivationVO> ActivationList)
        {
            // The filter goes on the collection's default view, which is the view the ListView
            // uses once the same collection is its ItemsSource, so anonymous entries are hidden.
            ICollectionView collectionView = CollectionViewSource.GetDefaultView(ActivationList);
            collectionView.Filter = new Predicate<object>(AnonymousFilterCallBack);

            string defaultAccount = Model.Fulfillment.FulfillmentWorkflow.getDefaultAccount();
            ActivationListView.ItemsSource = ActivationList;

            //Set active item according to the default account
            if (ActivationList != null && ActivationList.Count > 0 && defaultAccount != null && !defaultAccount.Trim().Equals(""))
            {
                foreach (DE.Model.VO.ActivationVO avo in ActivationList)
                {
                    //add only not anonymous
                    if (!avo.IsAnonymous)
                    {
                        // Exact, case-sensitive comparison of the stored default with each UserID;
                        // the first match wins.
                        if (defaultAccount.Equals(avo.UserID))
                        {
                            this.defaultActivationVO = avo;
                            break;
                        }
                    }
                }
            }
        }

        public bool AnonymousFilterCallBack(object obj)
        {
            DE.Model.VO.ActivationVO avo = obj as DE.Model.VO.ActivationVO;
            // Objects that are not ActivationVO are hidden as well.
            if (avo == null)
                return false;
            return !avo.IsAnonymous;
        }

        public void Next(DE.Model.Activation.ActivationWorkflow aw)
        {
            // A null selection or an anonymous one leaves the stored default unchanged, but the
            // workflow still closes.
            if (this.defaultActivationVO != null && !this.defaultActivationVO.IsAnonymous)
            {
                Model.Fulfillment.FulfillmentWorkflow.setDefaultAccount(this.defaultActivationVO.UserID);
            }

            //close ui
            aw.CloseActivationInfoWorkflow();
        }

        public void Cancel(DE.Model.Activation.ActivationWorkflow aw)
        {
            aw.CloseActivationInfoWorkflow();
        }

        public void GoBack(DE.Model.Activation.ActivationWorkflow aw)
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

        public string GoBackButtonText()
        {
            return ActivationRes.STR_CHANGEDEFAULTID_BUTTON_LABEL;
        }

        public string NextButtonText()
        {
            return ActivationRes.STR_CHANGE_BUTTON_LABEL;
        }

        public string AutomationText()
        {
            return "";
        }

        private void ActivationListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (defaultActivationVO != null)
            {
                this.ActivationListView.SelectedItem = this.defaultActivationVO;
            }
            else
            {
                // With no preselected entry, the first visible (non-anonymous) row is selected; if
                // there is none, SelectedItem stays null and so does defaultActivationVO.
                this.ActivationListView.SelectedIndex = 0;
                this.defaultActivationVO = (DE.Model.VO.ActivationVO)this.ActivationListView.SelectedItem;                
            }

            // Checking the radio button raises RadioButton_Checked, which sets the same item
            // again.
            this.checkSelectedItem();
        }

        private void ActivationListView_KeyUp(object sender, KeyEventArgs e)
        {
            // Space, like a click, marks the row selected by keyboard as the chosen account.
            if (e.Key == Key.Space)
            {
                this.checkSelectedItem();
            }
        }

        private void checkSelectedItem()
        {
            ListViewItem lvi = findListViewItem(this.ActivationListView.SelectedItem as DE.Model.VO.ActivationVO);

            // ContainerFromItem yields null when the row container has not been generated, and the
            // radio button is then left as it is.
            if (lvi == null)
                return;

            RadioButton rb = DE.View.Utils.ViewUtils.FindVisualChild<RadioButton>(lvi);
            if (rb != null)
            {
                rb.IsChecked = true;
            }
        }

        //updates selected activation info
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            DE.Model.VO.ActivationVO actVO = findItemByControl(rb);

            if (actVO == null)
                return;

            // Keeps the field that Next reads in step with the list selection.
            this.defaultActivationVO = actVO;
            this.ActivationListView.SelectedItem = actVO;
        }

        private void RadioButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            DE.Model.VO.ActivationVO actVO = findItemByControl(rb);

            if (actVO == null)
                return;

            ListViewItem lvi = findListViewItem(actVO);
            if (lvi != null)
            {
                // Focusing the row container moves keyboard focus and selection tracking to the
                // clicked row.
                lvi.Focus();                
            }
        }

        private DE.Model.VO.ActivationVO findItemByControl(System.Windows.Controls.Control c)
        {
            if (c == null)
                return null;
            // Expects the radio button's direct visual parent to be a ContentPresenter whose
            // Content is the row's item; otherwise returns null.
            ContentPresenter contentPresenter = VisualTreeHelper.GetParent(c) as ContentPresenter;

            if (contentPresenter == null)
                return null;

            return contentPresenter.Content as DE.Model.VO.ActivationVO;
        }

        private ListViewItem findListViewItem(DE.Model.VO.ActivationVO actVO)
        {
            if (actVO == null)
                return null;

            return ActivationListView.ItemContainerGenerator.ContainerFromItem(actVO) as ListViewItem;
        }
    }

    class DefaultActivationInfoListView : System.Windows.Controls.ListView
    {

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new DefaultActivationInfoListAutomationPeer(this);
        }
    }
    class DefaultActivationInfoListAutomationPeer : ListViewAutomationPeer
    {
        public DefaultActivationInfoListAutomationPeer(System.Windows.Controls.ListView owner)
            : base(owner)
        {

        }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new DefaultActivationInfoListItemAutomationPeer(item, this);
        }
    }
}
