/*
 * Presents whichever IActivationDialog is current to the dialog's buttons. Each bound property
 * reads the dialog's state, and when the dialog raises UIStatusChanged or is replaced,
 * PropertyChanged is raised for all of them so the bindings read them again.
 */
using System;
using System.Windows.Automation;
using System.Windows;
using DE.View.Activation;
using DE.LocalResources;

namespace DE.ViewModel
{
    public class ActivationDialogViewModel : ViewModelBase
    {
        public ActivationDialogViewModel()
        {

        }

        private IActivationDialog _currentDialog = null;
        public IActivationDialog CurrentDialog
        {
            get
            {
                return _currentDialog;
            }
            // Setting null is ignored: the old dialog stays CurrentDialog and subscribed, so the
            // properties below keep reading from it.
            set
            {
                if (_currentDialog == value)
                    return;
                if (_currentDialog != null && value != null)
                {
                    _currentDialog.UIStatusChanged -= onUIStatusChanged;
                }
                if (value != null)
                {
                    _currentDialog = value;
                    _currentDialog.UIStatusChanged += onUIStatusChanged;
                    // Raising changes right after the swap makes the buttons show the new dialog's
                    // state without waiting for its first UIStatusChanged.
                    UpdateButtonsStatus();
                }
            }
        }

        private void onUIStatusChanged(object sender, EventArgs e)
        {
            UpdateButtonsStatus();
        }

        /// <summary>
        /// The strings must match the property names below exactly, or the binding for that
        /// property is not refreshed.
        /// </summary>
        private void UpdateButtonsStatus()
        {
            OnPropertyChanged("NextButtonVisibility");
            OnPropertyChanged("CancelButtonVisibility");
            OnPropertyChanged("GoBackButtonVisibility");
            OnPropertyChanged("NextButtonText");
            OnPropertyChanged("GoBackButtonText");
            OnPropertyChanged("AutomationName");
        }

        public Visibility NextButtonVisibility
        {
            get
            {
                // All six properties read CurrentDialog directly, so a dialog has to be assigned
                // before the bindings evaluate them.
                if (CurrentDialog.CanNext())
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public Visibility CancelButtonVisibility
        {
            get
            {
                if (CurrentDialog.CanCancel())
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public Visibility GoBackButtonVisibility
        {
            get
            {
                if (CurrentDialog.CanGoBack())
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public string NextButtonText
        {
            get
            {
                return CurrentDialog.NextButtonText();
            }
        }

        public string GoBackButtonText
        {
            get
            {
                return CurrentDialog.GoBackButtonText();
            }
        }

        public string AutomationName
        {
            get
            {
                return CurrentDialog.AutomationText();
            }
        }
    }
}
