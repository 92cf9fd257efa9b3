/*
 * Disposable confirm-dialog contract with a confirm call and paired check and uncheck calls.
 */
using System;

namespace DE.ViewModel.Dialogs
{
    public interface IConfirmDialogViewModel:IDisposable
    {
        void Confirm();

        void Check();

        void UnCheck();
    }
}
