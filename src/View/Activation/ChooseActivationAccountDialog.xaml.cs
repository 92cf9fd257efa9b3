/*
 * Lets the user pick which non-anonymous account a device is authorized with, as one step of a
 * DeviceActivationWorkflow. ShowActivationList filters anonymous entries out of the list's default
 * view and remembers the entry matching the stored default account. When the list loads, that
 * entry, or else the first visible one, is selected and its radio button checked. Checking a radio
 * button, by mouse or by Space key, records the chosen ActivationVO in actVO, and Next passes on
 * its UserID. The ListView and automation peer classes at the end give each row an accessible name
 * built from its ID text and checked state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using DE.LocalResources;
using DE.Model.Activation;
using System.Windows.Automation;
using DE.Model.VO;
using System.ComponentModel;
using System.Windows.Threading;
using DE.Model.Fulfillment;
using DE.View.Utils;

namespace DE.View.Activation
{
    /// <summary>
    /// Interaction logic for ChooseActivationAccountDialog.xaml
    /// </summary>
    public partial class ChooseActivationAccountDialog : UserControl, IDeviceActivationDialog
    {
        private System.EventHandler uiStatusChanged;
        /// <summary>
        /// Entry to preselect on load: set from the stored default account, from the first row, or
        /// from the last checked radio button.
        /// </summary>
        private ActivationVO defaultActivationVO = null;
        /// <summary>
        /// Account currently checked; while it is null, Next does nothing and ActivatedAccountName
        /// returns an empty string.
        /// </summary>
        private ActivationVO actVO = null;

        public ChooseActivationAccountDialog()
        {
            InitializeComponent();

            // The description is built from inlines so its middle part can be bold, with a period
            // from the resources after it.
            DescriptionTextBlock.Inlines.Add(new Run(ActivationRes.STR_CHOOSEACTIVATIONACCOUNT_DESP));
            DescriptionTextBlock.Inlines.Add(new Bold(new Run(ActivationRes.STR_CHOOSEACTIVATIONACCOUNT_DESP_BOLD)));
            DescriptionTextBlock.Inlines.Add(new Run(ActivationRes.STR_PERIOD_MARK));
        }

        public event EventHandler UIStatusChanged
        {
            add
            {
                uiStatusChanged += value;
            }
            remove
            {
                uiStatusChanged -= value;
            }
        }

        public string ActivatedAccountName()
        {
            if (actVO != null) return actVO.UserName;

            return "";
        }
        public void ShowActivationList(ObservableCollection<ActivationVO> ActivationList)
        {
            // The filter goes on the collection's default view, which the ListView uses when
            // ItemsSource is the collection itself, so anonymous entries never appear as rows; any
            // other control bound to the same collection sees the filter too.
            ICollectionView view = CollectionViewSource.GetDefaultView(ActivationList);
            view.Filter = AnonymousFilterCallBack;

            String strDefaultActivationAccount = FulfillmentWorkflow.getDefaultAccount();
            this.ActivationListView.ItemsSource = ActivationList;

            // A default is looked up only for a non-empty list and a non-blank stored account;
            // otherwise defaultActivationVO keeps whatever value it already had.
            if(ActivationList != null && ActivationList.Count > 0 && strDefaultActivationAccount != null && !strDefaultActivationAccount.Trim().Equals("")){
                foreach (ActivationVO tmpActivationVO in ActivationList)
                {
                    // Skip anonymous account
                    if (tmpActivationVO.IsAnonymous) continue;

                    // Matches on UserID, not UserName, and the first match wins: a stored default
                    // of "u2" with entries u1 and u2 picks the u2 entry.
                    if (strDefaultActivationAccount.Equals(tmpActivationVO.UserID))
                    {
                        defaultActivationVO = tmpActivationVO;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Filter predicate for the default view: keeps an item only if it is an ActivationVO that
        /// is not anonymous, so items of any other type are hidden too.
        /// </summary>
        public Boolean AnonymousFilterCallBack(Object obj)
        {
            ActivationVO actVO = obj as ActivationVO;

            if(actVO == null) return false;

            return !actVO.IsAnonymous;
        }

        /// <summary>
        /// Does nothing while no account is chosen. ActivationListView_Loaded checks the
        /// preselected radio button, which sets actVO through RadioButton_Checked.
        /// </summary>
        public void Next(DeviceActivationWorkflow aw)
        {
            if (this.actVO == null) return;

            aw.Next(this.actVO.UserID);
        }

        public void Cancel(DeviceActivationWorkflow aw)
        {
            aw.Cancel();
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
            return ActivationRes.STR_AUTHORIZE_DEVICE;
        }

        public string AutomationText()
        {
            return "";
        }

        private void ActivationListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (defaultActivationVO != null)
            {
                this.ActivationListView.SelectedItem = defaultActivationVO;
            }
            else
            {
                // Index 0 is the first row left after the anonymous filter; for an empty list
                // SelectedItem stays null and checkDefaultItem returns without doing anything.
                this.ActivationListView.SelectedIndex = 0;

                defaultActivationVO = (ActivationVO)this.ActivationListView.SelectedItem;
            }

            checkDefaultItem();
        }
       
        private void ActivationListView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // Space on the focused row checks its radio button, which raises
                // RadioButton_Checked just as a click would.
                checkSelectedItem();
            }
        }

        /// <summary>
        /// Same as checkDefaultItem but without revealing the defaultID marker, so only the row
        /// preselected on load is marked as default.
        /// </summary>
        private void checkSelectedItem()
        {
            ListViewItem lvi = findListViewItem(this.ActivationListView.SelectedItem as ActivationVO);
            if (lvi == null) return;

            RadioButton rbtn = ViewUtils.FindVisualChild<RadioButton>(lvi);

            if (rbtn != null)
            {
                rbtn.IsChecked = true;
            }
        }

        private void checkDefaultItem()
        {
            ListViewItem lvi = findListViewItem(this.ActivationListView.SelectedItem as ActivationVO);
            if (lvi == null) return;

            RadioButton rbtn = ViewUtils.FindVisualChild<RadioButton>(lvi);

            if (rbtn != null)
            {
                rbtn.IsChecked = true;
            }

            // Shows the row's defaultID text block to mark it as the default account.
            TextBlock defaultID = ViewUtils.FindNamedTextBlockVisualChild<TextBlock>(lvi, "defaultID");
            defaultID.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Relies on the row template placing the radio button directly inside the ContentPresenter
        /// whose Content is the data item; with any other nesting this returns null and the click
        /// or check is ignored.
        /// </summary>
        private ActivationVO findItemByControl(Control c)
        {
            if(c == null) return null;

            ContentPresenter cp = VisualTreeHelper.GetParent(c) as ContentPresenter;

            if (cp == null) return null;

            return cp.Content as ActivationVO;
        }

        private ListViewItem findListViewItem(ActivationVO actVO)
        {
            if(actVO == null) return null;

            // ContainerFromItem returns null while the row has no generated container, for example
            // before layout or when virtualized, so callers quietly skip.
            return ActivationListView.ItemContainerGenerator.ContainerFromItem(actVO) as ListViewItem;
        }

        /// <summary>
        /// Keeps the list selection and actVO in step with the checked radio button, and makes that
        /// item the one to reselect if the list loads again.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;

            this.actVO = findItemByControl(rbtn);

            if (actVO == null) return;

            defaultActivationVO = this.actVO;
            this.ActivationListView.SelectedItem = this.actVO;
        }

        private void RadioButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;

            // Records the clicked row as the chosen account, as RadioButton_Checked does, but
            // leaves the selection alone.
            this.actVO = findItemByControl(rbtn);

            if (actVO == null) return;

            // In case some elements are unreachable due to the handling of mouse click and/or keyboard input on the ListViewItem,
            // we explicitly set the focus to the respective ListViewItem to access those elements. 
            ListViewItem lvi = findListViewItem(actVO);
            if (lvi != null)
            {
                lvi.Focus();
            }
        }
        
        /// <summary>
        /// Depth-first search with an explicit stack that returns the first FrameworkElement with
        /// the given Name, or null; children that are not FrameworkElements are not searched below,
        /// and siblings are visited last-first because the last one pushed is popped first.
        /// </summary>
        private FrameworkElement FindByName(string name, FrameworkElement root)
        {
            Stack<FrameworkElement> tree = new Stack<FrameworkElement>();
            tree.Push(root);

            while (tree.Count>0)
            {
                FrameworkElement current = tree.Pop();
                if (current.Name == name)
                    return current;

                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; ++i)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is FrameworkElement)
                        tree.Push((FrameworkElement)child);
                }
            }
            return null;
        }


        public void Next(ActivationWorkflow aw)
        {
            // This is implemented in another overloaded method for DeviceActivationWorkflow
            return;
        }

        public void Cancel(ActivationWorkflow aw)
        {
            // This is implemented in another overloaded method for DeviceActivationWorkflow
            return;
        }


        public void GoBack(ActivationWorkflow aw)
        {
            return;
        }

    }

    /// <summary>
    /// ListView whose automation peer gives every row the custom accessible name built below.
    /// </summary>
    class DefaultDeviceActivationInfoListView : ListView
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new DefaultDeviceActivationInfoListAutomationPeer(this);
        }
    }

    class DefaultDeviceActivationInfoListAutomationPeer : ListViewAutomationPeer
    {
        public DefaultDeviceActivationInfoListAutomationPeer(ListView owner) : base(owner) { }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new DefaultDeviceActivationInfoListItemAutomationPeer(item, this);
        }
    }

    class DefaultDeviceActivationInfoListItemAutomationPeer : ListBoxItemAutomationPeer
    {
        private SelectorAutomationPeer listviewAP;
        public DefaultDeviceActivationInfoListItemAutomationPeer(object item, SelectorAutomationPeer selectorAutomationPeer)
            : base(item, selectorAutomationPeer) 
        {
            this.listviewAP = selectorAutomationPeer;
        }

        /// <summary>
        /// Name read by assistive tools: the text of the "ID" text block under the row's first
        /// child, when that child is a radio button's peer, plus a checked or unchecked suffix from
        /// the resources. If the first child is not a radio button peer, the name is empty.
        /// </summary>
        protected override string GetNameCore()
        {
            String defaultName = String.Empty;

            List<AutomationPeer> childrenChain = this.GetChildrenCore();

            if (childrenChain != null && childrenChain.Count>0 && childrenChain[0] != null)
            {
                RadioButtonAutomationPeer rbap = childrenChain[0] as RadioButtonAutomationPeer;

                if (rbap != null && rbap.Owner != null)
                {
                    RadioButton rbtn = rbap.Owner as RadioButton;

                    TextBlock idTextBlock = ViewUtils.FindNamedTextBlockVisualChild<TextBlock>(rbtn, "ID");
                    if (idTextBlock != null)
                    {
                        defaultName = idTextBlock.Text;
                    }

                    if (rbtn != null && rbtn.IsChecked==true)
                    {
                        defaultName = defaultName + ActivationRes.STR_CHANGEDEFAULTACCOUNT_ITEM_CHECKED_AUTO;
                    }
                    else
                    {
                        defaultName = defaultName + ActivationRes.STR_CHANGEDEFAULTACCOUNT_ITEM_UNCHECKED_AUTO;
                    }
                }
            }

            return defaultName;
        }
    }
}
