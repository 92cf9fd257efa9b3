/*
 * Switches one registered WPF window into and out of borderless, maximized full screen. It saves
 * the window's previous style and state in static fields so they can be restored on exit.
 * MainWindow must be assigned before either call. Until then both calls do nothing, and a repeated
 * enter or exit is also ignored. Listeners are notified through static events after each switch.
 */
using System;
using System.Windows;

namespace DE.Utils
{
    public class FullScreenHelper
    {
        public static event EventHandler OnEnterFullScreen;
        public static event EventHandler OnExitFullScreen;
        /// <summary>
        /// Defaults used only if ExitFullScreen ever restores before an entry has saved real
        /// values; the IsFullScreen guard normally prevents that.
        /// </summary>
        private static WindowStyle style = WindowStyle.SingleBorderWindow;
        private static WindowState state = WindowState.Normal;
        private static Window _mainWindow = null;
        private static bool _isFullScreen = false;

        public static bool IsFullScreen
        {
            get
            {
                return _isFullScreen;
            }
        }

        public static Window MainWindow
        {
            set
            {
                _mainWindow = value;
            }
        }

        public static void EnterFullScreen()
        {
            if (_mainWindow != null && !IsFullScreen)
            {
                // The current values are saved before they are overwritten, so exit returns the
                // window to whatever it had, including an already maximized state.
                style = _mainWindow.WindowStyle;
                state = _mainWindow.WindowState;
                _mainWindow.WindowStyle = WindowStyle.None;
                _mainWindow.WindowState = WindowState.Maximized;
                // The window is hidden and shown again after the change, so it reappears with the
                // new style and state applied; the event fires only afterwards.
                _mainWindow.Hide();
                _mainWindow.Show();
                _isFullScreen = true;
                if (OnEnterFullScreen != null)
                {
                    OnEnterFullScreen(_mainWindow, new EventArgs());
                }
            }
        }

        public static void ExitFullScreen()
        {
            if (_mainWindow != null && IsFullScreen)
            {
                // The saved values are restored in the same order they were changed, style first,
                // then state.
                _mainWindow.WindowStyle = style;
                _mainWindow.WindowState = state;
                _isFullScreen = false;
                if (OnExitFullScreen != null)
                {
                    OnExitFullScreen(_mainWindow, new EventArgs());
                }
            }
        }
    }
}
