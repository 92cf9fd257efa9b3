/*
 * Names each device list item for UI Automation clients after the Name of the DeviceVO it wraps.
 */
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Controls;
using DE.Model.VO;

namespace DE.View.Automation
{
    public class DeviceListBoxItemAutomationPeer : ListBoxItemAutomationPeer
    {
        private DeviceVO deviceVO;
        public DeviceListBoxItemAutomationPeer(object owner, ListBoxAutomationPeer listBoxAP)
            : base(owner, listBoxAP)
        {
            // The owner must be a DeviceVO; any other item type makes this cast throw.
            deviceVO = (DeviceVO)owner;
        }
        protected override string GetNameCore()
        {
            return deviceVO.Name;
        }
    }
}
