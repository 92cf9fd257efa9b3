/*
 * Supplies custom automation peers for a ListView shown as a GridView. MyGridViewAutomationPeer
 * makes the list report as a List control and creates a MyGridViewItemAutomationPeer for every
 * row. Each row peer replaces cells hosted in a ContentPresenter with peers owned by the TextBlock
 * inside them. It names the row from its second and third cells.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Reflection;

namespace DE.View.Automation
{
    public class MyGridViewAutomationPeer : GridViewAutomationPeer, IViewAutomationPeer
    {
        ListView listView = null;
        public MyGridViewAutomationPeer(GridView owner, ListView listView)
            :base(owner, listView)
        {
            this.listView = listView;
        }

        ItemAutomationPeer IViewAutomationPeer.CreateItemAutomationPeer(object item)
        {
            // Rows are parented to the ListView's own peer, which is looked up from the stored
            // ListView, rather than to this view peer.
            return new MyGridViewItemAutomationPeer(item, UIElementAutomationPeer.FromElement(listView) as ListViewAutomationPeer);
        }

        AutomationControlType IViewAutomationPeer.GetAutomationControlType()
        {
            return AutomationControlType.List;
        }
    }

    public class MyGridViewItemAutomationPeer : GridViewItemAutomationPeer
    {
        ListViewAutomationPeer listviewAP;
        public MyGridViewItemAutomationPeer(object owner, ListViewAutomationPeer listviewAP)
            : base(owner, listviewAP)
        {
            this.listviewAP = listviewAP;
        }

        /// <summary>
        /// Walks the default cell peers in order. When a cell's owner is exactly a ContentPresenter
        /// (subclasses do not match) and a TextBlock lies beneath it, a TextBlock-owned peer is
        /// swapped in. Other cells are left as they are, so the list keeps its length and column
        /// order.
        /// </summary>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> childs = base.GetChildrenCore();
            if (childs != null)
            {
                for (int i = 0; i < childs.Count; i++)
                {
                    GridViewCellAutomationPeer taggedCell = childs[i] as GridViewCellAutomationPeer;
                    if (taggedCell != null && taggedCell.Owner != null && taggedCell.Owner.GetType() == typeof(ContentPresenter))
                    {
                        TextBlock textBlook = GetVisualChild<TextBlock>(taggedCell.Owner);
                        if (textBlook != null)
                        {
                            GridViewCellAutomationPeer cellAutomationPeer = CreateCellAutomationPeer(textBlook, listviewAP);

                            childs[i] = cellAutomationPeer;
                        }
                    }
                }
            }
            return childs;
        }

		/// <summary>
		/// Does a depth-first search of the visual tree for the first descendant whose type is
		/// exactly T. Derived types are passed over and searched into. Returns null when no match
		/// is found.
		/// </summary>
		private static T GetVisualChild<T>(System.Windows.Media.Visual referenceVisual) where T : System.Windows.Media.Visual
		{
			System.Windows.Media.Visual child = null;
			for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(referenceVisual); i++)
			{
				child = System.Windows.Media.VisualTreeHelper.GetChild(referenceVisual, i) as System.Windows.Media.Visual;
				if (child != null && child.GetType() == typeof(T))
				{
					break;
				}
				else if (child != null)
				{
					child = GetVisualChild<T>(child);
					if (child != null && child.GetType() == typeof(T))
					{
						break;
					}
				}
			}
			return child as T;
		}

        private GridViewCellAutomationPeer CreateCellAutomationPeer(TextBlock owner, ListViewAutomationPeer peer)
        {
            GridViewCellAutomationPeer ap = null;
            // Reflection reaches the peer's non-public instance constructors. The one at index 1
            // is invoked only when exactly two are found; otherwise the method returns null.
            ConstructorInfo[] info = typeof(GridViewCellAutomationPeer).GetConstructors(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance );
            if (info != null && info.Length == 2)
            {
                ap = info[1].Invoke(new object[] { owner, peer }) as GridViewCellAutomationPeer;
            }
            return ap;
        }

        /// <summary>
        /// Row name is "&lt;column 1 text&gt; by &lt;column 2 text&gt;". Column 0 is skipped, and
        /// rows with fewer than three cells get an empty name.
        /// </summary>
        protected override string GetNameCore()
        {
            string name = string.Empty;

            // Reads the base children, so these are the original ContentPresenter-owned cell peers
            // rather than the swapped ones from GetChildrenCore. This is why the ContentPresenter
            // check below still matches.
            List<AutomationPeer> childs = base.GetChildrenCore();
            if (childs != null)
            {
                if (childs.Count > 2)
                {
                    if (childs[1] != null && childs[2] != null)
                    {
                        GridViewCellAutomationPeer taggedCell1 = childs[1] as GridViewCellAutomationPeer;
                        if (taggedCell1 != null && taggedCell1.Owner != null && taggedCell1.Owner.GetType() == typeof(ContentPresenter))
                        {
                            TextBlock textBlook = GetVisualChild<TextBlock>(taggedCell1.Owner);
                            if (textBlook != null)
                            {
                                name = name + textBlook.Text;
                            }
                        }

                        GridViewCellAutomationPeer taggedCell2 = childs[2] as GridViewCellAutomationPeer;
                        if (taggedCell2 != null && taggedCell2.Owner != null && taggedCell2.Owner.GetType() == typeof(ContentPresenter))
                        {
                            TextBlock textBlook = GetVisualChild<TextBlock>(taggedCell2.Owner);
                            // For example, cells reading "Title" and "Author" give "Title by
                            // Author". If only the third cell has a TextBlock, the name becomes "
                            // by Author".
                            if (textBlook != null && textBlook.Text != null)
                            {
                                name = name + " by " + textBlook.Text;
                            }
                        }
                    }
                }
            }

            return name;
        }
    }
}
