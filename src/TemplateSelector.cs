/*
 * Holds WPF view helpers. Template selectors pick a DataTemplate by container type or by a field
 * of the bound item. Several list and view controls change nothing but their automation peer. A
 * ListView variant changes how mouse clicks select rows. Selectors look templates up with
 * FindResource on the container, so the resource keys must be reachable from it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Input;


using DE.Model.VO;
using DE.View.Utils;
using DE.Model.Utils;
using DE.ViewModel;
using System.Windows.Automation.Peers;
using DE.Properties;
using DE.View.Automation;



namespace DE
{
    public class SortTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The cast throws for any container other than a ContentPresenter. A presenter whose
            // templated parent is the ComboBox shows the value in the closed box and gets the
            // collapsed template; drop-down items get the expanded one.
            ContentPresenter presenter = (ContentPresenter)container;
            if (presenter.TemplatedParent is ComboBox)
            {
                return (DataTemplate)presenter.FindResource("SortComboCollapsed");
            }
            else
            {
                return (DataTemplate)presenter.FindResource("SortComboExpanded");
            }
        }
    }

    public class BookshelfTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            TagVO tag = item as TagVO;
            ContentPresenter presenter = container as ContentPresenter;

            DataTemplate dt;
            // Only a tag whose ID is exactly "SystemBookshelf" gets its own template, and every
            // other tag uses UserBookshelf; a null item throws here.
            if (tag.ID == "SystemBookshelf")
                dt = presenter.FindResource("SystemBookshelf") as DataTemplate;
            else
                dt = presenter.FindResource("UserBookshelf") as DataTemplate;

            return dt;
        }
    }

    public class DeviceTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DeviceVO device = item as DeviceVO;
            ContentPresenter presenter = container as ContentPresenter;

            DataTemplate dt;
            // Type "Device" selects the Device template; any other value, null included, gets
            // StorageCard.
            if (device.Type == "Device")
                dt = presenter.FindResource("Device") as DataTemplate;
            else
                dt = presenter.FindResource("StorageCard") as DataTemplate;

            return dt;
        }
    }

    public class MyGridView : GridView
    {
        private DataTemplate itemTemplate;

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set { itemTemplate = value; }
        }

        /// <summary>
        /// ListView automation gets a peer built for this view instead of the default GridView
        /// peer.
        /// </summary>
        protected override System.Windows.Automation.Peers.IViewAutomationPeer GetAutomationPeer(System.Windows.Controls.ListView parent)
        {
            return new MyGridViewAutomationPeer(this, parent);
        }
    }

    public class LastReadGridView : GridView
    {
        protected override System.Windows.Automation.Peers.IViewAutomationPeer GetAutomationPeer(System.Windows.Controls.ListView parent)
        {
            return new LastReadAutomationPeer(this, parent);
        }
    }

    public class BookshelfListBox : ListBox
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new BookshelfAutomationPeer(this);
        }
    }

    public class DeviceListBox : ListBox
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new DeviceAutomationPeer(this);
        }
    }

    public class SortComboBox : ComboBox
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SortComboBoxAutomationPeer(this);
        }
    }

    public class MyListView : ListView
    {
        /// <summary>
        /// Every generated row is a MyListItem, and items that already are one are used directly,
        /// so the click handling below applies to all rows.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MyListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MyListItem;
        }
    }

    public class MyListItem : ListViewItem
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Pressing an already selected row without Ctrl leaves the selection unchanged, so a
            // multi-row selection survives the press.
            if (IsSelected && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.None)
                return;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Without Ctrl the press handling also runs at release and selects the row then; with
            // Ctrl only the press itself selected it.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.None)
                base.OnMouseLeftButtonDown(e);
            base.OnMouseLeftButtonUp(e);
        }
    }

}
