using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DE.Model.Utils;

namespace DE.View.Utils
{
    /// <summary>
    /// 수정이 가능한 label이다
    /// </summary>
    public partial class EditableTextBlock : UserControl, IDisposable
    {
        #region variable
        /// <summary>
        /// 보여지는 텍스트
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBlock), new PropertyMetadata(OnTextChanged));
        /// <summary>
        /// 수정 가능 여부
        /// </summary>
        public static readonly DependencyProperty EditableProperty =
            DependencyProperty.Register("Editable", typeof(bool), typeof(EditableTextBlock), new PropertyMetadata(OnEditableChanged));
        /// <summary>
        /// 입력이 완료 되었음 
        /// </summary>
        /// <remarks>
        /// 일반적인 값 적용은 Enter키를 누르면 즉시 발생하지만
        /// 때에 따라서 강제 적용이 필요할 수 있
        /// </remarks>
        public static readonly DependencyProperty IsApplyTextProperty =
            DependencyProperty.Register("IsApplyText", typeof(bool), typeof(EditableTextBlock), new PropertyMetadata(OnIsApplyTextChanged));
        /// <summary>
        /// 입력이 완료 되었음을 알림
        /// </summary>
        public static readonly DependencyProperty IsEnterPressedProperty =
            DependencyProperty.Register("IsEnterPressed", typeof(bool), typeof(EditableTextBlock));
        /// <summary>
        /// ESC를 눌렀음을 알림
        /// </summary>
        public static readonly DependencyProperty IsEscPressedProperty =
            DependencyProperty.Register("IsEscPressed", typeof(bool), typeof(EditableTextBlock));
        /// <summary>
        /// 입력가능한 최대 문자 수
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int), typeof(EditableTextBlock), new PropertyMetadata(OnMaxLengthChanged));
        #endregion

        #region constructor
        public EditableTextBlock()
        {

            InitializeComponent();
            ContentTextBox.GotFocus += ContentTextBox_OnGotFocus;
            ContentTextBox.KeyDown += ContentTextBox_OnKeyDown;
        }
        #endregion

        /// <summary>
        /// Detaches the handlers added in the constructor. After this, Enter, Escape and
        /// select-on-focus no longer work.
        /// </summary>
        public void Dispose()
        {
            ContentTextBox.GotFocus -= ContentTextBox_OnGotFocus;
            ContentTextBox.KeyDown -= ContentTextBox_OnKeyDown;
        }

        #region methods

        /// <summary>
        /// 수정된 TextBox의 문자열을 적용 한다
        /// </summary>
        public void ApplyText()
        {
            // Setting Text fires OnTextChanged, which copies the value into whichever child
            // Editable currently shows.
            this.Text = ContentTextBox.Text;
        }
        #endregion

        #region event handler

        /// <summary>
        /// 텍스트가 변경되었을 때
        /// </summary>
        private static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EditableTextBlock obj = (EditableTextBlock)sender;
            obj.UpdateText();
        }

        /// <summary>
        /// 수정여부가 변경되었을때 
        /// </summary>
        private static void OnEditableChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EditableTextBlock obj = (EditableTextBlock)sender;
            // UpdateText runs before UpdateUI, so the child that becomes visible already holds the
            // current Text when its row gets height.
            obj.UpdateText();
            obj.UpdateUI();
        }

        private static void OnIsApplyTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EditableTextBlock obj = (EditableTextBlock)sender;
            // Only a change to true applies the text, and only while editable, since the TextBox
            // holds current text only then. The callback fires only on change, so the
            // owner must reset the property to false before it can force another apply.
            if (obj.IsApplyText == true && obj.Editable)
            {
                obj.ApplyText();
            }
        }

        /// <summary>
        /// MaxLength가 변경되었을 때
        /// </summary>
        private static void OnMaxLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EditableTextBlock obj = (EditableTextBlock)sender;
            if (obj != null && obj.ContentTextBox != null)
            {
                // Limits only the TextBox; the TextBlock shows Text in full.
                obj.ContentTextBox.MaxLength = (int)e.NewValue;
            }
        }

        private void This_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width-only changes return here, since only the height is copied into the rows.
            if (e.PreviousSize.Height == e.NewSize.Height)
                return;

            // Only the visible row receives the new height; the hidden row stays at zero.
            if (Editable)
                TextBoxContainer.Height = new GridLength(e.NewSize.Height);
            else
                TextBlockContainer.Height = new GridLength(e.NewSize.Height);
        }

        private void ContentTextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all on focus makes typing replace the whole current value.
            ContentTextBox.SelectAll();
        }

        private void ContentTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Text is applied before Editable turns false, so the UpdateText call in
                // OnEditableChanged writes the new value into the TextBlock.
                ApplyText();
                this.Editable = false;

                // These flags are set to true and never reset here. A bound owner must set them
                // back to false to notice the next press.
                this.IsEnterPressed = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape skips ApplyText, so the TextBlock shows the previous Text and the typed
                // edit stays only in the TextBox.
                this.Editable = false;
                this.IsEscPressed = true;
            }
        }
        #endregion

        #region internal methods

        /// <summary>
        /// 텍스트박스,텍스트블록으로 Text를 적용
        /// 수정가능여부에 따라 적용되는 텍스트박스나 텍스트블록이 
        /// 다르므로 각각의 텍스트를 맞추어주는 함수
        /// </summary>
        private void UpdateText()
        {
            // Only the visible child is updated. The other keeps older text until Editable changes
            // and this runs again.
            if (Editable)
                ContentTextBox.Text = Text;
            else
                ContentTextBlock.Text = Text;
        }

        /// <summary>
        /// 수정가능여부에 따라서 UI를 동적으로 바꿔준다
        /// </summary>
        private void UpdateUI()
        {
            if (Editable)
            {
                // ActualHeight is 0 before the first layout pass; This_OnSizeChanged later
                // supplies the real height.
                TextBoxContainer.Height = new GridLength(ActualHeight);
                TextBlockContainer.Height = new GridLength(0);
                ContentTextBox.Focusable = true;
                // Focus raises GotFocus, which selects all the text.
                ContentTextBox.Focus();
            }
            else
            {
                TextBoxContainer.Height = new GridLength(0);
                TextBlockContainer.Height = new GridLength(ActualHeight);
                // Not focusable, so the hidden TextBox stays out of the tab order.
                ContentTextBox.Focusable = false;
            }
        }
        #endregion

        #region properties

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool Editable
        {
            get { return (bool)GetValue(EditableProperty); }
            set { SetValue(EditableProperty, value); }
        }

        public bool IsApplyText
        {
            get { return (bool)GetValue(IsApplyTextProperty); }
            set { SetValue(IsApplyTextProperty, value); }
        }

        public bool IsEnterPressed
        {
            get { return (bool)GetValue(IsEnterPressedProperty); }
            set { SetValue(IsEnterPressedProperty, value); }
        }

        public bool IsEscPressed
        {
            get { return (bool)GetValue(IsEscPressedProperty); }
            set { SetValue(IsEscPressedProperty, value); }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        #endregion
    }
}
