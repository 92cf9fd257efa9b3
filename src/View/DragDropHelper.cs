using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DE.ViewModel;
using DE.Model.Events;

namespace DE.View
{
    /// <summary>
    /// Drags the selected books of a list with the mouse. A drag starts from a press on a selected
    /// item of a list marked IsDragSource. While the button is held an ImageDragDropAdorner follows
    /// the cursor on the main window's adorner canvas and shows whether an item of a list marked
    /// IsDropTarget is under it. On release ItemDropped reports the books and the mouse event; its
    /// handler decides where they landed.
    /// </summary>
    public class DragDropHelper
    {
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDropHelper), new UIPropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDropHelper), new UIPropertyMetadata(false, OnIsDropTargetChanged));

        private static DragDropHelper _instance;

        private readonly List<ItemsControl> _dropTargets = new List<ItemsControl>();
        private ListBox _dragSource;
        private Point _startPoint;
        private Dictionary<BookViewModel, string> _content;
        private DragDropAdornerBase _adorner;

        /// <summary>
        /// Raised when the mouse button is released during a drag. Content is a
        /// Dictionary&lt;BookViewModel, string&gt; of the dragged books and their titles.
        /// </summary>
        public static event EventHandler<DragDropEventArgs> ItemDropped;

        public static DragDropHelper Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new DragDropHelper();
                return _instance;
            }
        }

        #region attached properties
        public static bool GetIsDragSource(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDropTargetProperty, value);
        }

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBox source = (ListBox)d;
            if ((bool)e.NewValue)
            {
                source.PreviewMouseLeftButtonDown += Instance.DragSource_PreviewMouseLeftButtonDown;
                source.PreviewMouseMove += Instance.DragSource_PreviewMouseMove;
                source.PreviewMouseLeftButtonUp += Instance.DragSource_PreviewMouseLeftButtonUp;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                Instance._dropTargets.Add((ItemsControl)d);
        }
        #endregion

        public bool HasAdorner()
        {
            return _adorner != null;
        }

        /// <summary>
        /// Ends the drag without a drop: the adorner goes and the mouse is released. The drag does
        /// not start again until the button is pressed anew.
        /// </summary>
        public void RemoveAdorner()
        {
            MainWindow.Instance.adornerLayer.Children.Remove(_adorner);
            _adorner = null;
            _content = null;
            ListBox source = _dragSource;
            _dragSource = null;
            source.ReleaseMouseCapture();
        }

        /// <summary>
        /// A press elsewhere than on a selected item (an unselected row, a header, a scroll bar)
        /// keeps its usual meaning and starts no drag.
        /// </summary>
        private void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox source = (ListBox)sender;
            ListBoxItem item = ItemsControl.ContainerFromElement(source, (DependencyObject)e.OriginalSource) as ListBoxItem;
            if (item != null && item.IsSelected)
            {
                _dragSource = source;
                _startPoint = e.GetPosition(source);
            }
            else
            {
                _dragSource = null;
            }
        }

        private void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragSource == null || e.LeftButton != MouseButtonState.Pressed)
                return;

            if (_adorner == null)
            {
                Vector moved = e.GetPosition(_dragSource) - _startPoint;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                StartDrag();
            }

            Point position = e.GetPosition(MainWindow.Instance.adornerLayer);
            Canvas.SetLeft(_adorner, position.X);
            Canvas.SetTop(_adorner, position.Y);
            _adorner.State = IsOverDropTarget(e) ? DropState.CanDrop : DropState.CannotDrop;
            e.Handled = true;
        }

        /// <summary>
        /// Handled, so the item under the cursor does not change the selection on release.
        /// </summary>
        private void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_adorner != null)
            {
                Dictionary<BookViewModel, string> content = _content;
                RemoveAdorner();
                e.Handled = true;
                if (ItemDropped != null)
                    ItemDropped(sender, new DragDropEventArgs(e, content));
            }
            _dragSource = null;
        }

        /// <summary>
        /// Takes the selected books, shows the adorner with their count and captures the mouse so
        /// the release is seen wherever it happens.
        /// </summary>
        private void StartDrag()
        {
            _content = new Dictionary<BookViewModel, string>();
            foreach (BookViewModel bvm in _dragSource.SelectedItems)
            {
                _content.Add(bvm, bvm.Title);
            }

            _adorner = new ImageDragDropAdorner();
            _adorner.BookCount = _content.Count.ToString();
            _adorner.BookCountVisibility = _content.Count > 1;
            MainWindow.Instance.adornerLayer.Children.Add(_adorner);
            _dragSource.CaptureMouse();
        }

        /// <summary>
        /// True when the cursor is over an item (not the empty space) of a drop target list.
        /// </summary>
        private bool IsOverDropTarget(MouseEventArgs e)
        {
            foreach (ItemsControl target in _dropTargets)
            {
                DependencyObject element = target.InputHitTest(e.GetPosition(target)) as DependencyObject;
                if (element != null && ItemsControl.ContainerFromElement(target, element) != null)
                    return true;
            }
            return false;
        }
    }
}
