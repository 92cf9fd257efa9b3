/*
 * Supplies UI Automation peers for the last read list. LastReadAutomationPeer, built for the
 * list's GridView, creates one LastReadGridViewItemAutomationPeer per item, each tied to the
 * ListView's own peer. Each item peer names itself by walking the visual tree of its first cell
 * and joining the first two TextBlocks it finds with " by ". CustomTextBoxAutomationPeer gives a
 * TextBox a fixed accessible name chosen by its creator.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Collections.Generic;
using System.Windows.Media; 
using System.Reflection;

namespace DE.View.Automation
{
    /// <summary>
    /// Automation peer for the GridView of the last read list.
    /// Creates a LastReadGridViewItemAutomationPeer for every item of the list.
    /// </summary>
    internal class LastReadAutomationPeer : GridViewAutomationPeer, IViewAutomationPeer
    {
        /// <summary>
        /// Kept so that item peers, which are created later and on demand, can look up the peer of
        /// the owning ListView.
        /// </summary>
        ListView listView = null;
        /// <summary>
        /// Constructs a LastReadAutomationPeer object.
        /// </summary>
        /// <param name="owner">GridView that owns this automation peer.</param>
        /// <param name="listView">ListView parent</param>

        public LastReadAutomationPeer(GridView owner, ListView listView)
            : base(owner, listView)
        {
            this.listView = listView;
        }
        #region override 
        /// <summary>
        /// FromElement returns null when no peer has been created for the ListView yet, and the as
        /// cast also yields null if that peer is not a ListViewAutomationPeer.
        /// </summary>
        ItemAutomationPeer IViewAutomationPeer.CreateItemAutomationPeer(object item)
        {
            return new LastReadGridViewItemAutomationPeer(item, UIElementAutomationPeer.FromElement(listView) as ListViewAutomationPeer);
        }

        /// <summary>
        /// Reports the last read list itself to automation clients as a data item.
        /// </summary>
        AutomationControlType IViewAutomationPeer.GetAutomationControlType()
        {
            return AutomationControlType.DataItem;
        }
        #endregion
    }

    /// <summary>
    /// Automation peer for an item of the last read list.
    /// Builds the accessible name from the text blocks of the first cell.
    /// </summary>
    public class LastReadGridViewItemAutomationPeer : GridViewItemAutomationPeer
    {
        ListViewAutomationPeer listviewAP;
        public LastReadGridViewItemAutomationPeer(object owner, ListViewAutomationPeer listviewAP)
            : base(owner, listviewAP)
        {
            this.listviewAP = listviewAP;
        }

        /// <summary>
        /// Depth-first, pre-order search for the first descendant whose runtime type is exactly T,
        /// so subclasses of T do not match. It returns null when there is no match, because each
        /// recursive call hands back its result cast to T.
        /// </summary>
        static T GetVisualChild<T>(Visual referenceVisual) where T : Visual
        {
            Visual child = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(referenceVisual); i++)
            {
                child = VisualTreeHelper.GetChild(referenceVisual, i) as Visual;
                if (child != null && child.GetType() == typeof(T))
                    break;
                else if (child != null)
                {
                    child = GetVisualChild<T>(child);
                    if (child != null && child.GetType() == typeof(T))
                        break;

                }
            }
            return child as T;
        }


        /// <summary>
        /// Same search, except that an element of type T equal to title is passed over and the scan
        /// goes on to its later siblings. Passing the first TextBlock therefore finds the next one
        /// in visual order.
        /// </summary>
        static T GetVisualChild<T>(Visual referenceVisual, Visual title) where T : Visual
        {
            Visual child = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(referenceVisual); i++)
            {
                child = VisualTreeHelper.GetChild(referenceVisual, i) as Visual;
                if (child != null && child.GetType() == typeof(T))
                {
                    // skip the element that was already found
                    if (child != title) { break; }
                }
                else if (child != null)
                {
                    child = GetVisualChild<T>(child, title);
                    if (child != null && child.GetType() == typeof(T))
                        break;

                }
            }
            return child as T;
        }

        /// <summary>
        /// Reaches the non-public constructors of GridViewCellAutomationPeer through reflection. It
        /// invokes the second one with the TextBlock and list peer only when exactly two are
        /// declared, and returns null otherwise.
        /// </summary>
        GridViewCellAutomationPeer CreateCellAutomationPeer(TextBlock owner, ListViewAutomationPeer peer)
        {

            GridViewCellAutomationPeer result = null;
            ConstructorInfo[] constructors = typeof(GridViewCellAutomationPeer).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (constructors != null && constructors.Length == 2)
            {
                result = constructors[1].Invoke(new object[] { owner, peer }) as GridViewCellAutomationPeer;
            }
            return result;
        }

        /// <summary>
        /// The name comes only from the first child peer, and only when that peer is a cell peer
        /// whose owner is exactly a ContentPresenter; otherwise the name is empty. A cell holding
        /// TextBlocks "Title A" and then "Author B" yields "Title A by Author B".
        /// </summary>
        protected override string GetNameCore()
        {

            string name = string.Empty;

            List<AutomationPeer> children = this.GetChildrenCore();

            if (children != null && children.Count > 0 && children[0] != null)
            {
                GridViewCellAutomationPeer cellPeer = children[0] as GridViewCellAutomationPeer;
                if (cellPeer != null)
                {
                    if (cellPeer.Owner != null && cellPeer.Owner.GetType() == typeof(ContentPresenter))
                    {
                        TextBlock textb = GetVisualChild<TextBlock>(cellPeer.Owner);
                        if (textb != null)
                            name += textb.Text;
                        // The first TextBlock, or null when none was found, is passed as the
                        // element to skip.
                        textb = GetVisualChild<TextBlock>(cellPeer.Owner, textb);
                        if (textb != null && textb.Text != null)
                        {
                            name += " by " + textb.Text;
                        }
                    }
                }
            }
            return name;
        }
    }

    class CustomTextBoxAutomationPeer : TextBoxAutomationPeer
    {
        private string _name = null;

        public CustomTextBoxAutomationPeer(TextBox owner, string name) : base(owner)
        {
            _name = name;
        }
        /// <summary>
        /// Returns the name fixed at construction, whatever the text box contains.
        /// </summary>
        protected override string GetNameCore()
       {
            return _name;
        }
    }
}
