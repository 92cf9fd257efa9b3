using DE.Model.VO;

namespace DE.ViewModel
{
    /// <summary>
    /// One entry of the link list: a link range of the current page and the text it covers.
    /// </summary>
    public class LinkItemViewModel : ViewModelBase
    {
        public LinkItemViewModel(RangeVO range, string text)
        {
            Range = range;
            Text = text;
        }

        public RangeVO Range { get; private set; }

        public string Text { get; private set; }
    }
}
