/*
 * Tracks an XPS print job for a progress dialog. It subscribes to the writer's progress,
 * completion and cancellation events in the constructor and detaches them in OnDispose. Page-level
 * progress updates a text line and a percentage for binding. Completion or cancellation raises
 * ProgressEnd and re-enables the main window, while Cancel only asks the print data proxy to stop.
 */
using DE.Model;
using System;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;

namespace DE.ViewModel.Dialogs
{
    public class PrintProgressDialogViewModel : ViewModelBase, IProgressDialogViewModel, IDisposable
    {
        #region Events

        public event EventHandler ProgressEnd;

        #endregion

        #region Construction

        public PrintProgressDialogViewModel(XpsDocumentWriter writer, int totalPageCount)
        {
            _totalPageCount = totalPageCount;
            // Starts at page 1 so the dialog shows progress at once: 1 of 4 gives 25.
            _printedPageCount = 1;
            UpdateProgress();

            _writer = writer;
            _writer.WritingProgressChanged += new WritingProgressChangedEventHandler(writer_OnProgressChanged);
            _writer.WritingCompleted += new WritingCompletedEventHandler(writer_OnWritingCompleted);
            _writer.WritingCancelled += new WritingCancelledEventHandler(writer_OnWritingCancelled);
        }

        #endregion

        #region Public Methods

        public void Cancel()
        {
            MainDataProxy.Instance.PrintDataProxy.CancelPrint();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // A new delegate for the same instance method compares equal, so these removals detach
            // the handlers added in the constructor.
            _writer.WritingProgressChanged -= new WritingProgressChangedEventHandler(writer_OnProgressChanged);
            _writer.WritingCompleted -= new WritingCompletedEventHandler(writer_OnWritingCompleted);
            _writer.WritingCancelled -= new WritingCancelledEventHandler(writer_OnWritingCancelled);
            _writer = null;
        }

        #endregion

        #region Private Methods

        private void UpdateProgress()
        {
            ProgressContent = "Printing page " + _printedPageCount.ToString() + " of " + _totalPageCount.ToString();
            // Uses integer arithmetic before conversion to double: page 2 of 3 gives 200 / 3 = 66,
            // not 66.67.
            ProgressValue = 100 * _printedPageCount / _totalPageCount;
        }

        private void PrintEnd()
        {
            if (ProgressEnd != null)
            {
                // The event is raised with null arguments, so handlers must not read them.
                ProgressEnd(this, null);
            }

            // Runs on both completion and cancellation, so the main window is enabled again either
            // way.
            MainWindow.Instance.IsEnabled = true;
        }

        #endregion

        #region Event Handler

        private void writer_OnProgressChanged(object sender, System.Windows.Documents.Serialization.WritingProgressChangedEventArgs e)
        {
            // Only fixed-page progress counts; other writing levels are ignored.
            if (e.WritingLevel == WritingProgressChangeLevel.FixedPageWritingProgress)
            {
                _printedPageCount = e.Number;
                // Grows the total when the writer reports more pages than expected, which keeps
                // the percentage at or below 100. For example, page 5 of an expected 4 shows as 5
                // of 5.
                if (_totalPageCount < _printedPageCount)
                {
                    _totalPageCount = _printedPageCount;
                }
                UpdateProgress();
            }
        }

        private void writer_OnWritingCompleted(object sender, WritingCompletedEventArgs e)
        {
            PrintEnd();
        }

        private void writer_OnWritingCancelled(object sender, WritingCancelledEventArgs e)
        {
            PrintEnd();
        }

        #endregion

        #region Properties

        public string ProgressContent
        {
            get
            {
                return _progressContent;
            }
            private set
            {
                _progressContent = value;
                OnPropertyChanged("ProgressContent");
            }
        }

        public double ProgressValue
        {
            get
            {
                return _progressValue;
            }
            private set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        #endregion

        #region Private Members

        private XpsDocumentWriter _writer;
        private string _progressContent;
        private double _progressValue;
        private int _printedPageCount;
        private int _totalPageCount;

        #endregion
    }
}
