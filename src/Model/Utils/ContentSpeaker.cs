/*
 * Reads the open book aloud with System.Speech, one speak unit at a time, and highlights each
 * spoken range in the reader. Start places a content iterator at the start of the screen and calls
 * read, which pulls the next unit through getNextSentence and hands it to speak. The synthesizer's
 * SpeakCompleted event calls speakCompleted, which pages the reader if the unit ended or crossed
 * the screen and then reads on, or stops at the end of the document. Native locations and the
 * iterator are counted references released in _stop. isPagingDonwn marks page changes the speaker
 * makes itself, so ReStart ignores them.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;

using System.Speech;
using System.Speech.Synthesis;

using DE.Utils;

namespace DE.Model.Utils
{
    public class ContentSpeaker
    {
        /// <summary>
        /// Created by Start and dropped by _stop, so Pause and Resume need a Start first.
        /// </summary>
        private SpeechSynthesizer speaker = null;
        /// <summary>
        /// The prompt being spoken, kept so _stop can cancel it.
        /// </summary>
        private Prompt current_text = null;
        /// <summary>
        /// Kept apart from the synthesizer so the speed carries over when a new synthesizer is
        /// made.
        /// </summary>
        private int rate = 0;

        private SPEAKER_STATE currentState = SPEAKER_STATE.STATE_IDLE;
        private const int INIT_BUFFERSIZE = 512;
        /// <summary>
        /// The content iterator and its start and end bounds; the end bound is only ever set to
        /// zero in this class.
        /// </summary>
        private IntPtr it = IntPtr.Zero;
        private IntPtr rangeBeginLoc = IntPtr.Zero;
        private IntPtr rangeEndLoc = IntPtr.Zero;

        /// <summary>
        /// lastLocation is where the next highlight starts; newLocation is where the latest unit
        /// ended, and it becomes lastLocation after each speak.
        /// </summary>
        private IntPtr lastLocation = IntPtr.Zero;
        private IntPtr newLocation = IntPtr.Zero;
        
        /// <summary>
        /// Byte buffer for UTF-8 text from the reader; it grows when a unit needs more room and
        /// never shrinks.
        /// </summary>
        private byte[] unit = new byte[INIT_BUFFERSIZE];
        private String strUnit = null;

        /// <summary>
        /// read sets these from the iterator status, and speakCompleted acts on them once the unit
        /// has been spoken.
        /// </summary>
        private bool isScreenEnd = false;
        private bool isScreenCross = false;
        private bool isDocEnd = false;
        /// <summary>
        /// Set just before the speaker moves the page itself, and cleared by the next ReStart,
        /// which then does nothing.
        /// </summary>
        private bool isPagingDonwn = false;

        /// <summary>
        /// A single delegate instance, so the handler _stop removes is the one Start added.
        /// </summary>
        private System.EventHandler<System.Speech.Synthesis.SpeakCompletedEventArgs> handler;
        private IntPtr reader_handle;
        private ReaderDataProxy _readerDataProxy;

        public event EventHandler contentSpeakerStopped;


        public ContentSpeaker( IntPtr rh )
        {
            reader_handle = rh;
            _readerDataProxy = MainDataProxy.Instance.MainReaderDataProxy;
            handler = new System.EventHandler<System.Speech.Synthesis.SpeakCompletedEventArgs>(this.speakCompleted); 
            
        }

        #region public properties
        public bool IsIdle
        {
            get { return currentState == SPEAKER_STATE.STATE_IDLE; }
        }

        public bool IsReading
        {
            get { return currentState == SPEAKER_STATE.STATE_SPEAKING; }
        }

        public bool IsPaused
        {
            get { return currentState == SPEAKER_STATE.STATE_PAUSED; }
        }
        #endregion
        #region core method
        public void Start( )
        {
            // After _stop, a new synthesizer is made with the stored rate.
            if (speaker == null)
            {
                speaker = new SpeechSynthesizer();
                speaker.Rate = rate;
                speaker.SpeakCompleted += handler;
            }
            currentState = SPEAKER_STATE.STATE_SPEAKING;

            // Existing selection highlights are removed before reading begins, from the last index
            // down, since removing one moves the later ones down.
            int highlightCount = RMSDK_API.reader_getHighlightCount(reader_handle, HIGHLIGHT_TYPE.HT_SELECTION);
            if (highlightCount > 0)
            {
                for (int i = highlightCount - 1; i >= 0; i--)
                {
                    RMSDK_API.reader_removeHighlight(reader_handle, HIGHLIGHT_TYPE.HT_SELECTION, i);
                }
            }

                // Reading starts at the first location on the current screen.
                rangeBeginLoc = RMSDK_API.reader_getScreenBeginning( reader_handle ); ;
                rangeEndLoc = IntPtr.Zero;
            // lastLocation is released as reading moves on, so it takes a reference of its own.
            lastLocation = rangeBeginLoc;
            RMSDK_API.location_addRef(lastLocation);
            // The iterator walks forward from that location; _stop releases it.
            it = RMSDK_API.reader_getContentIterator(reader_handle, rangeBeginLoc);
            read();
        }

        public void ReStart()
        {
            // A content change caused by the speaker's own paging is ignored once, and the flag is
            // cleared.
            if ( isPagingDonwn )
            {
                isPagingDonwn = false;
                Console.WriteLine("content change is triggered by content reader self, so do not restart");
                return;
            }
            
            // A paused speaker restarts from the new screen and pauses again at once, a speaking
            // one just restarts, and an idle one does nothing.
            if (currentState == SPEAKER_STATE.STATE_PAUSED)
            {
                _stop();
                Start();
                Pause();
            }
            else if( currentState == SPEAKER_STATE.STATE_SPEAKING )
            {
                _stop();
                Start();
            }
        }
        public void Pause()
        {
            currentState = SPEAKER_STATE.STATE_PAUSED;
            speaker.Pause();
        }

        public void Resume()
        {
            currentState = SPEAKER_STATE.STATE_SPEAKING;
            speaker.Resume();
        }

        public void Stop()
        {
            // Unlike _stop, this raises contentSpeakerStopped with null event data; ReStart calls
            // _stop, so listeners see no stop during a restart.
            _stop();
            if (contentSpeakerStopped != null)
            {
                contentSpeakerStopped(this, null);
            }
        }

        private void _stop()
        {
            currentState = SPEAKER_STATE.STATE_IDLE;
            if (speaker != null)
            {
                if (current_text != null)
                {
                    speaker.SpeakAsyncCancel(current_text);
                }
                // Detached so this synthesizer, which is dropped below, no longer calls
                // speakCompleted.
                speaker.SpeakCompleted -= handler;
            }


            // Zero locations make highlight only remove the active highlight.
            highlight(IntPtr.Zero, IntPtr.Zero);

            //Release location
            if (lastLocation != IntPtr.Zero) RMSDK_API.location_release(lastLocation);
            if (rangeBeginLoc != IntPtr.Zero) RMSDK_API.location_release(rangeBeginLoc);
            if (rangeEndLoc != IntPtr.Zero) RMSDK_API.location_release(rangeEndLoc);
            if (it != IntPtr.Zero) RMSDK_API.ci_release(it);
            // Zeroing after release keeps a second stop from releasing them again; newLocation is
            // not released, as after speak it is the same reference as lastLocation.
            lastLocation = rangeBeginLoc = rangeEndLoc = it = IntPtr.Zero;

            current_text = null;
            speaker = null;
            
        }
        #endregion

        #region public properties
        public int speed
        {
            get { return rate; }
            set 
            {
                // SpeechSynthesizer.Rate takes -10 to 10; the value applies at once to a live
                // synthesizer and to any made later.
                rate = value;
                if (speaker != null)
                {
                    speaker.Rate = rate;
                }
            }
        }
        #endregion

        // Internal kernel handling function below

        private void read()
        {
            // The flags describe only the unit about to be spoken, so they are cleared first.
            isScreenEnd = false;
            isScreenCross = false;
            isDocEnd = false;
            Console.Out.WriteLine("read start");

            CI_STATUS ciret = getNextSentence();
            // An iteration error stops reading and raises contentSpeakerStopped; any status not
            // listed below neither speaks nor stops.
            if (ciret == CI_STATUS.CI_ERROR)
            {
                System.Console.Out.WriteLine("iteration error");
                Stop();
            }
            else if( ciret == CI_STATUS.CI_SCREEN_NOT_END )
            {
                speak();
            }
            else if (ciret == CI_STATUS.CI_SCREEN_END)
            {
                isScreenEnd = true;
                speak();                
            }
            else if (ciret == CI_STATUS.CI_SCREEN_CROSS)
            {
                isScreenCross = true;
                speak();
            }
            else if (ciret == CI_STATUS.CI_DOC_END)
            {
                isDocEnd = true;
                speak();
            }
            return;
        }

        // Do speech operation and rewind the location
        private void speak()
        {
            // Remove words space
            strUnit = strUnit.Trim();
            // At document end the highlight runs to the document's end instead of the iterator
            // position.
            if (isDocEnd)
            {
                newLocation = RMSDK_API.reader_getDocEnd(reader_handle);
            }
            else
            {
                newLocation = RMSDK_API.ci_getCurrentPosition(it);
            }

            // Blank units are still spoken but get no highlight.
            if (strUnit != "" && strUnit != "\n")
            {
                highlight(lastLocation, newLocation);
            }
            
            // The start of this unit is released, and its end becomes the start of the next unit.
            if (lastLocation != IntPtr.Zero) RMSDK_API.location_release(lastLocation);
            lastLocation = newLocation;
                        
            System.Console.Out.WriteLine("speak text------" + strUnit);

            // SpeakAsync returns at once; SpeakCompleted later calls speakCompleted.
            current_text = speaker.SpeakAsync(strUnit);
            strUnit = null;
        }

        private CI_STATUS getNextSentence()
        {
            uint bufferSize = INIT_BUFFERSIZE;
            CI_STATUS ciret = RMSDK_API.reader_iterateSpeakUnit(reader_handle, ref it, unit, ref bufferSize, rangeBeginLoc, rangeEndLoc);

            // bufferSize comes back as a byte count that includes one trailing byte, which is
            // dropped. A count of 6 decodes the first 5 bytes. A buffer too small is left unfilled
            // and the count is the size it needs, so nothing is decoded then.
            strUnit = ciret == CI_STATUS.CI_NOT_ENOUGH_BUFFER ? "" : System.Text.Encoding.UTF8.GetString(unit, 0, (int)bufferSize - 1);

            // True when nothing but whitespace came back, including a null or empty string.
            bool emptyOnly = strUnit != null && !strUnit.Trim().Equals("") 
                && !strUnit.Trim().Equals("\n") ?
                false : true;

            // Calls again while the buffer was too small, or while only whitespace was read and
            // the screen has not ended, appending each new piece; a whitespace unit at a screen
            // end, a crossing or the document end is returned as it is.
            while( ciret == CI_STATUS.CI_NOT_ENOUGH_BUFFER || 
                (emptyOnly == true && 
                ciret == CI_STATUS.CI_SCREEN_NOT_END))
            {
                // Keeps the size passed in at no less than 512 when the previous call returned a
                // smaller count, and enlarges the buffer to a larger count it asked for.
                bufferSize = Math.Max( bufferSize, INIT_BUFFERSIZE );
                if (bufferSize > unit.Length) unit = new byte[bufferSize];
                ciret = RMSDK_API.reader_iterateSpeakUnit( reader_handle, ref it,
                    unit, ref bufferSize, rangeBeginLoc, rangeEndLoc);
                if (ciret != CI_STATUS.CI_NOT_ENOUGH_BUFFER)
                    strUnit += System.Text.Encoding.UTF8.GetString(unit, 0, (int)bufferSize - 1);
                emptyOnly = strUnit != null && !strUnit.Trim().Equals("")
                    && !strUnit.Trim().Equals("\n") ?
                    false : true;
            }
            return ciret;
        }

        /// <summary>
        /// Replaces the active highlight with the spoken range; zero locations only remove it.
        /// </summary>
        private void highlight( IntPtr lastLocation, IntPtr newLocation )
        {
            RMSDK_API.reader_removeAllHighlights(reader_handle, HIGHLIGHT_TYPE.HT_ACTIVE);
            if (lastLocation != IntPtr.Zero && newLocation != IntPtr.Zero)
                RMSDK_API.reader_addHighlight(reader_handle, HIGHLIGHT_TYPE.HT_ACTIVE, lastLocation, newLocation);
        }

        private void navigeteToNewPage()
        {
            // The flag is set first, so a ReStart that arrives after this page change is skipped.
            isPagingDonwn = true;

            if (newLocation != IntPtr.Zero)
            {
                // Moves the reader to the page of the location where the last unit ended.
                double pagePos = RMSDK_API.location_getPagePosition(newLocation);
                _readerDataProxy.NavigateToPagePosition(pagePos);
            }
        }

        private void pageDown()
        {
            isPagingDonwn = true;
            _readerDataProxy.NextScreen();
        }

        private void speakCompleted(Object sender, System.Speech.Synthesis.SpeakCompletedEventArgs e)
        {
            System.Console.Out.WriteLine("speakComplete");
            // Paging waits until the unit has been spoken; reading then goes on only while the
            // state is still speaking, so a pause or stop ends the loop.
            if (isScreenEnd)
            {
                pageDown();
            }
            else if (isScreenCross)
            {
                navigeteToNewPage();
            }

            if (isDocEnd)
            {
                Stop();                
            }
            else if (currentState == SPEAKER_STATE.STATE_SPEAKING)
            {
                read();
            }
        }        
    }
}
