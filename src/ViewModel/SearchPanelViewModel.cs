/*
 * Drives the search panel of the reading view, sending SearchText with a direction to the main
 * reader data proxy. The proxy's result becomes a popup message with its own margin for each case,
 * and HideAlert clears the popup. Search returns 0 when the text is empty, 1 when the end was
 * reached, 2 when nothing matched and -1 otherwise.
 */
using DE.LocalResources;
using DE.Model;
using DE.Model.VO;
using System.Windows;
namespace DE.ViewModel
{
    public class SearchPanelViewModel : ViewModelBase
    {
        protected ReaderDataProxy _readerDataProxy;

        /// <summary>
        /// The reach-end popup sits 100 further left than the no-match popup; NormalMargin goes
        /// with an empty popup text.
        /// </summary>
        protected static readonly Thickness NoMatchFoundBorderMargin = new Thickness(0, 10, 5, -45);
        protected static readonly Thickness ReachEndBorderMargin = new Thickness(-100, 10, 5, -45);
        protected static readonly Thickness NormalMargin = new Thickness(0);

        protected Thickness _popUpBorderMargin = NormalMargin;
        protected string _popUpText = "";
        protected bool _popUpFocusable = false;
        protected string _searchText = "";

        public SearchPanelViewModel()
        {
            // The proxy is taken from the shared MainDataProxy once, at construction, and ReaderVO
            // reads through it.
            _readerDataProxy = MainDataProxy.Instance.MainReaderDataProxy;
            // The field already holds NormalMargin, so this assignment raises no notification.
            PopUpBorderMargin = NormalMargin;
        }


        /***ReaderVO***/
        public ReaderVO ReaderVO
        {
            get { return _readerDataProxy.ReaderVO; }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
        }

        /// <summary>
        /// 当前搜索到的页位置搜索
        /// </summary>
        /// <param name="isForward">true:向前搜索; false:向后搜索</param>
        public int Search(bool isForward)
        {
            if (!IsSearchEnabled)
            {
                return 0;
            }

            int searchResult = _readerDataProxy.Search(SearchText, isForward);
            // A proxy result of 0 maps to 1 and -1 maps to 2. Any other result, such as 3, returns
            // -1 and leaves the popup unchanged.
            if (searchResult == 0)
            {//已经到达搜索结尾
                PopUpBorderMargin = ReachEndBorderMargin;
                PopUpText = ReadingViewRes.STR_REACHEND_SEARCH;
                return 1;
            }
            else if (searchResult == -1)
            {//没有搜索字符
                PopUpBorderMargin = NoMatchFoundBorderMargin;
                PopUpText = ReadingViewRes.STR_NOMATCHFOUND_SEARCH;
                return 2;
            }

            return -1;
        }

        public void HideAlert()
        {
            PopUpText = string.Empty;
            PopUpBorderMargin = NormalMargin;
        }

        /***SearchText***/
        public bool IsSearchEnabled
        {
            // Any non-empty text, including spaces only, enables search.
            get { return !(SearchText.Length == 0); }
        }
        public Thickness PopUpBorderMargin
        {
            get { return _popUpBorderMargin; }
            set
            {
                if (_popUpBorderMargin == value)
                {
                    return;
                }
                _popUpBorderMargin = value;
                OnPropertyChanged("PopUpBorderMargin");
            }
        }
        public string PopUpText
        {
            get { return _popUpText; }
            set
            {
                if (_popUpText == value)
                {
                    return;
                }
                _popUpText = value;
                OnPropertyChanged("PopUpText");
            }
        }
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText == value)
                {
                    return;
                }
                _searchText = value;
                OnPropertyChanged("SearchText");
                // IsSearchEnabled is derived from SearchText, so it is announced along with it.
                OnPropertyChanged("IsSearchEnabled");
            }
        }
    }
}
