/*
 * Supplies the accessible name of the About dialog's rich text box, reading the static
 * AboutDialog.isShowCredit on each request. While it is true the name is the credits text;
 * otherwise it is the patents and licence text.
 */
using DE.Model.Utils;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace DE.View.Automation
{
    public class AboutRichTextBoxAutomationPeer :RichTextBoxAutomationPeer
    {
        public AboutRichTextBoxAutomationPeer(RichTextBox owner)
            : base(owner)
        { 
        
        }
        protected override string GetNameCore()
        {
            if (AboutDialog.isShowCredit)
                return Properties.Resources.STR_CREDITSTEXT_AUTO;
            else
                return Properties.Resources.STR_PATENTANDLNTEXT_AUTO;
        }

    }
}
