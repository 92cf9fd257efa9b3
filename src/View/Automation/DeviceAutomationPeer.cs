/*
 * Makes a device ListBox build DeviceListBoxItemAutomationPeer objects for its items, passing the
 * ListBox's own peer as their parent.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DE.View.Automation
{
    class DeviceAutomationPeer : ListBoxAutomationPeer
    {
        private ListBox listBox = null;

        public DeviceAutomationPeer(ListBox owner) : base(owner)
        {
            listBox = owner;
        }

        protected override System.Windows.Automation.Peers.ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            // The `as` cast gives null if the owner's peer is not a ListBoxAutomationPeer.
            return new DeviceListBoxItemAutomationPeer(item, (UIElementAutomationPeer.FromElement(listBox)) as ListBoxAutomationPeer);

        }
    }
}
