using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DE.View.Activation
{
    /// <summary>
    /// A ListView subclass that exists only to supply custom UI Automation peers for the list of
    /// authorizations.
    /// </summary>
    class ActivationInfoListView : ListView
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ActivationInfoListAutomationPeer(this);
        }
    }
}
