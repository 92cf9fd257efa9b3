/*
 * A TextBox that repaints its border, text and background brushes from the high-contrast status,
 * focus and hover. It also selects all of its text when a click or focus brings it into focus, and
 * raises PressEnter on the Return key. The three brushes are created once, assigned in the
 * constructor, and only have their Color changed afterwards by update. update runs from the
 * constructor, on each render, on mouse enter and leave, on focus changes, and when either color
 * property changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using DE.Model;
using DE.Model.Events;

namespace DE.View.Utils
{
    public class CustomTextBox:TextBox
    {
        #region Property
        /// <summary>
        /// These are registered in the static constructor rather than inline. Static field
        /// initializers run in textual order, so an inline registration here would read
        /// DefaultFontColor and DefaultBackgroundColor before they are set and get default Color
        /// values.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty;
        public static readonly DependencyProperty FontColorProperty;
        /// <summary>
        /// This has no metadata, so its default is null. Its value is handed to the automation peer
        /// when the peer is created.
        /// </summary>
        public static readonly DependencyProperty AutomationNameProperty = DependencyProperty.Register("AutomationName", typeof(String), typeof(CustomTextBox));

        public static readonly Color DefaultFontColor = Colors.Black;
        public static readonly Color DefaultBackgroundColor = Colors.White;

        #region Event
        public event EventHandler PressEnter;
        #endregion

        static CustomTextBox()
        {
            // Any change to FontColor or BackgroundColor reruns update on that instance, so the
            // brushes follow the new value at once.
            FontColorProperty = DependencyProperty.Register("FontColor", typeof(Color), typeof(CustomTextBox), new PropertyMetadata(DefaultFontColor, (d, e) => ((CustomTextBox)d).update()));
            BackgroundColorProperty = DependencyProperty.Register("BackgroundColor", typeof(Color), typeof(CustomTextBox), new PropertyMetadata(DefaultBackgroundColor, (d, e) => ((CustomTextBox)d).update()));
        }

        #region member
        private Boolean isNeedSelectAll = false;
        private SolidColorBrush _borderBrush = new SolidColorBrush();
        private SolidColorBrush _foregroundBrush = new SolidColorBrush();
        private SolidColorBrush _backgroundBrush = new SolidColorBrush();
        #endregion

        public CustomTextBox()
            : base()
        {
            // The brushes are assigned before update runs, so update's colour changes reach the
            // brushes the control actually draws with.
            this.BorderBrush = _borderBrush;
            this.Foreground = _foregroundBrush;
           this.Background = _backgroundBrush;
            
            update();
        }

        /// <summary>
        /// update also runs on every render; changes to FontColor and BackgroundColor are
        /// applied by their property-changed callbacks.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            update();
        }

        /// <summary>
        /// With no high contrast, the foreground and background come from FontColor and
        /// BackgroundColor. Focus then overrides the background to white and the border to royal
        /// blue; hover gives a gray border, and the idle border is light gray. For example, with
        /// BackgroundColor set to yellow, the background is white while focused and yellow again
        /// after the focus is lost. A status value not listed here leaves the brushes unchanged.
        /// </summary>
        private void update()
        {
            switch (DE.Model.HighContrastDetector.Instance.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    _foregroundBrush.Color = FontColor;
                    _backgroundBrush.Color = BackgroundColor;
                    if (this.IsFocused)
                    {
                        _borderBrush.Color = Colors.RoyalBlue;
                        _backgroundBrush.Color = Colors.White;
                    }
                    else if (this.IsMouseOver)
                    {
                        _borderBrush.Color = Colors.Gray;
                    }
                    else
                    {
                        _borderBrush.Color = Colors.LightGray;
                    }
                    break;
                // Both high-contrast modes ignore FontColor and BackgroundColor and use the system
                // control colors. The border uses the text color when focused or hovered and gray
                // otherwise.
                case HIGH_CONTRAST_STATUS.BLACK:
                case HIGH_CONTRAST_STATUS.WHITE:
                    _foregroundBrush.Color = SystemColors.ControlTextColor;
                    _backgroundBrush.Color = SystemColors.ControlColor;
                    if (this.IsFocused || this.IsMouseOver)
                    {
                        _borderBrush.Color = SystemColors.ControlTextColor;
                    }
                    else
                    {
                        _borderBrush.Color = Colors.Gray;
                    }
                    break;
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            update();
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            update();
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            // Focus always selects all of the text, whether it arrives by keyboard or by mouse.
            this.SelectAll();
            update();
        }
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            update();
        }


        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Handlers receive the key event args as a plain EventArgs, after the base TextBox has
            // processed the key.
            if(e.Key==Key.Return)
            {
                if (PressEnter != null)
                {
                    this.PressEnter(this, e);
                }
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // This records, before the click is handled, whether this click is the one that brings
            // focus. The flag stays as set until the next mouse press.
            isNeedSelectAll = !this.IsFocused;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // When the click brought focus, the text is selected again on press and on release.
            // Without this, the click would end with a caret at the pointer instead of the
            // selection made in OnGotFocus.
            if (isNeedSelectAll)
            {
                this.SelectAll();
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (isNeedSelectAll)
            {
                this.SelectAll();
            }
        }

        /// <summary>
        /// The peer gets the AutomationName value as it is at creation time.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new DE.View.Automation.CustomTextBoxAutomationPeer(this, AutomationName);
        }

        public Color FontColor
        {
            get { return (Color)GetValue(FontColorProperty); }
            set { SetValue(FontColorProperty, value); }
        }
       public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }
        public String AutomationName
        {
            get { return (String)GetValue(AutomationNameProperty); }
            set { SetValue(AutomationNameProperty, value); }
        }

        #endregion
    }
}
