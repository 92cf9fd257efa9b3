/*
 * Wraps an annotation object as a bindable note panel model. It relays the annotation's Title and
 * Notes changes as its own notifications and turns Status changes into a NotePanelOpacity
 * notification. Panel width, height and margin live only here and notify only when the new value
 * differs. Title and Notes write through to the annotation.
 */
using DE.Model.VO;
using DE.View;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DE.ViewModel
{
    public class NotePanelViewModel : ViewModelBase
    {
        public NotePanel NotePanel;
        public AnnotationVO AnnotationVO{ get; private set;}

        private double _notePanelWidth = 0;
        private double _notePanelHeight = 0;
        private Thickness _notePanelMargin = new Thickness(0);
        public bool isMoving = false, isResizing = false;
        public bool IsNotePanelEditing = false;

        public NotePanelViewModel(AnnotationVO annotation)
        {
            // Rejected up front because the handler subscription and every Title, Notes and
            // opacity accessor dereference the annotation.
            if (annotation == null)
            {
                throw new ArgumentNullException("annotation");
            }

            this.AnnotationVO = annotation;
            // Edits made directly on the annotation, not through this model, still reach bindings
            // through this handler.
            this.AnnotationVO.PropertyChanged += Annotation_PropertyChanged;
        }

        void Annotation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Title":
                    OnPropertyChanged("Title");
                    break;
                case "Notes":
                    OnPropertyChanged("Notes");
                    break;
                case "Status":
                    // Opacity is computed from Status, so a status change must refresh the
                    // NotePanelOpacity binding.
                    OnPropertyChanged("NotePanelOpacity");
                    break;
            }


       }

        public double NotePanelWidth
        {
            get
            {
                return _notePanelWidth;
            }
            set
            {
                // Exact double comparison: setting the same size again raises no notification.
                if (_notePanelWidth == value) return;
                _notePanelWidth = value;
                OnPropertyChanged("NotePanelWidth");
            }
        }

        public double NotePanelHeight
        {
            get
            {
                return _notePanelHeight;
            }
            set
            {
                if (_notePanelHeight == value) return;
                _notePanelHeight = value;
                OnPropertyChanged("NotePanelHeight");
            }
        }


        public Thickness NotePanelMargin
        {
            get
            {
                return _notePanelMargin;
            }
            set
            {
                // Only Top and Left are compared. Changing (10,20,0,0) to (10,20,5,5) returns
                // early, so the old margin is kept and no notification is raised.
                if (_notePanelMargin.Top == value.Top && _notePanelMargin.Left == value.Left) return;
                _notePanelMargin = value;
                OnPropertyChanged("NotePanelMargin");
            }
        }

        public string Title
        {
            get { return AnnotationVO.Title; }
            set
            {
                AnnotationVO.Title = value;
                OnPropertyChanged("Title");
                return;
            }
        }

        public string Notes
        {
            get { return AnnotationVO.Notes; }
            set
            {
                AnnotationVO.Notes = value;
                OnPropertyChanged("Notes");
                return;
            }
        }

        public double NotePanelOpacity
        {
            get
            {
                // An IDLE annotation draws the panel at half opacity. Any other status draws it
                // fully opaque.
                if (AnnotationVO.Status == NOTEPANEL_STATUS.IDLE)
                    return 0.5;
                else
                    return 1;
            }

        }
    }
}
