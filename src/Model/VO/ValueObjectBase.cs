/*
 * Base for value objects: it gives them a PropertyChanged event for bindings and an empty virtual
 * Dispose that subclasses may override.
 */
using System;
using System.ComponentModel;

namespace DE.Model.VO
{
    /// <summary>
    /// Base class for value objects that report property changes.
    /// </summary>
    public abstract class ValueObjectBase : INotifyPropertyChanged, IDisposable
    {
        #region implement INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        protected ValueObjectBase()
        {

        }

        public virtual void Dispose()
        {
        }

        #region implement INotifyPropertyChanged
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. The name is passed through
        /// unchecked, so it must match the bound property's name exactly.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
