/*
 * A CheckBox subclass that gets its own default theme style and carries a bindable LabelStyle
 * setting.
 */
using SCADA.CommonLib;
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.WpfControl
{
    public class SmartLabel : System.Windows.Controls.CheckBox
    {
        static SmartLabel()
        {
            // Makes WPF look up the default style keyed by SmartLabel instead of reusing the
            // CheckBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SmartLabel), new FrameworkPropertyMetadata(typeof(SmartLabel)));
        }

        /// <summary>
        /// Falls back to ControlStyle.Default when no value is set.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
       DependencyProperty.Register("LabelStyle", typeof(ControlStyle), typeof(SmartLabel), new PropertyMetadata(ControlStyle.Default));

        /// <summary>
        /// Chỉ dùng cho Check Edit
        /// </summary>
        public ControlStyle LabelStyle
        {
            get { return (ControlStyle)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }
    }
}
