/*
 * Gives UI Automation clients list semantics for a ListView shown with a GridView. The view peer
 * reports the control type List and creates item peers. Each item peer's name is the text of the
 * first TextBlock inside its first cell, or an empty string when there is none.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows;
using DE.View.Utils;

namespace DE.View.Automation
{
    class LinkListGridViewAutomationPeer : GridViewAutomationPeer, IViewAutomationPeer
    {
        private ListView listView = null;

        public LinkListGridViewAutomationPeer(GridView owner, ListView listView)
            : base(owner, listView)
        {
            this.listView = listView;
        }

        /// <summary>
        /// The interface members are implemented explicitly, so they are reached only through
        /// IViewAutomationPeer.
        /// </summary>
        ItemAutomationPeer IViewAutomationPeer.CreateItemAutomationPeer(object item)
        {
            // The ListView's own peer is fetched for each item. The as cast yields null when that
            // peer is not a ListViewAutomationPeer.
            return new LinkListGridViewItemAutomationPeer(item, UIElementAutomationPeer.FromElement(listView) as ListViewAutomationPeer);
        }

        AutomationControlType IViewAutomationPeer.GetAutomationControlType()
        {
            return AutomationControlType.List;
        }
    }

    public class LinkListGridViewItemAutomationPeer : GridViewItemAutomationPeer
    {
        private ListViewAutomationPeer listviewAP;

        public LinkListGridViewItemAutomationPeer(object owner, ListViewAutomationPeer listviewAP)
            : base(owner, listviewAP)
        {
            this.listviewAP = listviewAP;
        }

        /// <summary>
        /// If the first child is a cell whose owner is exactly a ContentPresenter, and that
        /// presenter holds a TextBlock showing "Chapter 1", the item is named "Chapter 1". A
        /// subclass of ContentPresenter fails the exact type check, and every failed check leaves
        /// an empty name.
        /// </summary>
        protected override string GetNameCore()
        {
            string retString = string.Empty;

            List<AutomationPeer> children = GetChildrenCore();
            if ((children != null) && (children.Count > 0) && (children[0] != null))
            {
                GridViewCellAutomationPeer gcap = children[0] as GridViewCellAutomationPeer;
                if (gcap != null && gcap.Owner != null && gcap.Owner.GetType() == typeof(ContentPresenter))
                {
                    TextBlock tb = ViewUtils.FindVisualChild<TextBlock>(gcap.Owner);
                    if (tb != null)
                    {
                       retString = tb.Text;
                    }
                }
            }

            return retString;
        }
    }
}
