/*
 * Displays one bookmark's text with a small icon inside a rectangle whose background and border
 * brushes can be set. Four dependency properties hold the values, and each has a static change
 * callback that copies the new value into a named element of the XAML (TextContenter, IconImage,
 * BackgroundRect). The metadata gives no default value, so a callback runs only when a value is
 * set that differs from null. Until then the elements keep whatever the XAML gives them.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;

namespace DE.View.Utils
{
    /// <summary>
    /// 书签中显示的文字
    /// </summary>
    public partial class BookmarkText : UserControl
	{
		#region 依赖属性
		/// <summary>
		/// Text
		/// </summary>
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(BookmarkText),
										new PropertyMetadata(OnTextChanged));

		/// <summary>
		/// 书签中的小图标
		/// </summary>
		public static readonly DependencyProperty IconProperty =
			DependencyProperty.Register("Icon", typeof(ImageSource), typeof(BookmarkText),
										new PropertyMetadata(OnIconChanged));

		/// <summary>
		/// 背景刷子
		/// </summary>
		public static readonly DependencyProperty TextBackgroundProperty =
			DependencyProperty.Register("TextBackground", typeof(Brush), typeof(BookmarkText),
										new PropertyMetadata(OnTextBackgroundChanged));

		/// <summary>
		/// 边框刷子
		/// </summary>
		public static readonly DependencyProperty TextBorderProperty =
			DependencyProperty.Register("TextBorder", typeof(Brush), typeof(BookmarkText),
										new PropertyMetadata(OnTextBorderChanged));
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public BookmarkText()
		{
			// Creates the named elements that the change callbacks write to, so it must run before
			// any property is set.
			InitializeComponent();
		}
		#endregion

		#region Public Props
		/// <summary>
		/// Text
		/// </summary>
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Icon
		/// </summary>
		public ImageSource Icon
		{
			get { return (ImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		/// <summary>
		/// 背景刷子
		/// </summary>
		public Brush TextBackground
		{
			get { return (Brush)GetValue(TextBackgroundProperty); }
			set { SetValue(TextBackgroundProperty, value); }
		}

		/// <summary>
		/// 边框刷子
		/// </summary>
		public Brush TextBorder
		{
			get { return (Brush)GetValue(TextBorderProperty); }
			set { SetValue(TextBorderProperty, value); }
		}
		#endregion

		#region 事件处理
		/// <summary>
		/// Text
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BookmarkText text = (BookmarkText)sender;
			// Reads the new value through the Text getter rather than e.NewValue; both hold the
			// same value inside the callback.
			text.TextContenter.Text = text.Text;
		}

		/// <summary>
		/// Icon
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnIconChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BookmarkText text = (BookmarkText)sender;
			// Setting Icon to null clears the image.
			text.IconImage.Source = text.Icon;
		}

		/// <summary>
		/// 背景刷子
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnTextBackgroundChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BookmarkText text = (BookmarkText)sender;
			// Background and border both go to BackgroundRect, this callback setting its
			// Background and the next one its BorderBrush.
			text.BackgroundRect.Background = text.TextBackground;

		}

		/// <summary>
		/// 边框刷子
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void OnTextBorderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			BookmarkText text = (BookmarkText)sender;
			text.BackgroundRect.BorderBrush = text.TextBorder;

		}
		#endregion
	}
}
