using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Automation;


namespace DE.View.Copy
{
    /// <summary>
    /// Differs from the base peer only in giving each row a CopyErrorListItemAutomationPeer, which
    /// names the row after its text.
    /// </summary>
    class CopyErrorListAutomationPeer:ListViewAutomationPeer
    {
        public CopyErrorListAutomationPeer(ListView owner):base(owner)
        {
            
        }

        // Called to create the automation peer for each ListView item in the custom ListView
        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new CopyErrorListItemAutomationPeer(item, this);
        }
    }
}
