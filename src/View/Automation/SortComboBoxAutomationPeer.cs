using System.Windows.Automation.Peers;
using System.Windows.Controls;
using DE.ViewModel;

namespace DE.View.Automation
{
    /// <summary>
    /// Combo box peer for the sort combo box; its item peers are named from the sort item's data.
    /// </summary>
    internal class SortComboBoxAutomationPeer : ComboBoxAutomationPeer
    {
        public SortComboBoxAutomationPeer(ComboBox owner)
            : base(owner)
        {
        }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new SortComboBoxItemAutomationPeer(item, this);
        }
    }

    /// <summary>
    /// Item peer that announces a SortComboboxItem by its display name instead of its type name.
    /// </summary>
    public class SortComboBoxItemAutomationPeer : ListBoxItemAutomationPeer
    {
        public SortComboBoxItemAutomationPeer(object owner, SelectorAutomationPeer selectorAP)
            : base(owner, selectorAP)
        {
        }

        protected override string GetNameCore()
        {
            SortComboboxItem sortItem = Item as SortComboboxItem;
            if (sortItem != null)
            {
                return sortItem.DisplayName;
            }
            return base.GetNameCore();
        }
    }
}
