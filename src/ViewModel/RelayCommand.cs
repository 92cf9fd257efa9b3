/*
 * Wraps a delegate as an ICommand for binding. Execute hands the command parameter straight to the
 * delegate and CanExecute is always true. CanExecuteChanged subscribers are attached to
 * CommandManager.RequerySuggested, so WPF's requery pass notifies them.
 */
using System;
using System.Windows.Input;

namespace DE.ViewModel
{
    /// <summary>
    /// A command that relays its execution to a delegate.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Private

        readonly Action<object> _execute;

        #endregion

        #region Constructor

        public RelayCommand(Action<object> execute)
        {
            // A null delegate is refused here, so Execute never has to check it.
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
        }

        #endregion

        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion
    }
}
