/*
 * View model for the confirm dialog that removes the current page's bookmark. Confirm runs the
 * removal command, while Check and UnCheck set the reader's IsShowRemoveBookmarkDialog flag:
 * checked means the dialog is not shown again.
 */
using System;
using DE.Model;
using DE.Model.VO;

namespace DE.ViewModel
{
    public class RemoveBookmarkDialogViewModel : ViewModelBase, DE.ViewModel.Dialogs.IConfirmDialogViewModel, IDisposable
    {
        protected ReaderDataProxy _readerDataProxy;

        public ReaderVO ReaderVO
        {
            get
            {
                return _readerDataProxy.ReaderVO;
            }            
        }

        public RemoveBookmarkDialogViewModel()
        {
            _readerDataProxy = Model.MainDataProxy.Instance.MainReaderDataProxy;            
        }

        #region IConfirmDialogViewModel Members

        /// <summary>
        /// Passes null as both command parameter and target.
        /// </summary>
        public void Confirm()
        {
            Commands.RemoveCurrentPageBookmark.Execute(null, null);
        }

        public void Check()
        {
            _readerDataProxy.ReaderVO.IsShowRemoveBookmarkDialog = false;
        }

        public void UnCheck()
        {
            _readerDataProxy.ReaderVO.IsShowRemoveBookmarkDialog = true;
        }

        #endregion
    }
}
