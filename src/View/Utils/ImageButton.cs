using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DE.View.Utils
{
    /// <summary>
    /// Button drawn only by an image. One image is given for each state (normal, mouse over,
    /// pressed, disabled); a state without an image shows the normal image.
    /// </summary>
    public class ImageButton : Button
    {
        #region Dependency Properties

        public static readonly DependencyProperty BackgroundNormalProperty =
            DependencyProperty.Register("BackgroundNormal", typeof(ImageSource), typeof(ImageButton));

        public static readonly DependencyProperty BackgroundOverProperty =
            DependencyProperty.Register("BackgroundOver", typeof(ImageSource), typeof(ImageButton));

        public static readonly DependencyProperty BackgroundPressProperty =
            DependencyProperty.Register("BackgroundPress", typeof(ImageSource), typeof(ImageButton));

        public static readonly DependencyProperty BackgroundDisableProperty =
            DependencyProperty.Register("BackgroundDisable", typeof(ImageSource), typeof(ImageButton));

        #endregion

        #region Constants & Data

        /// <summary>
        /// Name of the Image in the template that shows the current state's image.
        /// </summary>
        private const string ImagePartName = "PART_Image";

        /// <summary>
        /// The template is only an Image, so the button has no chrome of its own.
        /// </summary>
        private static readonly ControlTemplate ImageTemplate = CreateTemplate();

        private Image _image;

        #endregion

        #region Constructors

        public ImageButton()
        {
            Template = ImageTemplate;
        }

        #endregion

        #region Public Properties

        public ImageSource BackgroundNormal
        {
            get { return (ImageSource)GetValue(BackgroundNormalProperty); }
            set { SetValue(BackgroundNormalProperty, value); }
        }

        public ImageSource BackgroundOver
        {
            get { return (ImageSource)GetValue(BackgroundOverProperty); }
            set { SetValue(BackgroundOverProperty, value); }
        }

        public ImageSource BackgroundPress
        {
            get { return (ImageSource)GetValue(BackgroundPressProperty); }
            set { SetValue(BackgroundPressProperty, value); }
        }

        public ImageSource BackgroundDisable
        {
            get { return (ImageSource)GetValue(BackgroundDisableProperty); }
            set { SetValue(BackgroundDisableProperty, value); }
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _image = GetTemplateChild(ImagePartName) as Image;
            UpdateImage();
        }

        /// <summary>
        /// A change of state or of any of the four images shows the image that now applies.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == IsEnabledProperty
                || e.Property == IsPressedProperty
                || e.Property == IsMouseOverProperty
                || e.Property == BackgroundNormalProperty
                || e.Property == BackgroundOverProperty
                || e.Property == BackgroundPressProperty
                || e.Property == BackgroundDisableProperty)
            {
                UpdateImage();
            }
        }

        #endregion

        #region Private Methods

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image), ImagePartName);
            image.SetValue(Image.StretchProperty, Stretch.None);

            ControlTemplate template = new ControlTemplate(typeof(ImageButton));
            template.VisualTree = image;
            return template;
        }

        /// <summary>
        /// Disabled comes first, then pressed, then mouse over.
        /// </summary>
        private void UpdateImage()
        {
            if (_image == null)
            {
                return;
            }

            ImageSource source = null;
            if (!IsEnabled)
            {
                source = BackgroundDisable;
            }
            else if (IsPressed)
            {
                source = BackgroundPress;
            }
            else if (IsMouseOver)
            {
                source = BackgroundOver;
            }

            _image.Source = source ?? BackgroundNormal;
        }

        #endregion
    }
}
