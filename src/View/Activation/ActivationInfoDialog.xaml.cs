using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DE.Model.VO;
using DE.Model.Fulfillment;
using DE.Model.Activation;
using DE.LocalResources;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for ActivationInfoDialog.xaml
    /// </summary>
    public partial class ActivationInfoDialog : UserControl, IActivationDialog
    {
        public event EventHandler UIStatusChanged;
        private ActivationVO defaultActivationVO = null;

        public ActivationInfoDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Anonymous activations are hidden through the collection's default view; the row of the
        /// default account is remembered so that Loaded can check it.
        /// </summary>
        public void ShowActivationList(ObservableCollection<ActivationVO> ActivationList)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(ActivationList);
            view.Filter = new Predicate<object>(AnonymousFilterCallBack);

            String defaultAccount = FulfillmentWorkflow.getDefaultAccount();
            ActivationListView.ItemsSource = ActivationList;
            defaultActivationVO = null;
            if (ActivationList != null && ActivationList.Count > 0 && defaultAccount != null && !defaultAccount.Trim().Equals(""))
            {
                foreach (var item in ActivationList)
                {
                    if (!item.IsAnonymous && defaultAccount.Equals(item.UserID))
                    {
                        defaultActivationVO = item;
                        break;
                    }
                }
            }
        }

        public bool AnonymousFilterCallBack(object obj)
        {
            var acvo = obj as ActivationVO;
            if (acvo == null) return false;
            return !acvo.IsAnonymous;
        }

        #region IActivationDialog Members

        /// <summary>
        /// OK closes the workflow. The Go Back button is labelled "change default ID" and moves on
        /// to the page that changes the default account.
        /// </summary>
        public void Next(ActivationWorkflow aw)
        {
            aw.CloseActivationInfoWorkflow();
        }

        public void Cancel(ActivationWorkflow aw)
        {
        }

        public void GoBack(ActivationWorkflow aw)
        {
            aw.ShowChangingDefaultAccountDialog();
        }

        public bool CanNext()
        {
            return true;
        }

        public bool CanCancel()
        {
            return false;
        }

        public bool CanGoBack()
        {
            return true;
        }

        public string GoBackButtonText()
        {
            return ActivationRes.STR_CHANGEDEFAULTID_BUTTON_LABEL;
        }

        public string NextButtonText()
        {
            return ActivationRes.STR_OK_BUTTON_LABEL;
        }

        public String AutomationText()
        {
            return "";
        }

        #endregion

        /// <summary>
        /// Selection waits for Loaded because the item containers, and the check boxes inside them,
        /// do not exist before the list has been laid out.
        /// </summary>
        private void ActivationListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (defaultActivationVO != null)
            {
                ActivationListView.SelectedItem = defaultActivationVO;
            }
            else
            {
                ActivationListView.SelectedIndex = 0;
                defaultActivationVO = (ActivationVO)ActivationListView.SelectedItem;
            }
            checkSelectedItem();
        }

        private void checkSelectedItem()
        {
            ListViewItem li = findListViewItem(ActivationListView.SelectedItem as ActivationVO);
            if (li == null) return;
            CheckBox cb = DE.View.Utils.ViewUtils.FindVisualChild<CheckBox>(li);
            if (cb != null)
            {
                cb.IsChecked = true;
            }
        }

        private ListViewItem findListViewItem(ActivationVO actVO)
        {
            if (actVO == null) return null;
            return ActivationListView.ItemContainerGenerator.ContainerFromItem(actVO) as ListViewItem;
        }
    }
}
