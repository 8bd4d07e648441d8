/*
 * A WPF control that shows text in a templated TextBlock named PART_Text and scrolls it by
 * animating that part's Margin when it overflows its parent element. OnApplyTemplate finds the
 * part and points the single ThicknessAnimation at its Margin. Loaded, the control's own
 * SizeChanged and large size changes of the text each rebuild the storyboard through
 * InitAnimation. With NoWrap the text slides left across the parent; with wrapping it slides
 * upward. The Storyboard and animation are created once and reused on every rebuild.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SCADA.CommonCtrl.WpfControl
{
    public class SmartTextBlock : Control
    {
        #region Field

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(SmartTextBlock), new PropertyMetadata(null));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(SmartTextBlock), new PropertyMetadata("", TextPropertyChangedCallback));

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(SmartTextBlock), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty EnableAnimationProperty =
            DependencyProperty.Register("EnableAnimation", typeof(bool), typeof(SmartTextBlock), new PropertyMetadata(true));

        public static readonly DependencyProperty ForceAnimationProperty =
            DependencyProperty.Register("ForceAnimation", typeof(bool), typeof(SmartTextBlock), new PropertyMetadata(false));

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(double), typeof(SmartTextBlock), new PropertyMetadata(0D));
        #endregion

        #region Property
        private TextBlock PART_Text { get; set; }

        private readonly Storyboard sb;

        private ThicknessAnimation animation { get; set; }
        #endregion//Property

        #region 构造
        static SmartTextBlock()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SmartTextBlock), new FrameworkPropertyMetadata(typeof(SmartTextBlock)));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a TextBlock named PART_Text; if it is missing, FindName
            // gives null and the next line throws.
            PART_Text = (TextBlock)Template.FindName("PART_Text", this);
            textSize = PART_Text.RenderSize;
            PART_Text.SizeChanged += PART_Text_SizeChanged;
            // These target settings stay on the one animation object, which InitAnimation re-adds
            // to the storyboard on each rebuild.
            Storyboard.SetTargetName(animation, PART_Text.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(MarginProperty));

            InitAnimation();
        }
        /// <summary>
        /// Last render size of PART_Text, used to ignore small size changes.
        /// </summary>
        Size textSize;
        private void PART_Text_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A change of more than 10 units in either dimension rebuilds: width 200 to 205 is
            // ignored, 200 to 215 rebuilds. The stored size is updated either way, so many small
            // steps never add up to a rebuild.
            if (Math.Abs(e.NewSize.Width - textSize.Width) > 10 || Math.Abs(e.NewSize.Height - textSize.Height) > 10)
            {
                InitAnimation();
            }
            textSize = PART_Text.RenderSize;
        }
        public SmartTextBlock()
        {
            Loaded += SmartTextBlock_Loaded;
            // Created here because OnApplyTemplate sets targets on the animation and would fail if
            // it were still null.
            sb = new Storyboard();
            animation = new ThicknessAnimation();
            sb.Children.Add(animation);
            SizeChanged += SmartTextBlock_SizeChanged;
        }

        private void SmartTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            InitAnimation();
        }

        private void SmartTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            InitAnimation();
        }
        #endregion 构造

        #region DependencyProperty       
        public Object Icon
        {
            get { return GetValue(IconProperty); }

            set { SetValue(IconProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }
        /// <summary>
        /// Does nothing; a new Text reaches InitAnimation only through the size change it causes in
        /// PART_Text.
        /// </summary>
        private static void TextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        public bool EnableAnimation
        {
            get { return (bool)GetValue(EnableAnimationProperty); }
            set { SetValue(EnableAnimationProperty, value); }
        }
        public bool ForceAnimation
        {
            get { return (bool)GetValue(ForceAnimationProperty); }
            set { SetValue(ForceAnimationProperty, value); }
        }
        public double Duration
        {
            get { return (double)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }
        #endregion//DependencyProperty

        private void InitAnimation()
        {
            if (!EnableAnimation)
                return;
            if (PART_Text == null)
            {
                return;
            }
            // Stop and remove the previous run on the part, then empty the storyboard so each
            // branch can add the animation once.
            Thickness currentMargin = PART_Text.Margin;
            sb.Stop(PART_Text);
            sb.Remove(PART_Text);
            sb.Children.Clear();
            // The parent's actual size is taken as the visible area the text must fit.
            FrameworkElement container = (FrameworkElement)PART_Text.Parent;

            if (TextWrapping == TextWrapping.NoWrap)
            {
                if (container.ActualWidth < PART_Text.ActualWidth || ForceAnimation)
                {
                    double actualWidthF = PART_Text.ActualWidth * -1;
                    // Speed is 1.3 × FontSize units per second over the full travel. Example: text
                    // 300 wide, parent 100, FontSize 20 gives 400 / 26 ≈ 15.4 s.
                    double duration = (PART_Text.ActualWidth + container.ActualWidth) / (FontSize * 1.3D);
                    // Starts with the text just past the parent's right edge and ends when its
                    // right edge passes the left edge, with a left margin of −300 in the example.
                    animation.From = new Thickness(container.ActualWidth, 0, 0, 0);
                    animation.To = new Thickness(actualWidthF, 0, 0, 0);
                    if (Duration <= 0D)
                    {
                        animation.Duration = TimeSpan.FromSeconds(duration);
                    }
                    else
                    {
                        animation.Duration = TimeSpan.FromSeconds(Duration);
                    }

                    animation.RepeatBehavior = RepeatBehavior.Forever;
                    animation.BeginTime = new TimeSpan();
                    sb.Children.Add(animation);
                    sb.Begin(PART_Text);
                }
                else
                {
                    // When the text fits, the margin returns to zero over 0.1 s, starting from
                    // the margin shown before the rebuild.
                    animation.From = currentMargin;
                    animation.To = new Thickness(0d);
                    animation.Duration = TimeSpan.FromSeconds(0.1D);
                    animation.RepeatBehavior = new RepeatBehavior(TimeSpan.Zero);
                    animation.BeginTime = new TimeSpan();
                    sb.Children.Add(animation);
                    sb.Begin(PART_Text);
                }
            }
            else
            {
                double differenceTop = container.ActualHeight - PART_Text.ActualHeight;
                // Example: FontSize 10, parent 50 high, text 76 high and 130 wide. The difference
                // is −26, |−26 / 13| = 2, and 130 / 10 / 1.3 = 10, so 5 × 2 × 10 / 10 = 10 s.
                double durationTop = 5 * (Math.Abs(differenceTop / (FontSize * 1.3D))) * (PART_Text.ActualWidth / FontSize / 1.3) / 10;
                if (differenceTop < 0 || ForceAnimation)
                {
                    // One more line height is added so the last line scrolls fully out: −26 − 13 =
                    // −39.
                    differenceTop -= FontSize * 1.3D;
                    animation.From = new Thickness(0);
                    animation.To = new Thickness(0, differenceTop, 0, 0);
                    if (Duration <= 0D)
                    {
                        animation.Duration = TimeSpan.FromSeconds(durationTop);
                    }
                    else
                    {
                        animation.Duration = TimeSpan.FromSeconds(Duration);
                    }
                    animation.RepeatBehavior = RepeatBehavior.Forever;
                    animation.BeginTime = new TimeSpan();
                    sb.Children.Add(animation);
                    sb.Begin(PART_Text);
                }
                else
                {
                    sb.Stop();
                    // No animation is added in this branch, so the margin is reset directly.
                    PART_Text.Margin = new Thickness(0);
                }
            }
        }

    }
}
