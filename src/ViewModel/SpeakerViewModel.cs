/*
 * View model that drives read-aloud through a ContentSpeaker and mirrors its state in the reader
 * status held by the main reader data proxy. Init must run first; it creates the speaker and sets
 * SPEAK. Play, Pause and Resume then move between SPEAK_PLAYING and SPEAK_PAUSED, each acting only
 * from the expected status. When the speaker reports that it stopped, every subscription is
 * dropped and the status returns to VIEW. A content change restarts speech after a 200 ms timer.
 */
using System;
using System.Timers;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using DispatcherTimer = System.Windows.Threading.DispatcherTimer;

using DE.Model;
using DE.Model.VO;
using DE.Model.Utils;

namespace DE.ViewModel
{
    public class SpeakerViewModel : ViewModelBase
    {
        public event EventHandler speakerStopped;
        private ContentSpeaker contentSpeaker = null;
        private ReaderDataProxy _readerDataProxy;
        private DispatcherTimer Timer = new DispatcherTimer();

        public SpeakerViewModel()
            : base()
        {
            _readerDataProxy = MainDataProxy.Instance.MainReaderDataProxy;
            // These subscriptions are made once here and removed only in contentSpeakerStopped.
            ReaderVO.PropertyChanged += readerVOPropertyChanged;
            _readerDataProxy.ReaderContentChanged += readerContentChanged;
        }

        public ReaderVO ReaderVO
        {
            get { return _readerDataProxy.ReaderVO; }
        }

        public void Init()
        {
            // Each Init creates a new speaker for the current reader handle. Speed also depends on
            // this having run, since it uses contentSpeaker without a check.
            contentSpeaker = new ContentSpeaker(ReaderVO.Handle);
            contentSpeaker.contentSpeakerStopped += contentSpeakerStopped;

            // speak status
            _readerDataProxy.SetStatus(READER_STATUS.SPEAK);
        }

        public void Play()
        {
            if (ReaderVO.Status == READER_STATUS.SPEAK)
            {
                contentSpeaker.Start();
                _readerDataProxy.SetStatus(READER_STATUS.SPEAK_PLAYING);
            }
        }
		
        public void Resume()
        {
            if (ReaderVO.Status == READER_STATUS.SPEAK_PAUSED)
            {
                contentSpeaker.Resume();
                _readerDataProxy.SetStatus(READER_STATUS.SPEAK_PLAYING);
            }
        }
		
        public void Pause()
        {
            if (ReaderVO.Status == READER_STATUS.SPEAK_PLAYING)
            {
                contentSpeaker.Pause();
                _readerDataProxy.SetStatus(READER_STATUS.SPEAK_PAUSED);
            }
        }
		
        public void Stop()
        {
            // Only asks the speaker to stop; the cleanup and the return to VIEW happen when
            // contentSpeakerStopped fires.
            if( contentSpeaker != null )
                contentSpeaker.Stop();
        }

        void contentSpeakerStopped(Object sender, EventArgs e)
        {
            // Listeners are told first. The handlers are then detached, the status set to VIEW,
            // and the speaker cleared so IsPlaying reports false.
            if (speakerStopped != null)
                speakerStopped(this, null);

            _readerDataProxy.ReaderContentChanged -= readerContentChanged;
            contentSpeaker.contentSpeakerStopped -= contentSpeakerStopped;
            _readerDataProxy.SetStatus(READER_STATUS.VIEW);

            this.ReaderVO.PropertyChanged -= readerVOPropertyChanged;

            contentSpeaker = null;
        }

        public void ReStart()
        {
            if (contentSpeaker != null)
                contentSpeaker.ReStart();
        }
		
        public int Speed
        {
            get { return contentSpeaker.speed; }
            set { contentSpeaker.speed = value; }
        }

        public bool IsPlaying
        {
            get { return contentSpeaker != null ? contentSpeaker.IsReading : false; }
        }

        public bool IsSliderEnabled
        {
            get { return !this.IsPlaying; }
        }

        void readerVOPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Status":
                    this.OnPropertyChanged("IsSliderEnabled");
                    this.OnPropertyChanged("IsPlayBtnChecked");
                    break;
            }
        }
        
        void readerContentChanged(object sender, EventArgs e)
        {
            // Delays the restart by 200 ms; the tick handler stops the timer so it fires once.
            Timer.Interval = new TimeSpan( 0, 0, 0, 0, 200 );
            Timer.Tick += new EventHandler(Timer_OnTick);
            Timer.Start();
        }

        void Timer_OnTick(object sender, EventArgs e)
        {
            Timer.Stop();
            // Removing through a new delegate works because delegates compare equal by target and
            // method.
            Timer.Tick -= new EventHandler(Timer_OnTick);
            ReStart();
        }

        public bool IsPlayBtnChecked
        {
            get { return IsPlaying; }
            // Writes from a binding are discarded; the checked state always follows IsPlaying and
            // is refreshed when Status changes.
            set { ; }//dummy
        }
    }
}
