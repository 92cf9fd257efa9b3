/*
 * Names a tile item from text blocks at fixed positions among its child peers: index 3 is read as
 * the title and index 5 as the author. Those positions follow the order of elements in the tile
 * template.
 */
using System;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DE.View.Automation
{
    public class TileViewItemAutomationPeer : ListBoxItemAutomationPeer
    {
        ListViewAutomationPeer listviewAP;
        public TileViewItemAutomationPeer(Object owner, ListViewAutomationPeer listviewAP)
            : base(owner, listviewAP)
        {
            this.listviewAP = listviewAP;
        }

        /// <summary>
        /// Returns an empty string unless there are at least six children with non-null entries at
        /// 3 and 5. A title "Tides" and author "Anon" give "Tides by Anon". If child 3 yields no
        /// TextBlock, the name starts with " by ".
        /// </summary>
        protected override string GetNameCore()
        {
            string contentName = string.Empty;
            List<AutomationPeer> children = this.GetChildrenCore();
            // Adding Title
            if (children != null && children.Count > 5 && children[3] != null && children[5] != null)
            {
                TextBlockAutomationPeer titlePeer = children[3] as TextBlockAutomationPeer;
                TextBlock textBlock;
                if (titlePeer != null && titlePeer.Owner != null)
                {
                    textBlock = titlePeer.Owner as TextBlock;
                    if (textBlock != null)
                    {
                        contentName += textBlock.Text;
                    }
                }

                TextBlockAutomationPeer authorPeer = children[5] as TextBlockAutomationPeer;
                if (authorPeer != null && authorPeer.Owner != null)
                {
                    textBlock = authorPeer.Owner as TextBlock;
                    if (textBlock != null && textBlock.Text != null)
                    {
                        contentName = contentName + " by " + textBlock.Text;
                    }
                }
            }



            return contentName;
        }
    }

}
