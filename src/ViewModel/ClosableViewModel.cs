/*
 * Base for view models that can ask their view to close them. Executing CloseCommand raises
 * RequestClose, and the subscribers do the actual closing.
 */
using System;
using System.Windows.Input;

namespace DE.ViewModel
{
    public abstract class ClosableViewModel : ViewModelBase
    {
        #region Private

        RelayCommand _closeCommand;

        protected ClosableViewModel()
        {

        }

        #endregion

        #region Fields

        public ICommand CloseCommand
        {
            get
            {
                // Created lazily and then reused, so every binding shares one command, and its
                // parameter is ignored.
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand(param => this.OnRequestClose());
                return _closeCommand;
            }
        }

        #endregion

        #region Requests Logic

        public event EventHandler RequestClose;

        void OnRequestClose()
        {
            // Copied to a local before the null check. With no subscribers, nothing happens.
            EventHandler handler = this.RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
