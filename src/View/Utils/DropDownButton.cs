using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DE.View.Utils
{
    /// <summary>
    /// Button that opens its ContextMenu below itself when clicked, so the menu works as a drop
    /// down list.
    /// </summary>
    public class DropDownButton : Button
    {
        protected override void OnClick()
        {
            base.OnClick();

            if (ContextMenu != null)
            {
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = PlacementMode.Bottom;
                ContextMenu.IsOpen = true;
            }
        }
    }
}
