/*
 * Lists the link items of the reader's current page by their text and exposes the selection. Init
 * refreshes the page's link ranges, walks each range with a content iterator to settle its end and
 * read its text, binds the results, then selects and focuses the first row.
 */
using DE.Model;
using DE.Model.Utils;
using DE.Model.VO;
using DE.View.Automation;
using DE.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace DE.View.Utils
{
    public partial class LinkList : UserControl
    {
        ObservableCollection<LinkItemViewModel> _linkItemList = new ObservableCollection<LinkItemViewModel>();
        /// <summary>
        /// Taken once from the MainDataProxy singleton when the control is created.
        /// </summary>
        ReaderDataProxy _readerDataProxy = MainDataProxy.Instance.MainReaderDataProxy;

        public LinkList()
        {
            InitializeComponent();
        }

        public void Init()
        {
            UpdateLinkList();
            list.SelectedIndex = 0;
            list.Focus();
            list.FocusVisualStyle = null;
        }

        private void UpdateLinkList()
        {
            _readerDataProxy.ReaderVO.UpdateCurrentPageLinkItemList();
            _linkItemList.Clear();
            foreach (RangeVO range in _readerDataProxy.ReaderVO.CurrentPageLinkItemList)
            {
                // From the range start, the iterator steps forward until comparing the range end
                // with the current position stops giving 1; the position reached becomes the range
                // end.
                int compRet = -2;
                IntPtr ci = RMSDK_API.reader_getContentIterator(_readerDataProxy.ReaderVO.Handle, range.StartLocation);
                IntPtr currentPos = RMSDK_API.ci_getCurrentPosition(ci);
                do
                {
                    RMSDK_API.location_release(currentPos);
                    RMSDK_API.ci_moveNext(ci);
                    currentPos = RMSDK_API.ci_getCurrentPosition(ci);
                    RMSDK_API.location_compare(range.EndLocation, currentPos, ref compRet);

                } while (compRet == 1);
                range.EndLocation = currentPos;

                // Reads the text between the start and the adjusted end through a buffer callback.
                string s = ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
                    RMSDK_API.reader_getRangeText(_readerDataProxy.ReaderVO.Handle, range.StartLocation, range.EndLocation, buffer, ref size));
                // Line breaks are dropped and tabs become spaces, so a tab, "See", a newline and
                // "more " ends up as "Seemore" after trimming.
                s = s.Replace("\n", "").Replace("\t", " ").Trim();
                RMSDK_API.location_release(currentPos);
                RMSDK_API.ci_release(ci);
                _linkItemList.Add(new LinkItemViewModel(range, s));
            }
            // The same collection is cleared and refilled on each refresh.
            list.ItemsSource = _linkItemList;
        }

        public LinkItemViewModel SelectedItem
        {
            get
            {
                return list.SelectedItem as LinkItemViewModel;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return list.SelectedIndex;
            }
        }

        public ObservableCollection<LinkItemViewModel> ItemsSource
        {
            get
            {
                return list.ItemsSource as ObservableCollection<LinkItemViewModel>;
            }
        }
    }

    /// <summary>
    /// Returning LinkListGridViewAutomationPeer gives automation clients a custom peer for a
    /// ListView using this view.
    /// </summary>
    public class LinkListGridView : GridView
    {
        protected override IViewAutomationPeer GetAutomationPeer(ListView parent)
        {
            return new LinkListGridViewAutomationPeer(this, parent);
        }
    }
}
