/*
 * Static flags shared by every instance: Confirm marks removal confirmed and runs the RemoveBook
 * command, while Check and UnCheck turn showing the dialog off and on.
 */
using DE.View.Dialogs;
namespace DE.ViewModel.Dialogs
{
    public class RemoveBookDialogViewModel : ViewModelBase, IConfirmDialogViewModel
    {
        public static bool isShowDialog = true;
        public static bool isConfirmed = false;

        public void Confirm()
        {
            isConfirmed = true;
            Commands.RemoveBook.Execute(null, null);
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
