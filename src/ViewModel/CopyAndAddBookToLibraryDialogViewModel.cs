/*
 * Records the user's answers in the copy-and-add confirmation. IsConfirm belongs to one instance.
 * IsShowDialog is static, so every instance shares it.
 */
using DE.Model;
using DE.Model.Utils;
using DE.View.Utils;
using DE.View;
using System;
using DE.Model.Events;
using System.Windows.Threading;
using DE.Model.VO;
using DE.ViewModel.Dialogs;
using DE.View.Dialogs;
using DE.LocalResources;

namespace DE.ViewModel 
{
    /// <summary>
    /// Show Copy Book dialog
    /// </summary>

    public class CopyAndAddBookToLibraryDialogViewModel : ViewModelBase, IConfirmDialogViewModel, IDisposable
    {
        public bool IsConfirm = false;

        public CopyAndAddBookToLibraryDialogViewModel()
        {
            
        }
        public void Confirm()
        {
            IsConfirm = true;
        }
        /// <summary>
        /// Checking turns the shared flag off and unchecking turns it back on. It starts as true.
        /// </summary>
        public void Check()
        {
            IsShowDialog = false;
        }
        public void UnCheck()
        {
            IsShowDialog = true;
        }
        public static Boolean IsShowDialog = true;
    }
}
