using System.Windows;

namespace DE.View
{
    /// <summary>
    /// SplashWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// The window only holds the tbWait text and has no logic of its own.
        /// </summary>
        public SplashWindow()
        {
        InitializeComponent();
        }
    }
}
