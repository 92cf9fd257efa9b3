/*
 * UI Automation peer for a ListView in tile layout. It reports the list as an automation List and
 * gives each data item a TileViewItemAutomationPeer, which builds its name from title and author.
 * Item changes and detaching need no handling here.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Automation;
using DE.View.Utils;

namespace DE.View.Automation
{
    public class TileViewAutomationPeer : ListViewAutomationPeer, IViewAutomationPeer
    {
        ListView listView = null;

        public TileViewAutomationPeer(ListView listView)
            : base(listView)
        {
            this.listView = listView;
        }

        /// <summary>
        /// The parent peer is looked up with FromElement and cast with as, so if the ListView's
        /// peer is of another type the item peer gets null as its parent.
        /// </summary>
        ItemAutomationPeer IViewAutomationPeer.CreateItemAutomationPeer(object item)
        {
          return new TileViewItemAutomationPeer(item,
              UIElementAutomationPeer.FromElement(this.listView) as ListViewAutomationPeer);
        }

        AutomationControlType IViewAutomationPeer.GetAutomationControlType()
        {
            return AutomationControlType.List;
        }

        void IViewAutomationPeer.ItemsChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        void IViewAutomationPeer.ViewDetached()
        {
            // do nothing            
        }

        /// <summary>
        /// Returns the given children unchanged, replacing null with an empty list so callers
        /// always get a list.
        /// </summary>
        List<AutomationPeer> IViewAutomationPeer.GetChildren(List<AutomationPeer> children)
        {            
            if (children == null)
            {
                children = new List<AutomationPeer>();
            }

            return children;
        }
    }

 }
