/*
 * Shows a floating note panel for each visible annotation on the current screen, places it
 * relative to its highlighted text, and lets the user drag and resize it. When the reader reports
 * a new on-screen annotation list, the panel container updates a local copy, which hooks or
 * unhooks each annotation's change notifications; "IsVisible" changes then show or hide panels and
 * "Status" changes reorder them or start editing. Panel controls are reused through a queue-based
 * pool, and one view model per annotation is kept in a dictionary-backed map. Mouse events on the
 * content area move or resize the panel being operated on, and mouse-up writes the result back to
 * the annotation as a size and an offset from the highlight centre. The ContentArea property must
 * be set before rollover, tooltip or positioning code runs, because those paths read it without a
 * null check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using DE.Model;
using DE.Model.Events;
using DE.Model.VO;
using DE.Model.Utils;
using DE.ViewModel;

namespace DE.View.Utils
{
    /// <summary>
    /// Canvas whose NotePanel children are drawn in child order, so the last child appears on top;
    /// bringToFront relies on this.
    /// </summary>
    public class NotePanelContainer : Canvas, IDisposable
    {
        /// <summary>
        /// Holds one view model per annotation, so a panel that is hidden and shown again reuses
        /// the same view model.
        /// </summary>
        private NotePanelMap notePanelMap = new NotePanelMap();
        /// <summary>
        /// Panels removed by HideNotePanel go back here and are handed out again by ShowNotePanel.
        /// </summary>
        private NotePanelPool notePanelPool = new NotePanelPool();
        private ContentArea _contentArea;
        /// <summary>
        /// Local copy of ReaderVO.CurrentScreenAnnotationList; an annotation's PropertyChanged is
        /// hooked exactly while it is in this list, through the CollectionChanged handler.
        /// </summary>
        private ObservableCollection<AnnotationVO> currentScreenAnnotationList = new ObservableCollection<AnnotationVO>();
        /// <summary>
        /// The activated annotation holds focus or editing; the temporarily activated one is only
        /// hovered, either over its highlight or over its panel.
        /// </summary>
        private AnnotationVO _currentActivatedAnnotation = null;
        private AnnotationVO _tmpActivatedAnnotation = null;
        /// <summary>
        /// Snapshots taken when a move or resize starts; ContentArea_MouseMove adds the mouse delta
        /// to them rather than accumulating per-move steps.
        /// </summary>
        private Size OriginalSize;
        private Point OriginalPosition;
        private Point OriginalMousePosition;
        /// <summary>
        /// One-shot delay used after activation to move keyboard focus into the activated panel's
        /// text box.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// View model of the panel being moved or resized; it is set on StartMove or StartResize
        /// and cleared on mouse-up.
        /// </summary>
        private NotePanelViewModel OpeatingNotePanelViewModel = null;

        /// <summary>
        /// The new value is stored before the old annotation is deactivated, so anything reacting
        /// to that deactivation already sees the new activated annotation; assigning the current
        /// value does nothing.
        /// </summary>
        private AnnotationVO ActivatedAnnotation { 
            get { return _currentActivatedAnnotation; }
            set {
                if(ActivatedAnnotation != value)
                {
                    AnnotationVO tmp = ActivatedAnnotation;
                    _currentActivatedAnnotation = value;
                    if (tmp != null) tmp.DeActivate();
                }
            }
        }

        /// <summary>
        /// Null when nothing is activated or the activated annotation has no view model in the map
        /// yet.
        /// </summary>
        private NotePanelViewModel ActivatedNotePanelViewModel
        {
            get
            {
                if (ActivatedAnnotation != null && notePanelMap.IsNotePanelViewModelExist(ActivatedAnnotation))
                    return notePanelMap.GetNotePanelViewModel(ActivatedAnnotation);
                else
                    return null;
            }
        }

        /// <summary>
        /// Unlike ActivatedAnnotation there is no equality check: assigning the same annotation
        /// calls TmpDeactivate and then TmpActivate on it again.
        /// </summary>
        private AnnotationVO TmpActivatedAnnotation
        {
            get { return _tmpActivatedAnnotation; }
            set { 
                if(_tmpActivatedAnnotation != null) _tmpActivatedAnnotation.TmpDeactivate();
                if(value != null) value.TmpActivate();
                _tmpActivatedAnnotation = value;
            }
        }

        /// <summary>
        /// Both the preview and the final content-changed events go to the same handler, so panels
        /// are repositioned before and after the reader content changes. The timer is only
        /// configured here and started later by UpdateStatus.
        /// </summary>
        public NotePanelContainer()
            : base()
        {          
            this.ReaderVO.PropertyChanged += new PropertyChangedEventHandler(ReaderVO_OnPropertyChanged);
            MainDataProxy.Instance.MainReaderDataProxy.PreviewReaderContentChanged += new EventHandler(Reader_OnPreviewContentChanged);
            MainDataProxy.Instance.MainReaderDataProxy.ReaderContentChanged += new EventHandler(Reader_OnPreviewContentChanged);
            MainDataProxy.Instance.MainReaderDataProxy.HighlightRollovered += new EventHandler<HighLightEventArgs>(Reader_OnHighlightRollovered);

            this.currentScreenAnnotationList.CollectionChanged += new NotifyCollectionChangedEventHandler(currentScreenAnnotationList_CollectionChanged);

            // 50 milliseconds.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            _timer.Tick += new EventHandler(Timer_Tick);
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates compare equal by
        /// target and method. Setting ContentArea to null removes the mouse handlers from the
        /// current content area.
        /// </summary>
        public void Dispose()
        {
            _timer.Stop();
            _timer.Tick -= new EventHandler(Timer_Tick);
            this.ReaderVO.PropertyChanged -= new PropertyChangedEventHandler(ReaderVO_OnPropertyChanged);
            MainDataProxy.Instance.MainReaderDataProxy.PreviewReaderContentChanged -= new EventHandler(Reader_OnPreviewContentChanged);
            MainDataProxy.Instance.MainReaderDataProxy.ReaderContentChanged -= new EventHandler(Reader_OnPreviewContentChanged);
            MainDataProxy.Instance.MainReaderDataProxy.HighlightRollovered -= new EventHandler<HighLightEventArgs>(Reader_OnHighlightRollovered);
            currentScreenAnnotationList.CollectionChanged -= new NotifyCollectionChangedEventHandler(currentScreenAnnotationList_CollectionChanged);
            this.ContentArea = null;
        }

        /// <summary>
        /// Only Add and Remove actions hook or unhook annotations; other collection actions change
        /// no subscriptions.
        /// </summary>
        void currentScreenAnnotationList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
                foreach (Object item in e.NewItems)
                {
                    AnnotationVO annotation = (AnnotationVO)item;
                    annotation.PropertyChanged += new PropertyChangedEventHandler(Annotation_OnPropertyChanged);
                }
            if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (Object item in e.OldItems)
                {
                    AnnotationVO annotation = (AnnotationVO)item;
                    annotation.PropertyChanged -= new PropertyChangedEventHandler(Annotation_OnPropertyChanged);
                }
        }

        /// <summary>
        /// Only the "Status" and "IsVisible" properties affect panels; every other property change
        /// is ignored.
        /// </summary>
        private void Annotation_OnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Status":
                    UpdateStatus(sender as AnnotationVO);
                    break;
                case "IsVisible":
                    UpdateVisibility(sender as AnnotationVO);
                    break;
                default:
                    break;
            }
        }

        private void UpdateVisibility(AnnotationVO annotation)
        {
            if (annotation != null)
            {
                if (annotation.IsVisible)
                    ShowNotePanel(annotation);
                else
                    HideNotePanel(annotation);
            }
        }

        /// <summary>
        /// Each status drives a different reaction. IDLE brings the activated annotation's panel to
        /// the front rather than the sender's, so the focused panel returns on top when a hover
        /// ends. TMPACTIVATE raises the hovered annotation's panel. ACTIVATE records the sender as
        /// the activated annotation, which deactivates the previous one.
        /// </summary>
        private void UpdateStatus(AnnotationVO annotation)
        {
            if (annotation != null)
            {
                switch (annotation.Status)
                {
                    case NOTEPANEL_STATUS.IDLE:
                        bringToFront(notePanelMap.GetNotePanel(ActivatedAnnotation));
                        break;
                    case NOTEPANEL_STATUS.TMPACTIVATE:
                        bringToFront(notePanelMap.GetNotePanel(annotation));
                        break;
                    case NOTEPANEL_STATUS.ACTIVATE:
                        ActivatedAnnotation = annotation;
                        // NotePanel_StartEdit sets IsNoteEditing just before calling Activate. The
                        // flag is consumed here, and focus is moved 50 ms later by Timer_Tick.
                        if (annotation.IsNoteEditing)
                        {
                            annotation.IsNoteEditing = false;
                            _timer.Start();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The annotation is found by hit-testing the current mouse position in the content
        /// renderer's coordinates. When several annotations overlap, the last one in the returned
        /// list is used.
        /// </summary>
        private AnnotationVO getHighlightAnnotation(HIGHLIGHT_TYPE highlightType, int highlightIndex)
        {
            List<AnnotationVO> annotationList = null;
            Point mousePosition = Mouse.GetPosition(_contentArea.ContentRenderer);
            annotationList = MainDataProxy.Instance.MainReaderDataProxy.GetAnnotationListByCoordinate(mousePosition);
            if (annotationList != null && annotationList.Count > 0)
            {
                return annotationList[annotationList.Count - 1];
            }
            else
                return null;
        }

        /// <summary>
        /// HT_NONE clears the hover state and the tooltip only if something was hovered. Otherwise
        /// the hover state and tooltip are updated only when the annotation under the mouse differs
        /// from the one already hovered, so repeated rollover events over the same highlight do
        /// nothing.
        /// </summary>
        private void Reader_OnHighlightRollovered(object sender, HighLightEventArgs e)
        {
            if (e.highlightType == HIGHLIGHT_TYPE.HT_NONE)
            {
                if (TmpActivatedAnnotation != null)
                {
                    TmpActivatedAnnotation = null;
                    hideAnnotationTooltip();
                }
            }
            else
            {
                AnnotationVO annotation = getHighlightAnnotation(e.highlightType, e.highlightIndex);
                if (TmpActivatedAnnotation != annotation)
                {
                    TmpActivatedAnnotation = annotation;
                    if (annotation != null)
                    {

                        // The tooltip appears only when the annotation's panel is hidden and its
                        // notes contain more than whitespace, so an open panel is not doubled by a
                        // tooltip.
                        if (!annotation.IsVisible && annotation.Notes != null && !annotation.Notes.Trim().Equals(string.Empty))
                        {
                            showAnnotationTooltip(annotation);
                        }
                        else
                        {
                            hideAnnotationTooltip();
                        }
                    }
                    else
                    {
                        hideAnnotationTooltip();

                    }
                }
            }
        }

        /// <summary>
        /// Closing before opening makes the popup open again even if it was already showing, so it
        /// is placed afresh for the new annotation.
        /// </summary>
        private void showAnnotationTooltip(AnnotationVO annotation)
        {
            _contentArea.gridPopupTitle.Text = annotation.Title;
            _contentArea.gridPopupText.Text = annotation.Notes;
            _contentArea.tooltipPopup.IsOpen = false;
            _contentArea.tooltipPopup.IsOpen = true;
        }

        /// <summary>
        /// Only the note text is cleared; the title is overwritten the next time the tooltip is
        /// shown.
        /// </summary>
        private void hideAnnotationTooltip()
        {
            _contentArea.tooltipPopup.IsOpen = false;
            _contentArea.gridPopupText.Text = null;
        }

        /// <summary>
        /// Write-only property: the mouse handlers move from the old content area to the new one,
        /// and null just detaches them.
        /// </summary>
        public ContentArea ContentArea { 
            set {
                if (_contentArea != null)
                {
                    _contentArea.MouseMove -= new MouseEventHandler(ContentArea_MouseMove);
                    _contentArea.MouseDown -= new MouseButtonEventHandler(ContentArea_MouseDown);
                    _contentArea.MouseUp -= new MouseButtonEventHandler(ContentArea_MouseUp);
                }

                if (value != null)
                {
                    value.MouseMove += new MouseEventHandler(ContentArea_MouseMove);
                    value.MouseDown += new MouseButtonEventHandler(ContentArea_MouseDown);
                    value.MouseUp += new MouseButtonEventHandler(ContentArea_MouseUp);
                }
                
                _contentArea = value;
            }
        }

        /// <summary>
        /// Highlight boxes move when the reader content changes, so visible panels are resized and
        /// repositioned from their annotations' stored values.
        /// </summary>
        private void Reader_OnPreviewContentChanged(object sender, EventArgs e)
        {
            refreshNotePanelSizeAndPosition();
        }

        /// <summary>
        /// Makes sure a view model exists, then builds a panel only if the view model has none, so
        /// calling this for an already shown annotation just returns its existing panel.
        /// </summary>
        public NotePanel ShowNotePanel(AnnotationVO annotation)
        {
            CreateNotePanelViewModel(annotation);
            NotePanelViewModel notePanelViewModel = notePanelMap.GetNotePanelViewModel(annotation);
            if (notePanelViewModel.NotePanel == null)
            {
                // ShowNotePanel is reached from IsVisible's change notification, so IsVisible is
                // already true here and setting it raises no second notification.
                annotation.IsVisible = true;
                NotePanel np = notePanelPool.GetNotePanel();
                np.ViewModel = notePanelViewModel;
                // Size is applied before position because the initial placement and the clamping
                // in setNotePanelScreenPosition use the panel's width and height.
                setNotePanelSize(notePanelViewModel);
                setNotePanelScreenPosition(notePanelViewModel);


                InitNotePanel(np);
                this.Children.Add(np);
            }

            return notePanelViewModel.NotePanel;
        }

        /// <summary>
        /// Does nothing when the annotation has no panel. Handlers are removed in DisposeNotePanel
        /// before pooling, so the next InitNotePanel on the reused panel does not attach them
        /// twice.
        /// </summary>
        private void HideNotePanel(AnnotationVO annotation)
        {

            NotePanel np = notePanelMap.GetNotePanel(annotation);
            if (np == null) return;
            np.ViewModel = null;
            DisposeNotePanel(np);
            this.Children.Remove(np);
            notePanelPool.RestoreNotePanel(np);
        }

        /// <summary>
        /// Syncs the local list with the reader's list. Annotations no longer on screen lose their
        /// panels, and new ones are added and hooked.
        /// </summary>
        private void UpdateCurrentScreenAnnotationList()
        {
            //Remove
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                // Children are walked backwards because hiding a panel removes it from Children
                // during the loop.
                NotePanel np = this.Children[i] as NotePanel;
                if (np != null && !ReaderVO.CurrentScreenAnnotationList.Contains(np.ViewModel.AnnotationVO))
                {
                    AnnotationVO annotaion = np.ViewModel.AnnotationVO;
                    // A panel with blank notes is deactivated and made invisible, which hides it
                    // through the IsVisible notification. A panel with notes is hidden directly,
                    // and its annotation's IsVisible is left unchanged.
                    if (annotaion.Notes == null || annotaion.Notes.Trim().Equals(string.Empty))
                    {
                        annotaion.DeActivate();
                        annotaion.IsVisible = false;
                    }
                    else
                    {
                        HideNotePanel(annotaion);
                    }

                    // Removal comes last because it unhooks PropertyChanged; done earlier, the
                    // IsVisible change above would no longer reach UpdateVisibility.
                    currentScreenAnnotationList.Remove(annotaion);
                }
            }
            //Add
            foreach(AnnotationVO annotation in ReaderVO.CurrentScreenAnnotationList)
            {
                // Adding the annotation hooks its notifications first, so any change notifications
                // raised by Flush reach this container.
                if (!currentScreenAnnotationList.Contains(annotation))
                {
                    currentScreenAnnotationList.Add(annotation);
                    annotation.Flush();
                }
            }
        }

        /// <summary>
        /// Only panels whose annotation is visible are updated; size comes from the annotation and
        /// position from the current highlight box.
        /// </summary>
        private void refreshNotePanelSizeAndPosition()
        {
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                NotePanel np = this.Children[i] as NotePanel;
                if (np.ViewModel.AnnotationVO.IsVisible)
                {
                    setNotePanelSize(np.ViewModel);
                    setNotePanelScreenPosition(np.ViewModel);
                }
            }
        }

        /// <summary>
        /// Must be paired with DisposeNotePanel; the two attach and detach the same six handlers.
        /// </summary>
        private void InitNotePanel(NotePanel notePanel)
        {
            notePanel.StartMove += new EventHandler(NotePanel_StartMove);
            notePanel.StartResize += new EventHandler(NotePanel_StartResize);
            notePanel.StartEdit += new EventHandler(NotePanel_StartEdit);
            notePanel.MouseEnter += new MouseEventHandler(NotePanel_MouseEnter);
            notePanel.MouseLeave += new MouseEventHandler(NotePanel_MouseLeave);
            notePanel.RequestClose += new EventHandler(NotePanel_RequestClose);
            notePanel.Init();
        }

        private void DisposeNotePanel(NotePanel notePanel)
        {
            notePanel.StartMove -= new EventHandler(NotePanel_StartMove);
            notePanel.StartResize -= new EventHandler(NotePanel_StartResize);
            notePanel.StartEdit -= new EventHandler(NotePanel_StartEdit);
            notePanel.MouseEnter -= new MouseEventHandler(NotePanel_MouseEnter);
            notePanel.MouseLeave -= new MouseEventHandler(NotePanel_MouseLeave);
            notePanel.RequestClose -= new EventHandler(NotePanel_RequestClose);
            notePanel.Dispose(); 
        }

        /// <summary>
        /// A dictionary Add would throw on a duplicate key, so the existence check keeps this
        /// method safe to call repeatedly and guarantees one view model per annotation.
        /// </summary>
        private void CreateNotePanelViewModel(AnnotationVO annotation)
        {
          
            
            
            if (notePanelMap.IsNotePanelViewModelExist(annotation)) return;
            NotePanelViewModel tmpVM = new NotePanelViewModel(annotation);
           
            notePanelMap.Add(annotation, tmpVM);

            
        }

        /// <summary>
        /// Stopping first makes each Start produce a single tick.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            _timer.Stop();
            if (ActivatedNotePanelViewModel != null)
            {
                ActivatedNotePanelViewModel.NotePanel.FocusIntoTextBox();
            }
        }

        /// <summary>
        /// Hovering a panel temporarily activates its annotation through the same property used for
        /// highlight rollover.
        /// </summary>
        private void NotePanel_MouseEnter(object sender, MouseEventArgs e)
        {
            NotePanel notePanel = sender as NotePanel;
            if (notePanel != null && notePanel.ViewModel != null && notePanel.ViewModel.AnnotationVO != null)
            {
                TmpActivatedAnnotation = notePanel.ViewModel.AnnotationVO;
            }
        }

        /// <summary>
        /// TmpDeactivate is called on the annotation directly, so TmpActivatedAnnotation keeps
        /// referring to it. A focused panel stays temporarily activated when the mouse leaves.
        /// </summary>
        private void NotePanel_MouseLeave(object sender, MouseEventArgs e)
        {
            NotePanel notePanel = sender as NotePanel;
            if (notePanel != null && notePanel.ViewModel != null && notePanel.ViewModel.AnnotationVO != null && !notePanel.IsFocused)
            {
                notePanel.ViewModel.AnnotationVO.TmpDeactivate();
            }
        }

        /// <summary>
        /// Removing and re-adding the panel makes it the last child, so the canvas draws it above
        /// the other panels.
        /// </summary>
        private void bringToFront(NotePanel notePanel)
        {
            if (notePanel != null)
            {
                this.Children.Remove(notePanel);
                this.Children.Add(notePanel);
            }
        }

        /// <summary>
        /// Setting IsVisible to false runs HideNotePanel through the hooked notification, which
        /// returns the panel to the pool.
        /// </summary>
        void NotePanel_RequestClose(object sender, EventArgs e)
        {
            NotePanel notePanel = sender as NotePanel;
            if (notePanel != null && notePanel.ViewModel != null && notePanel.ViewModel.AnnotationVO != null)
            {
               AnnotationVO annotation = notePanel.ViewModel.AnnotationVO;
               annotation.DeActivate();
               annotation.IsVisible = false;
            }
        }

        /// <summary>
        /// Clears both activation states; each setter deactivates whatever annotation it held.
        /// </summary>
        public void DeactivateAllAnnotations()
        {
            ActivatedAnnotation = null;
            TmpActivatedAnnotation = null;
        }

        /// <summary>
        /// Editing is ended on the previously operated panel first. The margin and the mouse
        /// position, both in canvas coordinates, are the reference for ContentArea_MouseMove.
        /// </summary>
        private void NotePanel_StartMove(object sender, EventArgs e)
        {
            NotePanel notePanel = sender as NotePanel;
            if(OpeatingNotePanelViewModel != null && OpeatingNotePanelViewModel.IsNotePanelEditing)
                OpeatingNotePanelViewModel.IsNotePanelEditing = false;
            notePanel.ViewModel.isMoving = true;
            OpeatingNotePanelViewModel = notePanel.ViewModel;
            OriginalPosition.X = notePanel.Margin.Left;
            OriginalPosition.Y = notePanel.Margin.Top;
            OriginalMousePosition = Mouse.GetPosition(this);
        }

        /// <summary>
        /// Uses the rendered size as the starting size; ContentArea_MouseMove adds the mouse delta
        /// to it.
        /// </summary>
        private void NotePanel_StartResize(object sender, EventArgs e)
        {
            NotePanel notePanel = sender as NotePanel;
            OpeatingNotePanelViewModel = notePanel.ViewModel;
            notePanel.ViewModel.isResizing = true;
            OriginalSize.Width = notePanel.ActualWidth;
            OriginalSize.Height = notePanel.ActualHeight;
            OriginalMousePosition = Mouse.GetPosition(this);
        }

        private void NotePanel_StartEdit(object sender, EventArgs e)
        {
            NotePanel notePanel = sender as NotePanel;
            if(notePanel != null && notePanel.ViewModel != null && notePanel.ViewModel.AnnotationVO != null)
            {
                notePanel.ViewModel.AnnotationVO.IsNoteEditing = true;
                notePanel.ViewModel.AnnotationVO.Activate();
            }
        }

        /// <summary>
        /// Only reacts while the left button is held during a move or resize. If both flags are
        /// set, resizing wins.
        /// </summary>
        private void ContentArea_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.LeftButton != MouseButtonState.Pressed) || OpeatingNotePanelViewModel == null || !(OpeatingNotePanelViewModel.isMoving || OpeatingNotePanelViewModel.isResizing)) return;
            
            Point mousePosition = Mouse.GetPosition(this);
            if (OpeatingNotePanelViewModel != null && OpeatingNotePanelViewModel.isResizing)
            {
                double newWidth;
                double newHeight;
                
                newWidth = mousePosition.X - OriginalMousePosition.X + OriginalSize.Width;
                newHeight = mousePosition.Y - OriginalMousePosition.Y + OriginalSize.Height;
                // A new width is accepted only if it stays positive and keeps the right edge
                // inside the canvas; otherwise the last valid width is kept. Height follows the
                // same rule. Example: start width 200, with the mouse moved 40 to the right, gives
                // newWidth = 240.
                if (OpeatingNotePanelViewModel.NotePanelMargin.Left + newWidth <= this.ActualWidth && newWidth > 0) 
                    OpeatingNotePanelViewModel.NotePanelWidth = newWidth;
                if (OpeatingNotePanelViewModel.NotePanelMargin.Top + newHeight <= this.ActualHeight && newHeight > 0)
                    OpeatingNotePanelViewModel.NotePanelHeight = newHeight;
            }
            else if (OpeatingNotePanelViewModel != null && OpeatingNotePanelViewModel.isMoving)
            {
                // Example: original left 100 and mouse moved from x 50 to x 80 gives left 130.
                // With a panel width of 200 and a canvas width of 300, the clamp then pulls left
                // back to 100.
                Thickness tmpMargin = new Thickness();
                tmpMargin.Left = mousePosition.X - OriginalMousePosition.X + OriginalPosition.X;
                tmpMargin.Top = mousePosition.Y - OriginalMousePosition.Y + OriginalPosition.Y;
                OpeatingNotePanelViewModel.NotePanelMargin = tmpMargin;
                restrictNotePanelScreenPosition(OpeatingNotePanelViewModel);
            }
        
           
        }



        /// <summary>
        /// Writes the result back to the annotation: a move is stored as an offset from the
        /// highlight centre and a resize as width and height. Both flags are then reset, whichever
        /// were set.
        /// </summary>
        private void ContentArea_MouseUp(object sender, MouseEventArgs e)
        {
            if (OpeatingNotePanelViewModel != null)
            {
                if (OpeatingNotePanelViewModel.isMoving)
                {
                    saveNotePanelPosition(OpeatingNotePanelViewModel);
                }
                if (OpeatingNotePanelViewModel.isResizing)
                {
                    saveNotePanelSize(OpeatingNotePanelViewModel);

                }
                OpeatingNotePanelViewModel.isMoving = false;
                OpeatingNotePanelViewModel.isResizing = false;
                OpeatingNotePanelViewModel = null;
            }
        }

        /// <summary>
        /// Intentionally empty; drags begin from the panels' StartMove and StartResize events.
        /// </summary>
        private void ContentArea_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void ReaderVO_OnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentScreenAnnotationList":
                    UpdateCurrentScreenAnnotationList();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Read from the singleton proxy on every access rather than cached.
        /// </summary>
        private ReaderVO ReaderVO
        {
            get
            {
                return MainDataProxy.Instance.MainReaderDataProxy.ReaderVO;
            }
        }

        /// <summary>
        /// Subtracts the origin, turning an absolute point into one relative to that origin;
        /// getAbsolutePoint below adds it back.
        /// </summary>
        private Point getRelativePoint(Point absolutePoint, Point relativeOrigin)
        {
            return new Point(absolutePoint.X - relativeOrigin.X, absolutePoint.Y - relativeOrigin.Y);
        }

        private Point getAbsolutePoint(Point relativePoint, Point relativeOrigin)
        {
            return new Point(relativePoint.X + relativeOrigin.X, relativePoint.Y + relativeOrigin.Y);
        }
   
        /// <summary>
        /// Viewport and screen coordinates differ by the content renderer container's left and top
        /// margin. Example: with a margin of (20, 30), viewport (100, 50) becomes screen (120, 80).
        /// </summary>
        private Point getScreenPositionByViewPointPosition(Point viewPointPosition)
        {
            Point viewportPosition = new Point(_contentArea.ContentRendererContainer.Margin.Left, _contentArea.ContentRendererContainer.Margin.Top);
            return getAbsolutePoint(viewPointPosition, viewportPosition);
        }
        
        private Point getViewPortPositionByScreenPosition(Point screenPosition)
        {
            Point viewportPosition = new Point(_contentArea.ContentRendererContainer.Margin.Left, _contentArea.ContentRendererContainer.Margin.Top);
            return getRelativePoint(screenPosition, viewportPosition);
        }

        /// <summary>
        /// If the box's vertical midpoint lies above half the canvas height (yMin + yMax &lt;
        /// ActualHeight), the panel goes 10 below the box; otherwise it goes 10 above the box's
        /// top. Horizontally it is centred on the box. Example: box x 100–300, y 100–140, panel
        /// width 150, canvas height 600 gives viewport (125, 150).
        /// </summary>
        private Point getInitScreenPosition(NotePanelViewModel notePanelViewModel, BoxRect rect)
        {
            Point viewpointPosition = new Point(0, 0);

            //Vertical
            if ((rect.yMin + rect.yMax) < this.ActualHeight)
                viewpointPosition.Y = rect.yMax + 10;
            else 
                viewpointPosition.Y = rect.yMin - 10 - notePanelViewModel.NotePanelHeight;

            //Horizontal
            viewpointPosition.X = (rect.xMin + rect.xMax - notePanelViewModel.NotePanelWidth) / 2;
            
            return getScreenPositionByViewPointPosition(viewpointPosition);
        }

        /// <summary>
        /// Caps the panel's width and height at the canvas size, so restrictNotePanelScreenPosition
        /// can then fit the panel inside.
        /// </summary>
        private void restrictNotePanelSize(NotePanelViewModel notePanelViewModel)
        {
            if (notePanelViewModel.NotePanelHeight > this.ActualHeight) notePanelViewModel.NotePanelHeight = this.ActualHeight;
            if (notePanelViewModel.NotePanelWidth > this.ActualWidth) notePanelViewModel.NotePanelWidth = this.ActualWidth;
        }

        /// <summary>
        /// Top and left are clamped before bottom and right. A panel larger than the canvas would
        /// therefore end with a negative margin, which is why setNotePanelScreenPosition limits the
        /// size first.
        /// </summary>
        private void restrictNotePanelScreenPosition(NotePanelViewModel notePanelViewModel)
        {
            Thickness margin = notePanelViewModel.NotePanelMargin;
            if (margin.Top < 0) margin.Top = 0;
            if (margin.Left < 0) margin.Left = 0;
            if (margin.Top + notePanelViewModel.NotePanelHeight > this.ActualHeight) margin.Top = this.ActualHeight - notePanelViewModel.NotePanelHeight;
            if (margin.Left + notePanelViewModel.NotePanelWidth > this.ActualWidth) margin.Left = this.ActualWidth - notePanelViewModel.NotePanelWidth;
            notePanelViewModel.NotePanelMargin = margin;
        }

        /// <summary>
        /// Clamps each coordinate into the range from 0 to the canvas's actual width or height.
        /// </summary>
        private Point restrictPointInScreen(Point point)
        {
            if (point.X < 0) point.X = 0;
            if (point.Y < 0) point.Y = 0;
            if (point.X > this.ActualWidth) point.X = this.ActualWidth;
            if (point.Y > this.ActualHeight) point.Y = this.ActualHeight;
            return point;
        }

        /// <summary>
        /// Converts the annotation's start and end bookmarks to native reader locations, asks for
        /// their bounding box, and divides by the pixel-per-unit factors. The box is scaled even
        /// when the native call fails, so callers must check the returned flag before using it.
        /// </summary>
        private bool getHighlightBox(AnnotationVO annotation, ref BoxRect rect)
        {
            IntPtr startPosition = RMSDK_API.reader_getLocationByBookmark(ReaderVO.Handle, annotation.StartLocation);
            IntPtr endPosition = RMSDK_API.reader_getLocationByBookmark(ReaderVO.Handle, annotation.EndLocation);
            RET_CODE rc = RMSDK_API.reader_getRangeBox(ReaderVO.Handle, startPosition, endPosition, ref rect);
            rect.xMin = rect.xMin / OSDPIDector.Instance.PixelPerUnit_X;
            rect.xMax = rect.xMax / OSDPIDector.Instance.PixelPerUnit_X;
            rect.yMin = rect.yMin / OSDPIDector.Instance.PixelPerUnit_Y;
            rect.yMax = rect.yMax / OSDPIDector.Instance.PixelPerUnit_Y;

            return (rc == RET_CODE.SUCCESS);
        }

        /// <summary>
        /// When the highlight box cannot be found, the margin is left as it was but is still
        /// clamped to the canvas.
        /// </summary>
        private void setNotePanelScreenPosition(NotePanelViewModel notePanelViewModel)
        {
            Point screenPosition = new Point(0, 0);

            BoxRect rect = new BoxRect();
            if(getHighlightBox(notePanelViewModel.AnnotationVO, ref rect))
            {
                Point highlightOrigin = getBoxOrigin(rect);
                // A stored offset is reused, and the margin is reassigned only when it really
                // changes. Otherwise a default position is computed and its offset saved, so later
                // refreshes follow the highlight.
                if (notePanelViewModel.AnnotationVO.IsPositionReady)
                {
                    screenPosition = retrieveNotePanelPosition(notePanelViewModel, highlightOrigin);
                    Thickness tmpMargin = notePanelViewModel.NotePanelMargin;
                    if (Math.Abs(tmpMargin.Top - screenPosition.Y) > double.Epsilon || Math.Abs(tmpMargin.Left - screenPosition.X) > double.Epsilon)
                    {
                        tmpMargin.Top = screenPosition.Y;
                        tmpMargin.Left = screenPosition.X;
                        notePanelViewModel.NotePanelMargin = tmpMargin;
                    }
                }
                else
                {
                    screenPosition = getInitScreenPosition(notePanelViewModel, rect);
                    Thickness tmpMargin = notePanelViewModel.NotePanelMargin;
                    tmpMargin.Top = screenPosition.Y;
                    tmpMargin.Left = screenPosition.X;
                    notePanelViewModel.NotePanelMargin = tmpMargin;
                    saveNotePanelPosition(notePanelViewModel, highlightOrigin);
                }
            }

            //Restrict location
            restrictNotePanelSize(notePanelViewModel);
            restrictNotePanelScreenPosition(notePanelViewModel);
        }

        /// <summary>
        /// Centre of the box; stored offsets are measured from this point.
        /// </summary>
        private Point getBoxOrigin(BoxRect rect)
        {
            return new Point((rect.xMin + rect.xMax) / 2, (rect.yMin + rect.yMax) / 2);
        }

        private void saveNotePanelPosition(NotePanelViewModel notePanelViewModel)
        {
            BoxRect rect = new BoxRect();
            if (getHighlightBox(notePanelViewModel.AnnotationVO, ref rect))
            {
                 saveNotePanelPosition(notePanelViewModel, getBoxOrigin(rect));
            }
        }

        /// <summary>
        /// Offset = (panel margin − container margin) − highlight centre. Example: margin (150,
        /// 200), container margin (20, 30) and centre (100, 120) give offset (30, 50).
        /// </summary>
        private void saveNotePanelPosition(NotePanelViewModel notePanelViewModel, Point highlightOrigin)
        {
            AnnotationVO annotation = notePanelViewModel.AnnotationVO;
            Point panelPosition = new Point(notePanelViewModel.NotePanelMargin.Left, notePanelViewModel.NotePanelMargin.Top);
            Point viewportPosition = getViewPortPositionByScreenPosition(panelPosition);
            annotation.OffsetPosition = getRelativePoint(viewportPosition, highlightOrigin);
        }

        /// <summary>
        /// Inverse of saveNotePanelPosition: centre (100, 120) + offset (30, 50) + container margin
        /// (20, 30) gives the margin (150, 200) back.
        /// </summary>
        private Point retrieveNotePanelPosition(NotePanelViewModel notePanelViewModel, Point highlightOrigin)
        {
            AnnotationVO annotation = notePanelViewModel.AnnotationVO;
            Point viewportRelativePosition = annotation.OffsetPosition;
            Point viewportPosition = getAbsolutePoint(viewportRelativePosition, highlightOrigin);
            Point panelPosition = getScreenPositionByViewPointPosition(viewportPosition);
            return panelPosition;
        }

        /// <summary>
        /// Copies the stored size onto the view model; saveNotePanelSize below writes it back after
        /// a resize.
        /// </summary>
        private void setNotePanelSize(NotePanelViewModel notePanelViewModel)
        {
            AnnotationVO annotation = notePanelViewModel.AnnotationVO;
            notePanelViewModel.NotePanelWidth = annotation.Width;
            notePanelViewModel.NotePanelHeight = annotation.Height;
        }

        private void saveNotePanelSize(NotePanelViewModel notePanelViewModel)
        {
            AnnotationVO annotation = notePanelViewModel.AnnotationVO;
            annotation.Height = notePanelViewModel.NotePanelHeight;
            annotation.Width = notePanelViewModel.NotePanelWidth;
        }
    }

    /// <summary>
    /// Creates panels ten at a time whenever the queue runs empty; returned panels are queued again
    /// with no duplicate check.
    /// </summary>
    class NotePanelPool 
    {
        private Queue<NotePanel> pool = new Queue<NotePanel>();
        
        public NotePanel GetNotePanel()
        {
            if (pool.Count == 0) FillNotePanelPool();
            return pool.Dequeue();
        }

        public void RestoreNotePanel(NotePanel notePanel)
        {
            pool.Enqueue(notePanel);
        }

        private void FillNotePanelPool()
        {
            for (int i = 0; i < 10; i++)
                pool.Enqueue(new NotePanel());
        }
    }

    /// <summary>
    /// Lookups return null for a null or unknown annotation instead of throwing.
    /// </summary>
    class NotePanelMap
    {
        private Dictionary<AnnotationVO, NotePanelViewModel> Map = new Dictionary<AnnotationVO, NotePanelViewModel>();

        public NotePanelViewModel GetNotePanelViewModel(AnnotationVO annotation)
        {
            if (annotation != null && Map.ContainsKey(annotation)) return Map[annotation];
            else return null;
        }

        public NotePanel GetNotePanel(AnnotationVO annotation)
        {
            if (annotation != null && Map.ContainsKey(annotation) && Map[annotation] != null)
                return Map[annotation].NotePanel;
            else
                return null;
        }

        public bool IsNotePanelViewModelExist(AnnotationVO annotation)
        {
            if (annotation != null) return Map.ContainsKey(annotation);
            else return false;
        }

        /// <summary>
        /// Throws on a duplicate annotation, so callers check IsNotePanelViewModelExist first, as
        /// CreateNotePanelViewModel does.
        /// </summary>
        public void Add(AnnotationVO annotation, NotePanelViewModel notePanelViewModel)
        {
            Map.Add(annotation, notePanelViewModel);
        }
    }

}
