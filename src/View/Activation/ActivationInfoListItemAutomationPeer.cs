using System;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using DE.LocalResources;
using DE.View.Utils;

namespace DE.View.Activation
{
    /// <summary>
    /// Screen-reader peer for an authorization row; its name is the row's "ID" text followed by a
    /// checked or unchecked suffix, the check marking the default account.
    /// </summary>
    class ActivationInfoListItemAutomationPeer : ListBoxItemAutomationPeer
    {
        public ActivationInfoListItemAutomationPeer(object item, SelectorAutomationPeer selectorAutomationPeer)
            : base(item, selectorAutomationPeer)
        {
        }

        /// <summary>
        /// Empty when the first child peer is not a CheckBox peer.
        /// </summary>
        protected override string GetNameCore()
        {
            String name = String.Empty;

            List<AutomationPeer> children = this.GetChildrenCore();
            if (children != null && children.Count > 0 && children[0] != null)
            {
                CheckBoxAutomationPeer cbap = children[0] as CheckBoxAutomationPeer;
                if (cbap != null && cbap.Owner != null)
                {
                    CheckBox cb = cbap.Owner as CheckBox;

                    TextBlock idTextBlock = ViewUtils.FindNamedTextBlockVisualChild<TextBlock>(cb, "ID");
                    if (idTextBlock != null)
                    {
                        name = idTextBlock.Text;
                    }

                    if (cb != null && cb.IsChecked == true)
                    {
                        name = name + ActivationRes.STR_ACTINFO_ITEM_CHECKED_AUTO;
                    }
                    else
                    {
                        name = name + ActivationRes.STR_ACTINFO_ITEM_UNCHECKED_AUTO;
                    }
                }
            }

            return name;
        }
    }
}
