/*
 * Shows the account activations in a list, with anonymous entries filtered out, and preselects the
 * one for the default account. ShowActivationList must run before the list's Loaded event, because
 * it sets the remembered default item that Loaded selects and ticks. Through the
 * IDeviceActivationDialog members the dialog offers only an OK-style Next, which closes the
 * activation info workflow. Cancel and go-back report false and do nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Automation.Peers;
using DE.Model.VO;
using DE.Model.Fulfillment;
using DE.Model.Activation;
using DE.LocalResources;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for DeviceActivationInfoDialog.xaml
    /// </summary>
    public partial class DeviceActivationInfoDialog : UserControl, IDeviceActivationDialog
    {
        public event EventHandler UIStatusChanged;
        ActivationVO defaultActivationVO = null;
        public DeviceActivationInfoDialog()
        {
            InitializeComponent();
        }

        public void ShowActivationList(ObservableCollection<ActivationVO> ActivationList)
        {
            // The filter is set on the collection's default view, which the ListView uses when it
            // is bound to the same collection. This is how anonymous activations are hidden from
            // the list.
            ICollectionView view = CollectionViewSource.GetDefaultView(ActivationList);
            view.Filter = new Predicate<object>(AnonymousFilterCallBack);

            String defaultAccount = FulfillmentWorkflow.getDefaultAccount();
            ActivationListView.ItemsSource = ActivationList;
            // This is reset on every call, so an item chosen by an earlier call can't outlive a
            // new list.
            defaultActivationVO = null;
            // A null, empty or all-whitespace default account skips the search and leaves no
            // default. Otherwise the first non-anonymous item whose UserID exactly equals the
            // account wins. For example, with the account "a" and items [anonymous "a", "b", "a"],
            // the third item is chosen.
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

        /// <summary>
        /// The view keeps an item only if it is an ActivationVO that is not anonymous. Any other
        /// object is hidden.
        /// </summary>
        public bool AnonymousFilterCallBack(object obj)
        {
            var acvo = obj as ActivationVO;
            if (acvo == null) return false;
            return !acvo.IsAnonymous;
        }

        
        #region IDeviceActivationDialog Members

        /// <summary>
        /// Next is the only action with an effect; Cancel and GoBack are empty, and CanCancel and
        /// CanGoBack return false.
        /// </summary>
        public void Next(DeviceActivationWorkflow aw)
        {
            aw.CloseActivationInfoWorkflow();
        }

        public void Cancel(DeviceActivationWorkflow aw)
        {
            
        }

        public void GoBack(DeviceActivationWorkflow aw)
        {
           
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
           return false;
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

        private void ActivationListView_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// If no default was found, the first item is selected instead, and it is remembered as the
        /// default. Because SelectedIndex indexes the filtered view, this is the first
        /// non-anonymous activation.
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

        /// <summary>
        /// This ticks the CheckBox inside the selected row's container. If the container has not
        /// been generated yet, ContainerFromItem yields null and nothing is ticked.
        /// </summary>
        private void checkSelectedItem()
        {
            ListViewItem li =  findListViewItem(ActivationListView.SelectedItem as ActivationVO);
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
