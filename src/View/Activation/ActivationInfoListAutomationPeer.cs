using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DE.View.Activation
{
    /// <summary>
    /// Differs from the base peer only in giving each row an ActivationInfoListItemAutomationPeer.
    /// </summary>
    class ActivationInfoListAutomationPeer : ListViewAutomationPeer
    {
        public ActivationInfoListAutomationPeer(ListView owner) : base(owner) { }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new ActivationInfoListItemAutomationPeer(item, this);
        }
    }
}
