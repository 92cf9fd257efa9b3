/*
 * Gives the rich text box AboutRichTextBoxAutomationPeer as its UI Automation peer in place of the
 * default RichTextBox peer.
 */
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using DE.View.Automation;

namespace DE.View
{
    //为了捕获AboutDialog中RichTextBox
    public class MyRichTextBox: System.Windows.Controls.RichTextBox
    {
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new AboutRichTextBoxAutomationPeer(this);
        }
    }
}
