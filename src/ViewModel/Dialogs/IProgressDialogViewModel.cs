/*
 * Disposable progress-dialog contract exposing read-only text and value, a cancel call, and a
 * ProgressEnd event.
 */
using System;

namespace DE.ViewModel.Dialogs
{
    public interface IProgressDialogViewModel:IDisposable
    {
        string ProgressContent
        {
            get;
        }

        double ProgressValue
        {
            get;
        }

        void Cancel();

        event EventHandler ProgressEnd;
    }
}
