/*
 * Wraps one BookmarkVOBase for a bookmark list item, exposing its title, target text and notes
 * with whitespace collapsed, along with the row heights, icons and brushes the view binds to.
 * Appearance values are computed afresh on every read from the bookmark's Type, the shared
 * HighContrastDetector status, and this item's IsSelected and IsFocused flags. Since nothing is
 * cached, PropertyChanged is raised for the dependent names whenever one of those inputs changes.
 * Title editing is coordinated through TitleEditable and IsApplyTitleText, while the title itself
 * is written straight through to the bookmark.
 */
using System;
using System.Windows.Media;
using System.Windows;

using DE.Model;
using DE.Model.VO;
using DE.Model.Events;
using DE.Model.Resources;
using System.Text.RegularExpressions;
using DE.LocalResources;

namespace DE.ViewModel
{
    /// <summary>
    /// ViewModel of BookmarkView
    /// </summary>
    public class BookmarkItemViewModel : ViewModelBase
    {
        #region "Property and Fields"

        /// <summary>
        /// The wrapped bookmark; it is set once in the constructor and never null, because the
        /// constructor rejects null.
        /// </summary>
        public BookmarkVOBase Bookmark { get; private set; }
        private bool _isFocused = false;
        private bool _isSelected = false;
        /// <summary>
        /// Shared singleton whose Status selects between the normal, high-contrast black and
        /// high-contrast white resources in every appearance getter.
        /// </summary>
        private HighContrastDetector _hcDetector = HighContrastDetector.Instance;
        private bool _titleEditable = false;
        /// <summary>
        /// Cleared automatically whenever TitleEditable turns false.
        /// </summary>
        private bool _isApplyTitleText = false;
        /// <summary>
        /// Holds whatever width the view assigns; the class never computes it itself.
        /// </summary>
        private GridLength _contentContainerWidth;

        #endregion

        #region "Constructors"

        /// <summary>
        /// Both event subscriptions are made here, so a new instance starts tracking contrast
        /// changes and notes edits immediately.
        /// </summary>
        public BookmarkItemViewModel(BookmarkVOBase bookmark)
        {
            // Every getter dereferences Bookmark without a check, so a null bookmark is rejected
            // up front.
            if (bookmark == null) throw new ArgumentNullException("bookmark");

            Bookmark = bookmark;
            // Contrast changes affect every icon and brush this item exposes, so the handler
            // republishes them all.
            _hcDetector.HighContrastStatusChanged += new EventHandler<HighContrastEventArgs>(HCDetector_OnHighContrastStatusChanged);
            // Lets edits made to the bookmark elsewhere reach the view through this wrapper's own
            // property names.
            bookmark.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(bookmark_PropertyChanged);
        }


        #endregion

        #region "Event handling"

        /// <summary>
        /// Translates bookmark property names into the wrapper's names; any property other than
        /// Notes is ignored here.
        /// </summary>
        void bookmark_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A notes change can move NotesText between empty and non-empty, which changes
                // NotesContainerHeight and, through it, SpanHeight and BottomMarginHeight, so all
                // four are raised together.
                case "Notes":
                    OnPropertyChanged("NotesText"); 
                    OnPropertyChanged("NotesContainerHeight");
                    OnPropertyChanged("SpanHeight");
                    OnPropertyChanged("BottomMarginHeight");
                    break;
            }
        }

        /// <summary>
        /// Raises the same nine names as the IsSelected and IsFocused setters, because all nine
        /// getters branch on the detector status.
        /// </summary>
        private void HCDetector_OnHighContrastStatusChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("Icon");
            OnPropertyChanged("TargetIcon");
            OnPropertyChanged("NotesIcon");

            OnPropertyChanged("TargetTextBackground");
            OnPropertyChanged("TargetTextForeground");
            OnPropertyChanged("TargetTextBorderBrush");

            OnPropertyChanged("NotesTextBackground");
            OnPropertyChanged("NotesTextForeground");
            OnPropertyChanged("NotesTextBorderBrush");
        }

        #endregion

        /// <summary>
        /// This ViewModel is focused or not.
        /// </summary>
        public bool IsFocused {
            get
            {
                return _isFocused;
            }
            // In white high contrast, icons and brushes switch variants only when the item is both
            // selected and focused, so changing focus republishes all nine dependent names.
            set
            {
                _isFocused = value;

                OnPropertyChanged("Icon");
                OnPropertyChanged("TargetIcon");
                OnPropertyChanged("NotesIcon");

                OnPropertyChanged("TargetTextBackground");
                OnPropertyChanged("TargetTextForeground");
                OnPropertyChanged("TargetTextBorderBrush");

                OnPropertyChanged("NotesTextBackground");
                OnPropertyChanged("NotesTextForeground");
                OnPropertyChanged("NotesTextBorderBrush");
            }
        }

        /// <summary>
        /// This ViewModel is selected or not.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            // Same notifications as IsFocused, since the selected-and-focused test reads both
            // flags.
            set
            {
                _isSelected = value;

                OnPropertyChanged("Icon");
                OnPropertyChanged("TargetIcon");
                OnPropertyChanged("NotesIcon");

                OnPropertyChanged("TargetTextBackground");
                OnPropertyChanged("TargetTextForeground");
                OnPropertyChanged("TargetTextBorderBrush");

                OnPropertyChanged("NotesTextBackground");
                OnPropertyChanged("NotesTextForeground");
                OnPropertyChanged("NotesTextBorderBrush");
            }
        }

        /// <summary>
        /// Read-only pass-through; no change notification is raised for it.
        /// </summary>
        public double BookmarkPosition
        {
            get
            {
                return Bookmark.Position;
            }
        }

        /// <summary>
        /// Height of TargetContainer
        /// </summary>
        public GridLength TargetContainerHeight
        {
            get
            {
                // Collapsing trims the text, so a target made only of whitespace becomes "" and
                // hides the container with height 0; any other text gives a fixed 50.
                return (TargetText == "") ? new GridLength(0.0) : new GridLength(50.0);
            }
        }

        /// <summary>
        /// Height of NotesContainer
        /// </summary>
        public GridLength NotesContainerHeight
        {
            get
            {
                // Same rule as TargetContainerHeight, applied to the collapsed notes.
                return (NotesText == "") ? new GridLength(0.0) : new GridLength(50.0);
            }
        }

        public GridLength SpanHeight
        {
            get
            {
                GridLength height;
                // The 2.0 gap appears only when both containers are visible. For example, notes
                // "a" with target "" give heights 50 and 0, so the span is 0.
                if (NotesContainerHeight.Value != 0.0 && TargetContainerHeight.Value != 0.0)
                {
                    height = new GridLength(2.0);
                }
                else
                {
                    height = new GridLength(0.0);
                }

                return height;
            }
        }

        public GridLength BottomMarginHeight
        {
            get
            {
                GridLength height;
                // Unlike SpanHeight, either visible container is enough: notes "a" with target ""
                // still give a bottom margin of 8, and only both empty gives 0.
                if (NotesContainerHeight.Value != 0.0 || TargetContainerHeight.Value != 0.0)
                {
                    height = new GridLength(8.0);
                }
                else
                {
                    height = new GridLength(0.0);
                }
                
                return height;
            }
        }

        /// <summary>
        /// For free space of BookmarkView
        /// </summary>
        public GridLength ContentContainerWidth
        {
            get
            {
                return _contentContainerWidth;
            }
            set
            {
                _contentContainerWidth = value;

                OnPropertyChanged("ContentContainerWidth");
            }
        }

        /// <summary>
        /// Icon of BookmarkView
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                // Types other than BOOKMARK and ANNOTATION fall through to a null icon.
                if(Type == BOOKMARK_TYPE.BOOKMARK)
                {
                    switch (_hcDetector.Status)
                    {
                        case HIGH_CONTRAST_STATUS.BLACK:
                            return DEResources.BookmarkIcon_HC_Black;
                        case HIGH_CONTRAST_STATUS.WHITE:
                            // White high contrast uses the black icon only while the item is both
                            // selected and focused, and the white icon otherwise.
                            if (IsSelected && IsFocused)
                            {
                                return DEResources.BookmarkIcon_HC_Black;
                            }
                            else
                            {
                                return DEResources.BookmarkIcon_HC_White;
                            }
                        default:
                            return DEResources.BookmarkIcon;
                    }
                }
                else if (Type == BOOKMARK_TYPE.ANNOTATION)
                {
                    switch (_hcDetector.Status)
                    {
                        case HIGH_CONTRAST_STATUS.BLACK:
                            return DEResources.AnnotationIcon_HC_Black;
                        case HIGH_CONTRAST_STATUS.WHITE:
                            if (IsSelected && IsFocused)
                            {
                                return DEResources.AnnotationIcon_HC_Black;
                            }
                            else
                            {
                                return DEResources.AnnotationIcon_HC_White;
                            }
                        default:
                            return DEResources.AnnotationIcon;
                    }
                }
                else
                {
                    return null;
                }

            }
        }

        /// <summary>
        /// icon tag
        /// </summary>
        public string IconTag
        {
            get
            {
                // Any type other than BOOKMARK, including one that yields a null Icon, gets the
                // annotation automation name.
                return (Type == BOOKMARK_TYPE.BOOKMARK) ? ReadingViewRes.STR_AUTOMATIONNAME_BOOKMARK : ReadingViewRes.STR_AUTOMATIONNAME_ANNOTATION;
            }
        }

        /// <summary>
        /// TitleText 
        /// </summary>
        public string TitleText
        {
            get
            {
                return Bookmark.Title;
            }

            set
            {
                // Returning early on an equal value avoids writing the same title to the bookmark
                // and raising a redundant notification.
                if (Bookmark.Title == value) return;
                Bookmark.Title = value ;

                OnPropertyChanged("TitleText");
            }
        }

        /// <summary>
        /// TitleText is editable or not.
        /// </summary>
        public bool TitleEditable
        {
            get
            {
                return _titleEditable;
            }
            set
            {
                // Equal values return early, so setting false twice neither clears
                // IsApplyTitleText again nor raises a second notification.
                if (_titleEditable == value) return;
                _titleEditable = value;

                if (!_titleEditable)
                {
                    // Leaving edit mode always resets the apply flag, so the next edit session
                    // starts with nothing marked to apply.
                    IsApplyTitleText = false;
                }

                OnPropertyChanged("TitleEditable");
            }
        }

        /// <summary>
        /// TitleText changed value should apply or not.
        /// </summary>
        public bool IsApplyTitleText
        {
            get
            {
                return _isApplyTitleText;
            }
            set
            {
                // Only a real change raises IsApplyTitleText.
                if (_isApplyTitleText == value) return;
                _isApplyTitleText = value;

                OnPropertyChanged("IsApplyTitleText");
            }
        }

        /// <summary>
        /// Icon for TargetText
        /// </summary>
        public ImageSource TargetIcon
        {
            get
            {
                switch (_hcDetector.Status)
                {
                    case HIGH_CONTRAST_STATUS.BLACK:
                        return DEResources.TargetIcon_HC_Black;
                    case HIGH_CONTRAST_STATUS.WHITE:
                        // Same selected-and-focused rule as Icon, applied to the target icon.
                        if (IsSelected && IsFocused)
                        {
                            return DEResources.TargetIcon_HC_Black;
                        }
                        else
                        {
                            return DEResources.TargetIcon_HC_White;
                        }
                    default:
                        return DEResources.TargetIcon;
                }
            }
        }

        /// <summary>
        /// TargetText
        /// </summary>
        public string TargetText 
        {
            get
            {
                // Raised only through IsSelected or IsFocused paths for appearance; the bookmark
                // handler does not republish TargetText when the target changes.
                return collapseWhiteSpace(Bookmark.TargetText);
            }
        }

        /// <summary>
        /// Background Brush of TargetText's enclosure.
        /// </summary>
        public SolidColorBrush TargetTextBackground
        {
            get
            {
                switch (_hcDetector.Status)
                {
                    case HIGH_CONTRAST_STATUS.BLACK:
                        // In black high contrast this returns the _HC_White brush, the same brush
                        // white mode uses when the item is not both selected and focused.
                        return DEResources.TargetTextBackground_HC_White;
                    case HIGH_CONTRAST_STATUS.WHITE:
                        if (IsSelected && IsFocused)
                        {
                            return DEResources.TargetTextBackground_HC_Black;
                        }
                        else
                        {
                            return DEResources.TargetTextBackground_HC_White;
                        }
                    default:
                        return DEResources.TargetTextBackground;
                }
            }
        }

        /// <summary>
        /// Text Foreground Brush of TargetText
        /// </summary>
        public SolidColorBrush TargetTextForeground
        {
            get
            {
                switch (_hcDetector.Status)
                {
                    case HIGH_CONTRAST_STATUS.BLACK:
                        // As with the background, black high contrast returns the _HC_White
                        // foreground.
                        return DEResources.TargetTextForeground_HC_White;
                    case HIGH_CONTRAST_STATUS.WHITE:
                        if (IsSelected && IsFocused)
                        {
                            return DEResources.TargetTextForeground_HC_Black;
                        }
                        else
                        {
                            return DEResources.TargetTextForeground_HC_White;
                        }
                    default:
                        return DEResources.TargetTextForeground;
                }
            }
        }

        /// <summary>
        /// Border Brush of TargetText's enclosure.
        /// </summary>
        public SolidColorBrush TargetTextBorderBrush
        {
            get
            {
                switch (_hcDetector.Status)
                {
                    case HIGH_CONTRAST_STATUS.BLACK:
                        // Black high contrast again returns the _HC_White border brush.
                        return DEResources.TargetTextBorderBrush_HC_White;
                    case HIGH_CONTRAST_STATUS.WHITE:
                        if (IsSelected && IsFocused)
                        {
                            return DEResources.TargetTextBorderBrush_HC_Black;
                        }
                        else
                        {
                            return DEResources.TargetTextBorderBrush_HC_White;
                        }
                    default:
                        return DEResources.TargetTextBorderBrush;
                }

            }
        }

        /// <summary>
        /// Icon for NotesText
        /// </summary>
        public ImageSource NotesIcon
        {
            get
            {
                switch (_hcDetector.Status)
                {
                    case HIGH_CONTRAST_STATUS.BLACK:
                        return DEResources.NotesIcon_HC_Black;
                    case HIGH_CONTRAST_STATUS.WHITE:
                        if (IsSelected && IsFocused)
                        {
                            return DEResources.NotesIcon_HC_Black;
                        }
                        else
                        {
                            return DEResources.NotesIcon_HC_White;
                        }
                    default:
                        return DEResources.NotesIcon;
                }
            }
        }

        /// <summary>
        /// NotesText
        /// </summary>
        public string NotesText
        {
            get
            {
                // Re-collapsed on every read; the "Notes" handler raises this name so bound views
                // pick up the new text.
                return collapseWhiteSpace(Bookmark.Notes);
            }
        }

        /// <summary>
        /// Collapses each whitespace run to one space and trims the ends.
        /// </summary>
        /// <param name="str">Target string.</param>
        /// <returns>The collapsed string.</returns>
        private string collapseWhiteSpace(string str)
        {
            string ret = null;
            if(str != null)
            {
                // Any run of whitespace, including tabs and newlines, becomes one space before
                // trimming, so "  Hello \n\t world " yields "Hello world".
                ret = new Regex(@"\s+").Replace(str, " ").Trim();
            }

            // A null input stays null rather than becoming "".
            return ret;
        }

        /// <summary>
        /// Background Brush of NotesText's enclosure.
        /// </summary>
        public SolidColorBrush NotesTextBackground
        {
            get
            {
                switch (_hcDetector.Status)
                {
                    case HIGH_CONTRAST_STATUS.BLACK:
                        // Black high contrast returns the _HC_White background, as the target text
                        // brushes do.
                        return DEResources.NotesTextBackground_HC_White;
                    case HIGH_CONTRAST_STATUS.WHITE:
                        if (IsSelected && IsFocused)
                        {
                            return DEResources.NotesTextBackground_HC_Black;
                        }
                        else
                        {
                            return DEResources.NotesTextBackground_HC_White;
                        }
                    default:
                        return DEResources.NotesTextBackground;
                }
            }
        }

        /// <summary>
        /// Text Foreground Brush of NotesText
        /// </summary>
        public SolidColorBrush NotesTextForeground
        {
            get
            {
                switch (_hcDetector.Status)
                {
                    case HIGH_CONTRAST_STATUS.BLACK:
                        // Black high contrast returns the _HC_White foreground, matching
                        // TargetTextForeground.
                        return DEResources.NotesTextForeground_HC_White;
                    case HIGH_CONTRAST_STATUS.WHITE:
                        if (IsSelected && IsFocused)
                        {
                            return DEResources.NotesTextForeground_HC_Black;
                        }
                        else
                        {
                            return DEResources.NotesTextForeground_HC_White;
                        }
                    default:
                        return DEResources.NotesTextForeground;
                }
            }
        }

        /// <summary>
        /// Border Brush of NotesText's enclosure.
        /// </summary>
        public SolidColorBrush NotesTextBorderBrush
        {
            get
            {
                switch (_hcDetector.Status)
                {
                    case HIGH_CONTRAST_STATUS.BLACK:
                        // Black high contrast returns the _HC_White border brush, matching
                        // TargetTextBorderBrush.
                        return DEResources.NotesTextBorderBrush_HC_White;
                    case HIGH_CONTRAST_STATUS.WHITE:
                        if (IsSelected && IsFocused)
                        {
                            return DEResources.NotesTextBorderBrush_HC_Black;
                        }
                        else
                        {
                            return DEResources.NotesTextBorderBrush_HC_White;
                        }
                    default:
                        return DEResources.NotesTextBorderBrush;
                }

            }
        }

        /// <summary>
        /// Bookmark Type
        /// </summary>
        BOOKMARK_TYPE Type { get { return Bookmark.Type; } }

    }
}
