using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DE.ViewModel
{
    /// <summary>
    /// Draws a small arrow at the right end of the sorted column header: pointing up for an
    /// ascending sort, down for a descending one.
    /// </summary>
    public class SortAdorner : Adorner
    {
        private const double ARROW_WIDTH = 7;
        private const double ARROW_HEIGHT = 4;
        private const double ARROW_RIGHT_MARGIN = 5;

        private static readonly Geometry _ascGeometry = Geometry.Parse("M 0,4 L 3.5,0 L 7,4 Z");
        private static readonly Geometry _descGeometry = Geometry.Parse("M 0,0 L 3.5,4 L 7,0 Z");

        private readonly ListSortDirection _direction;

        public SortAdorner(UIElement element, ListSortDirection direction)
            : base(element)
        {
            _direction = direction;
            IsHitTestVisible = false;
        }

        public ListSortDirection Direction
        {
            get { return _direction; }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // A header too narrow to hold the arrow beside its text gets none.
            Size size = AdornedElement.RenderSize;
            if (size.Width < ARROW_WIDTH + 2 * ARROW_RIGHT_MARGIN)
                return;

            drawingContext.PushTransform(new TranslateTransform(size.Width - ARROW_WIDTH - ARROW_RIGHT_MARGIN, (size.Height - ARROW_HEIGHT) / 2));
            drawingContext.DrawGeometry(SystemColors.ControlTextBrush, null, _direction == ListSortDirection.Ascending ? _ascGeometry : _descGeometry);
            drawingContext.Pop();
        }
    }
}
