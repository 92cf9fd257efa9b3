using System.Windows;

namespace DE.View.Utils
{
    /// <summary>
    /// Extension form of the ViewUtils visual tree searches.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Returns the first descendant of obj that is a childItem, searched depth-first, or null.
        /// </summary>
        public static childItem FindVisualChild<childItem>(this DependencyObject obj) where childItem : DependencyObject
        {
            return ViewUtils.FindVisualChild<childItem>(obj);
        }
    }
}
