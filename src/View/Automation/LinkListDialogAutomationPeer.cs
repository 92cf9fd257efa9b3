/*
 * Gives the link list dialog its UI Automation name: the window title, plus a no-links notice when
 * the list is empty.
 */
using System.Windows.Automation.Peers;
using DE.LocalResources;
using System.Windows.Controls;

namespace DE.View.Automation
{
    public class LinkListDialogAutomationPeer : WindowAutomationPeer
    {
        public LinkListDialogAutomationPeer(LinkListDialog owner) : base(owner){}

        protected override string GetNameCore()
        {
            LinkListDialog linkListDialog = this.Owner as LinkListDialog;
            
            // The notice resource string is appended directly after the title.
            if (linkListDialog.linkList.ItemsSource.Count == 0) return linkListDialog.Title + SystemDialogRes.STR_CONTAINNOLINK;
            return linkListDialog.Title;
        }
    }
}
