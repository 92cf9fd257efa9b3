/*
 * Drag-and-drop adorner that overrides three change handlers: the drop state picks an indicator
 * icon, the book count sets a text, and a flag shows or hides the count's background. Each handler
 * casts d to this type and updates that instance's named parts.
 */
using DE.Model;
using System.Windows;
using System.Windows.Controls;

namespace DE.View
{
    public partial class ImageDragDropAdorner : DragDropAdornerBase
    {

        public ImageDragDropAdorner()
            : base()
        {
            InitializeComponent();
        }

        public override void StateChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageDragDropAdorner control = (ImageDragDropAdorner)d;
            // Icons are looked up by key in MainWindow resources and the stored Image's Source is
            // reused; any other DropState leaves the indicator unchanged.
            switch ((DropState)e.NewValue)
            {
                case DropState.CanDrop:
                    control.indicator.Source = (MainWindow.Instance.Resources["dropIcon"] as Image).Source;
                    break;
                case DropState.CannotDrop:
                    control.indicator.Source = (MainWindow.Instance.Resources["noDropIcon"] as Image).Source;
                    break;
            }
        }

        public override void BookCountChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageDragDropAdorner control = (ImageDragDropAdorner)d;
            control.bookCount.Text = (string)e.NewValue;
        }

        public override void BookCountVisibilityChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageDragDropAdorner control = (ImageDragDropAdorner)d;
            // Hidden rather than Collapsed keeps the badge's layout space.
            if ((bool)e.NewValue == false)
                control.bookCountBg.Visibility = Visibility.Hidden;
            else
                control.bookCountBg.Visibility = Visibility.Visible;
        }
    }
}
