using System;
using System.Windows;
using DE.Model;

namespace DE.ViewModel.Dialogs
{
    /// <summary>
    /// 만료된 도서 삭제 결정 관련 다이얼로그 뷰모델
    /// </summary>
    class OpenExpiredBookDialogViewModel : ViewModelBase, IConfirmDialogViewModel, IDisposable
    {
        private readonly BookViewModel book;

        public OpenExpiredBookDialogViewModel(BookViewModel book)
        {
            this.book = book;
        }

        #region IConfirmDialogViewModel member

        public void Confirm()
        {
            // Removal runs only if Check was the last call. isToRemove defaults to false, so
            // confirming without checking leaves the book in place.
            if (this.isToRemove)
            {
                // The expired book itself is removed, not the selection, and without a second
                // confirmation.
                MainWindow.Instance.ViewModel.RemoveBook(this.book);
            }
        }

        public void Check()
        {
            this.isToRemove = true;
        }

        public void UnCheck()
        {
            this.isToRemove = false;
        }
        public bool isToRemove = false;

        #endregion
    }
}
