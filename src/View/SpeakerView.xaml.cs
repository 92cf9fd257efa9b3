/*
 * Controls text-to-speech playback through a SpeakerViewModel and hides itself while speech runs.
 * PlayPauseResume chooses play, pause or resume from the reader's status. It arms a two-second
 * auto-hide timer whenever speech is running, and stops the timer and shows the panel when speech
 * pauses. Mouse movement reported from outside shows the panel and restarts the countdown. When
 * the view model raises speakerStopped, the view raises speakerClosed and disposes the timer, and
 * styling reloads from one of three resource files as the high-contrast status changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DE.ViewModel;
using DE.Model;
using DE.Model.VO;
using DE.Model.Utils;
using DE.Model.Events;

using System.Timers;


namespace DE.View
{
    /// <summary>
    /// SpeakerView.xaml 的交互逻辑
    /// </summary>
    public partial class SpeakerView : UserControl
    {
        SpeakerViewModel _viewModel;
        private Timer autoHideTimer;
        public SpeakerView()
        {
            InitializeComponent();
            
            _viewModel = new SpeakerViewModel();
            DataContext = _viewModel;

			UpdateHighContrast();
			HighContrastDetector.Instance.HighContrastStatusChanged += HighContrastChanged;
			// Start runs here, so speech begins at construction whenever the reader status is
			// SPEAK.
			Start();
        }

        #region public method
        public SpeakerViewModel ViewModel
        {
            get { return this._viewModel; }
        }
        public void Start()
        {
            // Removing before adding keeps exactly one subscription when Start is called again
            // after a stop.
            _viewModel.speakerStopped -= speakerStopped;
            _viewModel.speakerStopped += speakerStopped;
            _viewModel.Init();
            // createTimer must come before PlayPauseResume, which may start the timer.
            createTimer();
            PlayPauseResume();

        }
        public void Exit()
        {
			HighContrastDetector.Instance.HighContrastStatusChanged -= HighContrastChanged;
			_viewModel.Stop();
        }
        private void speakerStopped(object sender, EventArgs e)
        {
            if (speakerClosed != null)
                speakerClosed(this, null);
            // The handler unhooks itself and the timer is released. Until Start runs again,
            // autoHideTimer is null, so PlayPauseResume and Pause need Start first.
            _viewModel.speakerStopped -= speakerStopped;
            disposeTimer();
        }
        public void PlayPauseResume()
        {
            // Status works as a state machine: SPEAK plays, SPEAK_PLAYING pauses and SPEAK_PAUSED
            // resumes. Any other status does nothing.
            if (_viewModel.ReaderVO.Status == READER_STATUS.SPEAK)
            {
                startTimer();
                _viewModel.Play();
            }
            else if (_viewModel.ReaderVO.Status == READER_STATUS.SPEAK_PLAYING)
            {
               
                showUI();
                stopTimer();

                _viewModel.Pause();
            }
            else if (_viewModel.ReaderVO.Status == READER_STATUS.SPEAK_PAUSED)
            {
                startTimer();
                _viewModel.Resume();
            }
        }
        public void Pause()
        {
            showUI();
            stopTimer();
            _viewModel.Pause();
        }
        public void IncSpeed()
        {
            // Slider coerces Value into its range, so at the maximum this step changes nothing.
            // Setting Value also raises speedSlider_ValueChanged, and the next line stores the
            // same speed again.
            speedSlider.Value += 1;
            _speed = (int)speedSlider.Value;
        }
        public void DecSpeed()
        {
            speedSlider.Value -= 1;
            _speed = (int)speedSlider.Value;
        }
        #endregion

        #region event driven
        public event EventHandler speakerClosed;

        private void speedSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates, so a slider value of 3.7 becomes speed 3.
            _speed = (int)e.NewValue;
        }
        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            PlayPauseResume();
        }
        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {
            Exit();
        }
        #endregion

        #region private method
        private int _speed
        {
            get
            {
                return _viewModel.Speed;
            }
            set
            {
                _viewModel.Speed = value;
            }
        }
        #endregion

        #region UI autohide related
        //with autohide function, when the timer is on, we need to turn on the hide
        private Boolean isAuthHideTimerRunning = false;
        /// <summary>
        /// Milliseconds after the timer starts or restarts before the panel hides.
        /// </summary>
        private double AUTO_HIDE_INTERVAL = 2000;
        private void createTimer()
        {
            System.Console.WriteLine("create timer");
            isAuthHideTimerRunning = false;
            autoHideTimer = new Timer(AUTO_HIDE_INTERVAL);
            // Although AutoReset is true, autoHideTimerAction stops the timer first, so each start
            // yields a single hide.
            autoHideTimer.AutoReset = true;
        }
        private void startTimer()
        {
            System.Console.WriteLine("start timer");
            // Each start adds the Elapsed handler and each stop removes it. Calls must therefore
            // alternate, or the handler ends up attached twice.
            autoHideTimer.Elapsed += autoHideTimerAction;
            autoHideTimer.Start();
            isAuthHideTimerRunning = true;
        }
        private void stopTimer()
        {
            System.Console.WriteLine("stop timer");
            autoHideTimer.Elapsed -= autoHideTimerAction;
            autoHideTimer.Stop();
            isAuthHideTimerRunning = false;
        }
        private void disposeTimer()
        {
            if (autoHideTimer != null)
            {
                autoHideTimer.Dispose();
                autoHideTimer = null;
            }
        }
        private void resetTimer()
        {
            if (autoHideTimer != null)
            {
                System.Console.WriteLine("reset timer");
                // Stop followed by Start restarts the full 2000 ms countdown.
                autoHideTimer.Stop();
                autoHideTimer.Start();
            }
        }
        private void autoHideTimerAction(Object source, ElapsedEventArgs e)
        {
            autoHideTimer.Stop();
            System.Console.WriteLine("Auto hide");
            // Elapsed fires on a thread-pool thread, so Visibility is changed through the UI
            // dispatcher.
            Dispatcher.Invoke((Action)(() =>
            {
                hideUI();
            }));
        }
        /// <summary>
        /// Nothing in this class subscribes this handler, so a parent has to route its MouseMove
        /// here. isAuthHideTimerRunning stays true after an auto hide, so movement reveals the
        /// panel and re-arms the timer until stopTimer runs.
        /// </summary>
        public void Parent_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isAuthHideTimerRunning)
            {
                System.Console.WriteLine("mouse move");
                showUI();
                resetTimer();
            }
        }
        private void hideUI()
        {
            // Hidden keeps the panel's layout space. A hidden element receives no mouse input, so
            // movement has to be watched on the parent.
            Visibility = System.Windows.Visibility.Hidden;
        }
        private void showUI()
        {
            Visibility = System.Windows.Visibility.Visible;
        }
        #endregion

        #region HighContrast
        private HighContrastDetector _highContrastDetector = HighContrastDetector.Instance;

        private void HighContrastChanged(object sender, HighContrastEventArgs e)
        {
            UpdateHighContrast();
        }

        private void UpdateHighContrast()
        {
            var dictionary = new ResourceDictionary();
            switch (_highContrastDetector.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    dictionary.Source =
                            new Uri("View\\Resources\\SpeakerViewResourcesNormal.xaml", UriKind.Relative);
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                    dictionary.Source =
                            new Uri("View\\Resources\\SpeakerViewResourcesHCBlack.xaml",
                                    UriKind.Relative);
                    break;
                case HIGH_CONTRAST_STATUS.WHITE:
                    dictionary.Source =
                            new Uri("View\\Resources\\SpeakerViewResourcesHCWhite.xaml",
                                    UriKind.Relative);
                    break;
            }

            // Replaces the whole resource dictionary. Black and white high contrast each have
            // their own file here.
            Resources = dictionary;
        }
        #endregion
    }
}
