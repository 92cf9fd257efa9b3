/*
 * Builds the automation name of a CustomMenuItem from its header with underscores removed. It then
 * appends "Unavailable" when IsDisable is set, or the input gesture text otherwise; for example,
 * header "_Open" with gesture "Ctrl+O" gives "OpenCtrl+O".
 */
using DE.Model.Utils;
using DE.View.Utils;
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace DE.View.Automation
{
    public class CustomMenuItemAutomationPeer : MenuItemAutomationPeer
    {
        private string _header=string.Empty;
        private string _name=string.Empty;
        public CustomMenuItemAutomationPeer(CustomMenuItem owner)
            : base(owner)
        {
        }
        protected override string GetNameCore()
        {
            Name = (this.Owner as CustomMenuItem).Header.ToString();
            if ((this.Owner as CustomMenuItem).IsDisable)
            {
                return Name + "Unavailable";
            }
            return Name + (this.Owner as CustomMenuItem).InputGestureText;
        }

        private string Name
        {
            get { return _name; }
            set
            {
                // Compares with the last raw header, so underscore removal runs only when the
                // header text changes.
                if (_header == value)
                    return;
                _header = value;
                _name = _header.Replace("_", "");
            }
        }
    }
}
