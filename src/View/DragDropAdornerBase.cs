using System.Windows;
using System.Windows.Controls;

namespace DE.View
{
    /// <summary>
    /// Base of the control that follows the cursor while books are dragged. DragDropHelper sets
    /// the properties below; a derived control shows each change through the matching handler.
    /// </summary>
    public abstract class DragDropAdornerBase : UserControl
    {
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(DropState), typeof(DragDropAdornerBase), new PropertyMetadata(OnStateChanged));

        public static readonly DependencyProperty BookCountProperty =
            DependencyProperty.Register("BookCount", typeof(string), typeof(DragDropAdornerBase), new PropertyMetadata(OnBookCountChanged));

        public static readonly DependencyProperty BookCountVisibilityProperty =
            DependencyProperty.Register("BookCountVisibility", typeof(bool), typeof(DragDropAdornerBase), new PropertyMetadata(true, OnBookCountVisibilityChanged));

        /// <summary>
        /// Whether the spot under the cursor takes the drop.
        /// </summary>
        public DropState State
        {
            get { return (DropState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Number of dragged books, as shown on the badge.
        /// </summary>
        public string BookCount
        {
            get { return (string)GetValue(BookCountProperty); }
            set { SetValue(BookCountProperty, value); }
        }

        /// <summary>
        /// Whether the book count badge is shown. It starts true, as the badge starts visible.
        /// </summary>
        public bool BookCountVisibility
        {
            get { return (bool)GetValue(BookCountVisibilityProperty); }
            set { SetValue(BookCountVisibilityProperty, value); }
        }

        public abstract void StateChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e);

        public abstract void BookCountChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e);

        public abstract void BookCountVisibilityChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e);

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DragDropAdornerBase)d).StateChangedHandler(d, e);
        }

        private static void OnBookCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DragDropAdornerBase)d).BookCountChangedHandler(d, e);
        }

        private static void OnBookCountVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DragDropAdornerBase)d).BookCountVisibilityChangedHandler(d, e);
        }
    }
}
