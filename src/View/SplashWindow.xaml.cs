/*
 * Shows a topmost, centred splash window while the library loads. The static Splasher holds the
 * window, which must be assigned to Splash before ShowSplash does anything. ShowSplash shows the
 * window and starts a 500 ms timer that cycles the wait text through three strings. CloseSplash
 * stops the timer, detaches the handler, closes the window and disposes it when it implements
 * IDisposable.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DE.View
{
    /// <summary>
    /// SplashWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
        InitializeComponent();
            // The window binds to itself, so bindings in its markup resolve against its own
            // properties.
            this.DataContext = this;
            this.ShowActivated = true;
            this.Topmost = true;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }
    }


    /// <summary>
    /// For controlling the primary Splash window.
    /// </summary>
    public static class Splasher
    {
        #region Members

        static SplashWindow mSplash;

        /// <summary>
        /// One shared timer. A DispatcherTimer created this way runs on the dispatcher of the
        /// thread that first touches Splasher.
        /// </summary>
        static System.Windows.Threading.DispatcherTimer Timer = new System.Windows.Threading.DispatcherTimer();
        #endregion

        #region Properties

        public static SplashWindow Splash
        {
            get
            {
                return mSplash;
            }
            set
            {
                mSplash = value;
            }
        }

        #endregion

        #region Public

        public static void ShowSplash()
        {
            // Nothing happens when no splash window has been assigned.
            if (mSplash != null)
            {
                mSplash.Show();

                Timer.Interval = new TimeSpan(
                    days: 0,
                    hours: 0,
                    minutes: 0,
                    seconds: 0,
                    milliseconds: 500);

                Timer.Tick += Timer_OnTick;
                Timer.Start();
            }
        }

        static void Timer_OnTick(object sender, EventArgs e)
        {
            // The text cycles LOADINGLIBRARY, then LOADINGLIBRARY1, then LOADINGLIBRARY2, then
            // back to the first, one step per 500 ms tick. Text matching none of the three is left
            // unchanged.
            if (mSplash.tbWait.Text == DE.LocalResources.MainWindowRes.STR_LOADINGLIBRARY)
                mSplash.tbWait.Text = DE.LocalResources.MainWindowRes.STR_LOADINGLIBRARY1;
            else if (mSplash.tbWait.Text == DE.LocalResources.MainWindowRes.STR_LOADINGLIBRARY1)
                mSplash.tbWait.Text = DE.LocalResources.MainWindowRes.STR_LOADINGLIBRARY2;
            else if (mSplash.tbWait.Text == DE.LocalResources.MainWindowRes.STR_LOADINGLIBRARY2)
                mSplash.tbWait.Text = DE.LocalResources.MainWindowRes.STR_LOADINGLIBRARY;
        }

        public static void CloseSplash()
        {
            if (mSplash != null)
            {
                // The timer is stopped and its handler detached before the window closes, so no
                // tick can reach the closed window.
                Timer.Stop();
                Timer.Tick -= Timer_OnTick;

                mSplash.Close();

                // The window is disposed only when its type implements IDisposable; otherwise
                // Close is the last step.
                if (mSplash is IDisposable)
                    (mSplash as IDisposable).Dispose();
            }
        }

        #endregion
    }
}
