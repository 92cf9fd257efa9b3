/*
 * Gives each row of the copy error list an automation name: the text of the TextBlock that
 * ViewUtils.FindVisualChild returns for the owner of the row's second child peer.
 */
using System.Collections.Generic;

using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

using DE.View.Utils;


namespace DE.View.Copy
{
    class CopyErrorListItemAutomationPeer:ListBoxItemAutomationPeer
    {
        private SelectorAutomationPeer listviewAP;
        public CopyErrorListItemAutomationPeer(object item, SelectorAutomationPeer selectorAutomationPeer)
            : base(item, selectorAutomationPeer)
        {
            listviewAP = selectorAutomationPeer;
        }

        // Called by UI Automation to get the automation name of the ListView item
        protected override string GetNameCore()
        {
             // Stays empty unless there are at least two child peers and child 1 is a
             // TextBlockAutomationPeer with an owner element.
             string automationContentName = string.Empty;
             System.Collections.Generic.List<AutomationPeer> children = this.GetChildrenCore();
             // Content Name
            if(children!=null && children.Count>1 && children[1]!=null)
            {
                TextBlockAutomationPeer textblockAP = children[1] as TextBlockAutomationPeer;
                if (textblockAP != null && textblockAP.Owner != null)
                {
                    TextBlock textblock = ViewUtils.FindVisualChild<TextBlock>(textblockAP.Owner);
                    if(textblock != null)
                    {
                        automationContentName = textblock.Text;
                    }
                }
            }
         
            return automationContentName;
        }

     
    }
}
