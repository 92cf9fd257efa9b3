/*
 * A confirm-dialog view model whose check and uncheck actions toggle a static flag shared across
 * all instances; Confirm does nothing.
 */
namespace DE.ViewModel.Dialogs
{
    public class AddBookDialogViewModel : ViewModelBase, IConfirmDialogViewModel
    {
        /// <summary>
        /// Starts true and keeps its value for the rest of the process.
        /// </summary>
        public static bool isShowDialog = true;
        public void Confirm()
        {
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
