/*
 * Gives each entry in the default-account list an accessible name built from its radio button's
 * text plus a suffix saying whether it is checked.
 */
using DE.View.Utils;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DE.View.Activation
{
    class DefaultActivationInfoListItemAutomationPeer : ListBoxItemAutomationPeer
    {
        SelectorAutomationPeer listviewAP;
        public DefaultActivationInfoListItemAutomationPeer(object item, SelectorAutomationPeer selectorAutomationPeer)
            : base(item, selectorAutomationPeer)
        {
            listviewAP = selectorAutomationPeer;
        }

        /// <summary>
        /// Only the first child peer is inspected, and only when it is a radio-button peer with an
        /// owner; otherwise the name is empty. The text comes from the first TextBlock under the
        /// radio button, so an entry without one gets just the suffix.
        /// </summary>
        protected override string GetNameCore()
        {
            string name = string.Empty;

            List<AutomationPeer> childs = GetChildrenCore();
            if (childs != null && childs.Count > 0 && childs[0] != null)
            {
                RadioButtonAutomationPeer radioButton = childs[0] as RadioButtonAutomationPeer;
                if (radioButton != null && radioButton.Owner != null)
                {
                    System.Windows.Controls.RadioButton owner = radioButton.Owner as System.Windows.Controls.RadioButton;
                    TextBlock textBlock = owner.FindVisualChild<TextBlock>();
                    if (textBlock != null)
                    {
                        name = textBlock.Text;
                    }

                    // IsChecked is a nullable bool, so both false and the indeterminate null count
                    // as unchecked.
                    if (owner == null || owner.IsChecked != true)
                    {
                        name += LocalResources.ActivationRes.STR_CHANGEDEFAULTACCOUNT_ITEM_UNCHECKED_AUTO;
                    }
                    else
                    {
                        name += LocalResources.ActivationRes.STR_CHANGEDEFAULTACCOUNT_ITEM_CHECKED_AUTO;
                    }
                }
            }
            return name;
        }
    }
}
