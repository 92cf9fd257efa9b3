/*
 * Automation peer for ImageButton that reports the name given at construction and presents the
 * control to UI Automation clients as a Button.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using DE.View.Utils;
using DE.Model.VO;

namespace DE.View.Automation
{
    class ImageButtonAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Set once by the constructor and returned unchanged by GetNameCore.
        /// </summary>
        private string _name;
        public ImageButtonAutomationPeer(ImageButton owner, string name)
            : base(owner)
        {
            _name = name;
        }

        protected override string GetNameCore()
        {
            return _name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Button;
        }
    }
}
