/*
 * Gives an ImageButton an automation peer that reports itself to UI Automation as a Button, not a
 * generic element.
 */
using System.Windows.Automation.Peers;
using DE.View.Utils;

namespace DE.View.Automation
{
    class BookmarkButtonAutomationPeer : FrameworkElementAutomationPeer
    {
        public BookmarkButtonAutomationPeer(ImageButton owner)
            : base(owner)
        {
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Button;
        }
    }
}
