/*
 * Control that exposes two register properties, OKReg and NGReg, for its template to bind to. The
 * static constructor overrides DefaultStyleKey with its own type, so WPF looks up its look in a
 * default style keyed by ResultRegView in the theme resources, not in the UserControl style.
 */
using SCADA.Drive;
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.SCADAUI
{
    public class ResultRegView:UserControl
    {
        static ResultRegView() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResultRegView),new FrameworkPropertyMetadata(typeof(ResultRegView)));
        }

        public static readonly DependencyProperty OKRegProperty =
            DependencyProperty.Register("OKReg", typeof(RegInfo), typeof(ResultRegView), new PropertyMetadata(null));
        public  RegInfo OKReg
        {
            get {
                // The property is registered as RegInfo, so the as-cast yields either the register
                // or null.
                return this.GetValue(OKRegProperty) as RegInfo;
            }
            set
            {
                this.SetValue(OKRegProperty, value);
            }
        }

        public static readonly DependencyProperty NGRegProperty =
            DependencyProperty.Register("NGReg", typeof(RegInfo), typeof(ResultRegView), new PropertyMetadata(null));
        public  RegInfo NGReg
        {
            get
            {
                return this.GetValue(NGRegProperty) as RegInfo;
            }
            set
            {
                this.SetValue(NGRegProperty, value);
            }
        }
    }
}
