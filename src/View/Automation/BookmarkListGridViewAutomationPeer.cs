using System.Windows.Automation.Peers;
using System.Windows.Controls;
using DE.ViewModel;

namespace DE.View.Automation
{
    /// <summary>
    /// Makes the bookmark list report itself as a List to screen readers, with item peers named
    /// from the bookmark title.
    /// </summary>
    class BookmarkListGridViewAutomationPeer : GridViewAutomationPeer, IViewAutomationPeer
    {
        private ListView listView = null;

        public BookmarkListGridViewAutomationPeer(GridView owner, ListView listView)
            : base(owner, listView)
        {
            this.listView = listView;
        }

        ItemAutomationPeer IViewAutomationPeer.CreateItemAutomationPeer(object item)
        {
            return new BookmarkListGridViewItemAutomationPeer(item, UIElementAutomationPeer.FromElement(listView) as ListViewAutomationPeer);
        }

        AutomationControlType IViewAutomationPeer.GetAutomationControlType()
        {
            return AutomationControlType.List;
        }
    }

    public class BookmarkListGridViewItemAutomationPeer : GridViewItemAutomationPeer
    {
        private ListViewAutomationPeer listviewAP;

        public BookmarkListGridViewItemAutomationPeer(object owner, ListViewAutomationPeer listviewAP)
            : base(owner, listviewAP)
        {
            this.listviewAP = listviewAP;
        }

        /// <summary>
        /// The accessible name is the bookmark's title; items that are not bookmark view models
        /// keep the default name.
        /// </summary>
        protected override string GetNameCore()
        {
            BookmarkItemViewModel bookmark = Item as BookmarkItemViewModel;
            if (bookmark != null)
            {
                return bookmark.TitleText;
            }
            return base.GetNameCore();
        }
    }
}
