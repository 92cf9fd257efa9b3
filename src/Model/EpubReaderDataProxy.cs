using System.ComponentModel;
using System.Windows;

namespace DE.Model
{
    /// <summary>
    /// Reader proxy for reflowable books. The engine lays the text out to the viewport, so the
    /// whole reader area becomes the viewport, and a new viewport, text size or page-number
    /// setting reflows the book: the page data is read again and the screen is repainted.
    /// IsMonitorActive gates Reader_OnPropertyChanged as in the base class.
    /// </summary>
    public class EpubReaderDataProxy : ReaderDataProxy
    {
        /// <summary>
        /// Only the assignment is monitored; its handler asks the view for the new viewport.
        /// </summary>
        public override void SetReaderSize(Size newSize)
        {
            IsMonitorActive = true;
            ReaderVO.ReaderSize = newSize;
            IsMonitorActive = false;
        }

        public override void SetFontSize(uint fontSize)
        {
            IsMonitorActive = true;
            ReaderVO.FontSize = fontSize;
            IsMonitorActive = false;
        }

        public override void ShowPageNumbers(bool enableDisplay)
        {
            IsMonitorActive = true;
            ReaderVO.PageNumberVisible = enableDisplay;
            IsMonitorActive = false;
        }

        protected override void Reader_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Reader_OnPropertyChanged(sender, e);

            if (!IsMonitorActive)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "ReaderSize":
                    RequestUpdateViewPort();
                    break;

                case "ViewPort":
                    // The view rebuilds its paint buffer at the new viewport size before the
                    // repaint that Reflow requests.
                    DispatchReaderBufferChangedEvent();
                    Reflow();
                    break;

                case "FontSize":
                case "PageNumberVisible":
                    Reflow();
                    break;

                case "ScreenPosition":
                    UpdateCurrentPageBookmarkAndCurrentScreenAnnotation();
                    DispatchScreenPositionChangedEvent();
                    break;
            }
        }

        /// <summary>
        /// The text moves to other screens after a reflow, so the position, page name and screen
        /// range are read again, the whole viewport is repainted, and the content change is
        /// announced once the reflows have settled.
        /// </summary>
        private void Reflow()
        {
            UpdatePageData();
            RequestRepaint(new Int32Rect(0, 0, (int)ReaderVO.ViewPort.Width, (int)ReaderVO.ViewPort.Height));
            DelayedContentChanged();
        }
    }
}
