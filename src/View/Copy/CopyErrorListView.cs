using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DE.View.Copy
{
    /// <summary>
    /// The custom peer lets screen readers hear each row's error text.
    /// </summary>
    class CopyErrorListView:ListView
    {
        // Create a custom automation peer by overriding the OnCreateAutomationPeer method
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CopyErrorListAutomationPeer(this);
        }
    }
}
