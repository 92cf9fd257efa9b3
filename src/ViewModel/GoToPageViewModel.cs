/*
 * Exposes the shared main reader's current page name and page count to a go-to-page UI, and
 * forwards page-name navigation to ReaderDataProxy. The reader proxy is fetched once, in the
 * constructor, from MainDataProxy.
 */
using System;
using DE.Model;
using DE.Model.VO;

namespace DE.ViewModel
{
    /// <summary>
    /// The view model for GoToPage UI to access.
    /// </summary>
    class GoToPageViewModel : ViewModelBase
    {
        protected ReaderDataProxy _readerDataProxy;

        public GoToPageViewModel()
        {
            _readerDataProxy = MainDataProxy.Instance.MainReaderDataProxy;
        }

        public ReaderVO ReaderVO
        {
            get
            {
                return _readerDataProxy.ReaderVO;
            }
        }

        public virtual bool NavigateToPageName(string pageName)
        {
            return _readerDataProxy.NavigateToPageName(pageName);
        }

        public string CurrentPageTextBoxValue
        {
            get
            {
                return ReaderVO.PageName;
            }
            // Assigned values are discarded; the text always comes from ReaderVO.PageName.
            set
            {
            }
        }

        /// <summary>
        /// Builds the count label from the 1-based page ordinal. For example, with PagePosition 4.6
        /// the ordinal is "5". If PageName is also "5", the label is "/ 12" for 12 pages. If the
        /// page has another name, such as "iv", the label is "(5/12)".
        /// </summary>
        public string PageCountTextBoxValue
        {
            get
            {
                string pageName = Math.Floor(ReaderVO.PagePosition + 1).ToString();

                if (ReaderVO.PageName == pageName)
                {
                    return string.Concat("/ ", ReaderVO.PageCount);
                }
                else
                {
                    return string.Concat("(", Math.Floor(ReaderVO.PagePosition + 1), "/", ReaderVO.PageCount, ")");
                }
            }
        }
    }
}
