/*
 * Alert panel whose text is bound through a dependency property and whose colors follow the system
 * high-contrast state. The constructor creates three brushes, colors them, and attaches them to
 * the label and border. Each render reapplies the scheme to the same brush objects, so a
 * high-contrast change made while the panel is visible shows up on the next render.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DE.Model;
using DE.Model.Utils;
using DE.Model.Events;

namespace DE.View.Utils
{
    /// <summary>
    /// AlertPanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AlertPanel : UserControl
    {
        #region properties

        /// <summary>
        /// 보여지는 텍스트
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so the default is null and changes run no callback.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(AlertPanel));

        /// <summary>
        /// 경고 패널의 배경색
        /// </summary>
        private static readonly Color BorderBackgroundColor = Color.FromArgb(208, 0, 0, 0);

        /// <summary>
        /// 경고 패널의 테두리 색상
        /// </summary>
        private static readonly Color BorderColor = Colors.Black;

        /// <summary>
        /// 일반적인 환경에서의 테두리의 Corner(모서리)의 비율
        /// </summary>
        protected static readonly CornerRadius NormalCornerRadius = new CornerRadius(5);

        /// <summary>
        /// 고대비 환경에서의 테두리의 Corner(모서리)의 비율
        /// </summary>
        protected static readonly CornerRadius HCCornerRadius = new CornerRadius(0);
        #endregion

        #region variable
        /// <summary>
        /// These brushes are attached to the controls once and never replaced. Later updates only
        /// change their Color, which the controls pick up without being reassigned.
        /// </summary>
        SolidColorBrush BorderBackgroundBrush = new SolidColorBrush();
        SolidColorBrush BorderFrameBrush = new SolidColorBrush();
        SolidColorBrush LabelForegroundBrush = new SolidColorBrush();
        #endregion

        public AlertPanel()
        {
            InitializeComponent();

            // The colors are set before the brushes are attached, so the first render already uses
            // the right scheme.
            UpdateHighContrast();
            
            AlertLabel.Foreground = LabelForegroundBrush;

            LabelBorder.Background = BorderBackgroundBrush;
            LabelBorder.BorderBrush = BorderFrameBrush;
        }

        /// <summary>
        /// rendering을 해야 할 때 고대비상태를 업데이트 한다
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // The check runs after the base render on every render pass, which keeps the colors in
            // step with the current high-contrast state.
            UpdateHighContrast();
        }

        /// <summary>
        /// 고대비 상태에 맞추어 경고 패널을 다시 표시한다
        /// </summary>
        private void UpdateHighContrast()
        {
            // NONE uses a translucent black box with white text and rounded corners; the alpha is
            // 208 of 255, about 82% opaque. BLACK and WHITE both use the system control colors
            // with square corners. Any other status leaves the current colors unchanged.
            switch (HighContrastDetector.Instance.Status)
            {
                case HIGH_CONTRAST_STATUS.NONE:
                    BorderBackgroundBrush.Color = BorderBackgroundColor;
                    BorderFrameBrush.Color = BorderColor;
                    LabelForegroundBrush.Color = Colors.White;
                    LabelBorder.CornerRadius = NormalCornerRadius;
                    break;
                case HIGH_CONTRAST_STATUS.BLACK:
                case HIGH_CONTRAST_STATUS.WHITE:
                    BorderBackgroundBrush.Color = SystemColors.ControlColor;
                    BorderFrameBrush.Color = SystemColors.ControlTextColor;
                    LabelForegroundBrush.Color = SystemColors.ControlTextColor;
                    LabelBorder.CornerRadius = HCCornerRadius;
                    break;
            }

        }
    }
}
