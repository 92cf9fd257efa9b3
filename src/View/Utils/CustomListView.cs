/*
 * Extends the WPF ListView so it raises an event whenever its vertical scroll bar appears or
 * disappears. The inner ScrollViewer is found in the visual tree the first time the ScrollViewer
 * property is read. That first read also subscribes to its ScrollChanged event and records the
 * starting visibility. Nothing is tracked until that property has been read at least once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace DE.View.Utils
{
    public class CustomListView : ListView
    {
        /// <summary>
        /// Occurs when vertical scroll visibility changed.
        /// </summary>
        public event EventHandler VerticalScrollVisibleChanged;

        /// <summary>
        /// Last visibility seen, so the event fires only on a change and not on every scroll.
        /// </summary>
        private bool _isVerticalScrollVisible;

        public bool IsVerticalScrollVisible {
            get { return ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible; }
        }

        public double ScrollViewerWidth {
            get { return ScrollViewer.ActualWidth; }
        }

        public double ContentWidth {
            get {
                return 0;
            }
        }

        private ScrollViewer _scrollViewer;

        public ScrollViewer ScrollViewer {
            get {
                if (_scrollViewer == null) {
                    // If nothing is found yet, the field stays null and the search runs again on
                    // the next access.
                    _scrollViewer = ViewUtils.FindVisualChild<ScrollViewer>(this);
                    if (_scrollViewer != null) {
                        _scrollViewer.ScrollChanged += ScrollViewer_OnScrollChanged;

                        _isVerticalScrollVisible = IsVerticalScrollVisible;
                    }
                }

                return _scrollViewer;
            }
        }

        private void ScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e) {
            if (_isVerticalScrollVisible != IsVerticalScrollVisible) {
                _isVerticalScrollVisible = IsVerticalScrollVisible;
                if (VerticalScrollVisibleChanged != null) {
                    VerticalScrollVisibleChanged(this, null);
                }
            }
        }
    }
}
