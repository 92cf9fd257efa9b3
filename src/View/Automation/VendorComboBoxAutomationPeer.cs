using System.Windows.Automation.Peers;
using DE.Model.VO;
using DE.View.Activation;

namespace DE.View.Automation
{
    /// <summary>
    /// Gives screen readers the name of the chosen vendor in place of the item's type name.
    /// </summary>
    public class VendorComboBoxAutomationPeer : ComboBoxAutomationPeer
    {
        public VendorComboBoxAutomationPeer(VendorComboBox owner)
            : base(owner)
        {
        }

        /// <summary>
        /// With no vendor selected the base name is used.
        /// </summary>
        protected override string GetNameCore()
        {
            VendorVO vendor = (this.Owner as VendorComboBox).SelectedItem as VendorVO;
            if (vendor != null)
            {
                return vendor.Name;
            }
            return base.GetNameCore();
        }
    }
}
