/*
 * Step container generated by AdvStepBar. It carries the step's Number text, plus a style value
 * and active and inactive brushes for its theme template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SCADA.CommonCtrl.WpfControl
{
    public class AdvStepBarItem : ContentControl
    {
        #region Number 属性
        /// <summary>
        /// AdvStepBar sets this to the 1-based position as text, e.g. "1" for the first step; with
        /// no default given, it stays null until numbered.
        /// </summary>
        public static readonly DependencyProperty NumberProperty = DependencyProperty.Register("Number", typeof(string), typeof(AdvStepBarItem));

        public string Number
        {
            get { return (string)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }
        #endregion
        public CommonLib.ControlStyle ControlStyle
        {
            get { return (CommonLib.ControlStyle)GetValue(ControlStyleProperty); }
            set { SetValue(ControlStyleProperty, value); }
        }

        public static readonly DependencyProperty ControlStyleProperty = DependencyProperty.Register("ControlStyle", typeof(CommonLib.ControlStyle), typeof(AdvStepBarItem), new PropertyMetadata(CommonLib.ControlStyle.Default));
        public Brush UnActiveBrushes
        {
            get { return (Brush)GetValue(UnActiveBrushesProperty); }
            set { SetValue(UnActiveBrushesProperty, value); }
        }

        /// <summary>
        /// Both brushes default to Silver, so active and inactive steps look alike unless one of
        /// them is set.
        /// </summary>
        public static readonly DependencyProperty UnActiveBrushesProperty = DependencyProperty.Register("UnActiveBrushes", typeof(Brush), typeof(AdvStepBarItem), new PropertyMetadata(Brushes.Silver));
        public Brush ActiveBrushes
        {
            get { return (Brush)GetValue(ActiveBrushesProperty); }
            set { SetValue(ActiveBrushesProperty, value); }
        }

        public static readonly DependencyProperty ActiveBrushesProperty = DependencyProperty.Register("ActiveBrushes", typeof(Brush), typeof(AdvStepBarItem), new PropertyMetadata(Brushes.Silver));
        /// <summary>
        /// Overrides the default style key so the item picks up its own theme style.
        /// </summary>
        static AdvStepBarItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvStepBarItem), new FrameworkPropertyMetadata(typeof(AdvStepBarItem)));

            var p = new StackPanel();

        }
    }



}
