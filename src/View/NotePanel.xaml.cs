/*
 * Code-behind for a panel that shows and edits the notes of one annotation. Presses on the title
 * and resize handle, focus on the notes box, and the hide and clear actions become StartMove,
 * StartResize, StartEdit and RequestClose events for the hosting page. The ViewModel property
 * links the panel and its NotePanelViewModel in both directions, and every edit in the notes box
 * is pushed into the view model's Notes. Init subscribes to the shared high contrast detector and
 * swaps the panel's resources on each change. Dispose removes that subscription and detaches the
 * view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using DE.ViewModel;
using DE.View.Automation;
using System.Windows.Threading;
using DE.Model.Events;
using DE.Model.Utils;
using DE.Model.VO;
using DE.Model;

namespace DE.View
{
    public partial class NotePanel : UserControl
    {
        // events to handle moving or resizing of the panel
        public event EventHandler StartResize;
        public event EventHandler StartMove;
        public event EventHandler StartEdit;
        public event EventHandler RequestClose;

        /// <summary>
        /// This is a shared instance. Because Init subscribes to it, Dispose must unsubscribe, or
        /// the detector's event keeps a reference to this panel.
        /// </summary>
        private HighContrastDetector _highContrastDetector = HighContrastDetector.Instance;

        #region constructor

        public NotePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Applies the current contrast resources before listening, so the panel is styled
        /// correctly even if no change event ever fires.
        /// </summary>
        public void Init()
        {
            UpdateHighContrast();
            _highContrastDetector.HighContrastStatusChanged += HighContrastChanged;
        }

        public void Dispose()
        {
            _highContrastDetector.HighContrastStatusChanged -= HighContrastChanged;
            // Going through the ViewModel setter also clears the view model's back-reference to
            // this panel.
            this.ViewModel = null;

        }
        #endregion // constructor

        #region public properties

        /// <summary>
        /// Hides the inherited IsFocused. It returns true when the panel itself has focus, or when
        /// the focused element of its focus scope is a descendant of the panel, such as the notes
        /// text box.
        /// </summary>
        public bool IsFocused
        {
            get
            {
                if (base.IsFocused)
                {
                    return true;
                }

                DependencyObject scope = System.Windows.Input.FocusManager.GetFocusScope(this);
                IInputElement element = System.Windows.Input.FocusManager.GetFocusedElement(scope);

                //element is focused if : this control is focused or the textbox is focused
               if (element is DependencyObject && this.IsAncestorOf((DependencyObject)element))
                {
                    return true;
                    
                }

                return false;
            }
        }

        public void FocusIntoTextBox()
        {
            NotesTextBox.Focus();
        }
        #endregion // properties

        #region private functions

        private void TitlePanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Console.WriteLine("title click");
            // let the container know this panel is being moved
            if (StartMove != null)
            {
                // This and the other panel events are raised with null event args, so subscribers
                // must not read them.
                StartMove(this, null);
            }
        }

        private void ResizeHandler_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // let the page know this panel is being resized
            if (StartResize != null)
            {
                StartResize(this, null);
            }
        }
        private void NotesTextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // let the page know we're doing text editing on this panel
            if (StartEdit != null)
            {
                StartEdit(this, null);
            }
        }

        private void HideBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // let the page know we want to hide this panel
           if (RequestClose != null)
            {
                RequestClose(this, null);
            }
        }

        public NotePanelViewModel ViewModel
        {
            get { return this.DataContext as NotePanelViewModel; }
            set
            {
                // Uses a reference comparison: assigning the view model that is already set does
                // nothing, so its back-reference is left as it is.
                if (this.DataContext == value)
                    return;

                // the view model may move from an existing panel to this one,
                // so the NotePanel property of the view model is updated on both sides
                if (this.DataContext != null)
                {
                    this.ViewModel.NotePanel = null;
                }
                this.DataContext = value;
                if (this.DataContext != null)
                {
                    this.ViewModel.NotePanel = this;
                }
            }
        }

        private void NotePanel_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Marking the wheel event handled stops it from bubbling to the panel's ancestors, so
            // wheel input over the note is not passed on to the containing element.
            e.Handled = true;
        }

        private void NotePanel_MouseMove(object sender, MouseEventArgs e)
        {
            
        }

        private void HighContrastChanged(object sender, HighContrastEventArgs e)
        {
            UpdateHighContrast();
        }

        /// <summary>
        /// Builds a fresh ResourceDictionary from a relative path chosen by contrast status and
        /// replaces the panel's Resources wholesale, so styles from the previous status do not
        /// linger. A status outside the three shown cases leaves Source unset and installs an empty
        /// dictionary.
        /// </summary>
        private void UpdateHighContrast()
        {
            ResourceDictionary resource = new ResourceDictionary();
            switch (_highContrastDetector.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    {
                        resource.Source = new Uri(@"View\Resources\NotePanelResourcesNormal.xaml", UriKind.Relative);
                       break;
                    }
                case HIGH_CONTRAST_STATUS.BLACK:
                    {
                        resource.Source = new Uri(@"View\Resources\NotePaneResourcesHCBlack.xaml", UriKind.Relative);
                        break;
                    }
                case HIGH_CONTRAST_STATUS.WHITE:
                    {
                        resource.Source = new Uri(@"View\Resources\NotePaneResourcesHCWhite.xaml", UriKind.Relative);
                        break;
                    }
            }
            this.Resources = resource;
        }

        private void RemoveHighlight_CanExecute(object sender, CanExecuteRoutedEventArgs e)
       {
           e.CanExecute = true;
       }

       private void RemoveHighlight_Executed(object sender, ExecutedRoutedEventArgs e)
       {
           // RemoveBookmarks takes a list, so the panel's single annotation is wrapped in one.
           List<BookmarkVOBase> bookmarks = new List<BookmarkVOBase>();
           bookmarks.Add(ViewModel.AnnotationVO);
           MainDataProxy.Instance.MainReaderDataProxy.RemoveBookmarks(bookmarks);
           bookmarks = null;
       }

       private void ClearAnnotationNotes_CanExecute(object sender, CanExecuteRoutedEventArgs e)
       {
           // Enables clearing only when the notes box holds text.
           e.CanExecute = NotesTextBox.Text != null && NotesTextBox.Text != "";
       }

       private void ClearAnnotationNotes_Executed(object sender, ExecutedRoutedEventArgs e)
       {
           // The notes are cleared in the view model before the panel asks to be closed.
           ViewModel.Notes = null;
           if (RequestClose != null)
           {
               RequestClose(this, null);
           }
       }

       private void NotesTextBox_TextChanged(object sender, TextChangedEventArgs e)
       {
           TextBox box = sender as TextBox;
           // ViewModel can be null here, for example before one is assigned or after Dispose
           // detaches it. In that case the text change is not stored.
           if (box != null &&  ViewModel != null)
           {
               // Each change is written through immediately, so Notes tracks the box edit by edit.
               ViewModel.Notes = box.Text;
           }
       }      

       #endregion // private functions
       private void UserControl_MouseMove(object sender, MouseEventArgs e)
       {
           
       }
    }
}
