/*
 * Overlays a given user control on an adorned element as the adorner's only visual child. WPF
 * layout measures the control to size the adorner, then places it at the given item width
 * horizontally and centred vertically against the element.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;

namespace DE.ViewModel
{
    internal class ListOptionsAdorner : Adorner
    {
        public UserControl _listOptions;
        private double _itemWidth;
        private VisualCollection visualChildren;
        private UIElement _adornedElement;

        public ListOptionsAdorner(UIElement adornedElement, UserControl listOptions, double itemWidth) :
            base(adornedElement)
        {
            this.visualChildren = new VisualCollection(this);
            this._listOptions = listOptions;
            // At 0.9 opacity, the adorned element shows slightly through the overlay.
            this._listOptions.Opacity = 0.9;
            this._itemWidth = itemWidth;
            this._adornedElement = adornedElement;

            // Adding the control to visualChildren puts it in the adorner's visual tree.
            // VisualChildrenCount and GetVisualChild expose it for rendering and hit testing.
            visualChildren.Add(_listOptions);
            this.IsHitTestVisible = true;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _listOptions.Measure(constraint);
            return _listOptions.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double width = this.DesiredSize.Width;
            double height = this.DesiredSize.Height;

            // The y value centres the overlay. For example, an element 40 high with a 20-high
            // overlay gives y = (40 - 20) / 2 = 10. A taller overlay gets a negative y and extends
            // above the element.
            this._listOptions.Arrange(new Rect(_itemWidth, (_adornedElement.DesiredSize.Height - height) / 2, width, height));

            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return visualChildren.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }
    }
}
