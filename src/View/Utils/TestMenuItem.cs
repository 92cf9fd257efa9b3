using System.Windows.Controls;

namespace DE.View.Utils
{
    /// <summary>
    /// A menu item that is never shown and always highlighted. Its Foreground is the text brush
    /// that the current theme gives a highlighted menu item, which CustomMenuItem uses for its own
    /// highlighted state.
    /// </summary>
    public class TestMenuItem : MenuItem
    {
        private static TestMenuItem _instance;

        private TestMenuItem()
        {
            // The item is never put into a tree, so initialization is ended here to make it take
            // the theme's menu item style.
            BeginInit();
            IsHighlighted = true;
            EndInit();
        }

        public static TestMenuItem Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TestMenuItem();
                }
                return _instance;
            }
        }
    }
}
