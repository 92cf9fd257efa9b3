/*
 * Confirm dialog for returning a borrowed item. Its choices live in static fields, so they are
 * shared by every instance and persist between showings.
 */
using DE.Model;

namespace DE.ViewModel.Dialogs
{
    class ReturnBookDialogViewModel : ViewModelBase, IConfirmDialogViewModel
    {
        public static bool isShowDialog = true;
        public static bool isConfirmed = false;

        public void Confirm()
        {
            // The confirmed flag is set before ReturnBorrowedItem runs with a null parameter and
            // target.
            isConfirmed = true;
            Commands.ReturnBorrowedItem.Execute(null, null);

        }
        public void Check()
        {
            isShowDialog = false;
        }

        public void UnCheck()
        {
            isShowDialog = true;
        }
    }
}
