/*
 * Runs the WPF application so that only one copy stays alive. The first instance creates the main
 * window and listens for arguments from later launches. It queues ACSM files into the window's
 * fnames list and records the last PDF or EPUB path as BookToOpenPath. It then shows either a
 * splash window or the main window. A later launch forwards its arguments, or a "NoBook" marker
 * when it has none, to the first instance and shuts down.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Markup;
using System.Globalization;

namespace DE
{
    public class App : Application
    {
        /// <summary>
        /// Shared main window; it stays null in a forwarding instance, which is why OnArgsRecieved
        /// checks it before use.
        /// </summary>
        public static MainWindow window;
        private static readonly SingleInstance singleInstance = new SingleInstance();

        private const int BOOK_COUNT_TO_SPLASH = 100;
        //Pinvoke  native function to set some window to foregound
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Sets the default Language of every FrameworkElement to the current culture's tag, so
        /// bindings format numbers and dates in the user's locale.
        /// </summary>
        static App()
        {
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(
            CultureInfo.CurrentCulture.IetfLanguageTag)));
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            if (singleInstance.IsFirstInstance)
            {
                singleInstance.ArgumentsReceived += new SingleInstance.ArgEvent(OnArgsRecieved);
                singleInstance.ListenForArgumentsFromSuccessiveInstances();
                window = new MainWindow();
                if (e.Args != null)
                {
                    HandleStartUpArgs(e.Args);
                }
                // Counts the ACSM files queued from the startup arguments.
                window.fulfillmentCount = window.fnames.Count;
                // With more than 100 books, for example 150, the splash window is shown instead
                // and this method does not show the main window.
                if (Model.Utils.ModelUtils.GetBookCount() > BOOK_COUNT_TO_SPLASH)
                {
                    View.Splasher.Splash = new View.SplashWindow();
                    View.Splasher.ShowSplash();
                } else
                {
                    window.Show();
                }
            }
            else
            {
                if (e.Args != null && e.Args.Length > 0)
                {   
                    singleInstance.PassArgumentsToFirstInstance(e.Args);
                }
                else // Successive instance run with no arguments
                {
                    // The marker tells the first instance to just bring its window to the front.
                    string[] args = new string[1];
                    args[0] = "NoBook";
                    singleInstance.PassArgumentsToFirstInstance(args);
                }

                // This instance exits once its arguments have been handed over.
                Shutdown();
            }
            base.OnStartup(e);
        }

        void OnArgsRecieved(object sender, ArgumentsReceivedEventArgs e)
        {
            // Serializes handling when several launches forward arguments close together.
            lock (this)
            {
                if (window != null)
                {
                    if (e.Args != null)
                    {
                        if (e.Args.Length > 0 && e.Args[0] == "NoBook")
                        {
                                window.BringtoFront();
                                return;
                        }

                        int fnames_count = window.fnames.Count;
                        HandleStartUpArgs(e.Args);
                        window.fulfillmentCount = window.fnames.Count;
                        // Fulfill is started only when the queue goes from empty to non-empty, for
                        // example from 0 to 2. If entries were already queued, the new ones are
                        // appended and no new Fulfill call is made.
                        if (fnames_count == 0 && window.fnames.Count > 0)
                        {
                            window.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(()=> {
                                window.Fulfill();
                            }));
                        }

                        if (window.BookToOpenPath != "")
                        {
                            window.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => {
                                // Checked again because BookToOpenPath can change before the
                                // dispatcher runs this action.
                                if (window.BookToOpenPath != "")
                                    window.OpenBookWithoutLibrary(window.BookToOpenPath);
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For PDF and EPUB arguments the last one wins. BookToOpenPath is set to "" when none is
        /// given, which clears any earlier path.
        /// </summary>
        private void HandleStartUpArgs(string[] Args)
        {
            string str = "";
            string strBookPath = "";
            for (int i = 0; i < Args.Length; ++i)  // files passed to us on command line
            {
                str = Args[i];
                Model.Utils.FILE_TYPE file_type = Model.Utils.ModelUtils.GetFileType(str);
                switch (file_type)
                {
                    case Model.Utils.FILE_TYPE.ACSM:
                        {
                            int count = 1;
                            // The open-window count is read on the UI thread at Send priority. An
                            // ACSM file is queued only when a single window is open or the queue
                            // is already non-empty.
                            window.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(delegate { count = Application.Current.Windows.Count; }));
                            if (count == 1 || window.fnames.Count > 0) window.fnames.Add(str);
                        }
                        break;
                    case Model.Utils.FILE_TYPE.PDF:
                    case Model.Utils.FILE_TYPE.EPUB:
                        strBookPath = str;
                        break;
                }
            }
            window.BookToOpenPath = strBookPath;
        }

        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.Run();
        }
    }

}
