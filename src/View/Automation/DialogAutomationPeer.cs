/*
 * A window automation peer that reports the public content field, as it stands, as the accessible
 * name in place of the window's own.
 */
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Text;

namespace DE.View.Automation
{
    public class DialogAutomationPeer : System.Windows.Automation.Peers.WindowAutomationPeer
    {
        public string content;
        private System.Windows.Window window = null;

        public DialogAutomationPeer(System.Windows.Window owner)
            : base(owner)
        {
            window = owner;
        }

        protected override string GetNameCore()
        {
            return content;
        }
    }
}
