/*
 * Slides a flag button up and down by animating its Y dependency property, which is copied into
 * the top margin. FlyIn and FlyOut animate from the current Y to 0 or to minus HEIGHT at a fixed
 * time per pixel, while Show and Hide jump there at once. Each of the four also sets whether the
 * flag can take keyboard focus.
 */
using DE.View.Utils;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace DE.View
{
    public partial class BookmarkFlag : ImageButton
    {
        public static int WIDTH = 34;
        public static int HEIGHT = 53;

        /// <summary>
        /// Integer division: 200 / 53 gives 3, so each pixel of travel takes 3 ms. HEIGHT is read
        /// only once, when the class initializes.
        /// </summary>
        private static double TimePerPixel = 200 / HEIGHT;

        public static readonly DependencyProperty YProperty = DependencyProperty.Register(
            "Y",
            typeof(double),
            typeof(BookmarkFlag),
            new PropertyMetadata(OnYChanged)
        );

        static void OnYChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BookmarkFlag bf = (BookmarkFlag)sender;
                bf.CoerceValue(YProperty);
                // Y = 0 leaves the flag in place, and Y = -53 lifts it by its full height.
                bf.Margin = new Thickness(bf.Margin.Left, bf.Y, bf.Margin.Right, bf.Margin.Bottom);
        }

        public BookmarkFlag()
        { InitializeComponent(); }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new DE.View.Automation.BookmarkButtonAutomationPeer(this);
        }

        public void FlyIn()
        {
            Focusable = true;
            DoubleAnimation a = new DoubleAnimation();
            a.From = this.Y;
            a.To = 0;
            // From Y = -53 this is 53 * 3 = 159 ms. Starting from the current Y lets an
            // interrupted FlyOut turn back from where it is.
            a.Duration = new Duration(TimeSpan.FromMilliseconds((a.To - a.From).Value * TimePerPixel));
            a.FillBehavior = FillBehavior.HoldEnd;
            this.BeginAnimation(YProperty, a);
        }

        public void FlyOut()
        {
            Focusable = false;
            DoubleAnimation a = new DoubleAnimation();
            a.From = this.Y;
            a.To = -HEIGHT;
            a.Duration = new Duration(TimeSpan.FromMilliseconds((a.From - a.To).Value * TimePerPixel));
            a.FillBehavior = FillBehavior.HoldEnd;
            this.BeginAnimation(YProperty, a);
        }

        public void Show()
        {
            Focusable = true;
            DoubleAnimation a = new DoubleAnimation();
            a.From = this.Y;
            a.To = 0;
            // A zero-length animation is used instead of setting Y, because a held animation value
            // would override a local value.
            a.Duration = new Duration(new TimeSpan(0));
            a.FillBehavior = FillBehavior.HoldEnd;
            this.BeginAnimation(YProperty, a);
        }

        public void Hide()
        {
            Focusable = false;
            DoubleAnimation a = new DoubleAnimation();
            a.From = this.Y;
            a.To = -HEIGHT;
            a.Duration = new Duration(new TimeSpan(0));
            a.FillBehavior = FillBehavior.HoldEnd;
            this.BeginAnimation(YProperty, a);
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }
    }
}
