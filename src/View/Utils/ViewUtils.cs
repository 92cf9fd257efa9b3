/*
 * Extension helpers that search a WPF visual tree depth-first and return the first descendant
 * matching a type, or a type and name. Children are checked in index order, and each child's
 * subtree is searched fully before its next sibling is checked.
 */
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace DE.View.Utils
{
    public static class ViewUtils
    {
        /// <summary>
        /// attempt to find the type from the given DependencyObject
        /// </summary>
        /// <typeparam name="childItem"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static childItem FindVisualChild<childItem>(this DependencyObject obj) where childItem : DependencyObject
        {
            // The starting object is never matched itself; only its descendants are checked.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // For a tree A with children B and C, where B contains the match D, D is returned
                // before C is checked.
                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            // Null when no descendant matches, including when obj has no visual children.
            return null;
        }

        public static childItem FindNamedTextBlockVisualChild<childItem>(DependencyObject obj, string name) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // The cast to TextBlock means childItem must be TextBlock or a subclass of it.
                if (child != null && child is childItem && ((TextBlock) child).Name == name)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindNamedTextBlockVisualChild<childItem>(child, name);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }

    }
}
