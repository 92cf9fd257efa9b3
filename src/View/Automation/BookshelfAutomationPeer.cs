/*
 * Automation peer for the bookshelf list box. Each item gets a BookshelfListBoxItemAutomationPeer
 * tied to this list box's peer, so items report names taken from their TagVO.
 */
using DE.Model.Utils;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace DE.View.Automation
{
    internal class BookshelfAutomationPeer : ListBoxAutomationPeer
    {

        ListBox listBox = null;
        public BookshelfAutomationPeer(ListBox owner)
            : base(owner)
        {
            listBox = owner;

        }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new BookshelfListBoxItemAutomationPeer(item, FromElement(listBox) as ListBoxAutomationPeer);
        }

    }
}
