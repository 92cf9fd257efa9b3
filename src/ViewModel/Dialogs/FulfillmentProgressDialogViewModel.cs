/*
 * State for a fulfillment progress dialog: each setter stores its value and raises a property
 * change named after the property. Cancel and FulfillEnd raise FulfillCancelled and ProgressEnd
 * for whoever listens.
 */
using System;
using System.Windows;
using DE.View.Dialogs;
using DE.Properties;

namespace DE.ViewModel.Dialogs
{
    public class FulfillmentProgressDialogViewModel : ViewModelBase, IProgressDialogViewModel
    {
        String _progressContent = "";
        Double _progressValue = 0;
        String _progressIndicator;
        /// <summary>
        /// The dialog starts not cancellable, with its indicator shown.
        /// </summary>
        Boolean _cancellable = false;
        Visibility _indicatorVisible = Visibility.Visible;

        public event EventHandler ProgressEnd;
        public event EventHandler FulfillCancelled;

        public void Cancel()
        {
            // FulfillCancelled is raised without a null check, so a handler must be subscribed
            // before Cancel is called. The main window is re-enabled before the listeners run,
            // as they may go on to the next token.
            MainWindow.Instance.IsEnabled = true;
            FulfillCancelled( this, null );
        }

        public void FulfillEnd()
        {
            // Unlike Cancel, this checks for listeners first, so ending with none subscribed is
            // allowed.
            if( ProgressEnd != null )
            {
                ProgressEnd( this, null );
            }
        }

        public String ProgressContent
        {
            get
            {
                // The getter places the stored text in the first placeholder of the
                // STR_FULFILLING0 resource format, so the value read back differs from the value
                // set.
                return String.Format( Resources.STR_FULFILLING0, _progressContent );
            }
            set
            {
                _progressContent = value;
                OnPropertyChanged( "ProgressContent" );
            }
        }

        public String ProgressIndicator
        {
            get{ return _progressIndicator; }
            set
            {
                _progressIndicator = value;
                OnPropertyChanged( "ProgressIndicator" );
            }
        }

        public Double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged( "ProgressValue" );
            }
        }

        public Visibility IndicatorVisible
        {
            get{ return _indicatorVisible; }
            set
            {
                _indicatorVisible = value;
                OnPropertyChanged( "IndicatorVisible" );
            }
        }

        public Boolean Cancellable
        {
            get { return _cancellable; }
            set
            {
                _cancellable = value;
                OnPropertyChanged( "Cancellable" );
            }
        } 
    }
}
