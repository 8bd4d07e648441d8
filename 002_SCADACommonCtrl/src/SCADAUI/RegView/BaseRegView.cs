/*
 * Base class for register display controls that declares one shared set of dependency properties:
 * the title and its font size and width, whether the title and the register name are shown, the
 * display model and the register to write back to. Derived views and their XAML bind to these
 * names. Each CLR property only forwards to GetValue and SetValue. WPF bindings and styles call
 * those methods directly, so logic placed in a wrapper would be skipped; property metadata
 * callbacks are the place for side effects.
 */
using SCADA.Drive;
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.SCADAUI.RegView
{
    public class BaseRegView : UserControl
    {
        /// <summary>
        /// The register name is hidden by default, while ShowTitle defaults to true.
        /// </summary>
        public static readonly DependencyProperty ShowRegNameProperty =
          DependencyProperty.Register("ShowRegName", typeof(bool), typeof(BaseRegView), new PropertyMetadata(false));

        public bool ShowRegName
        {
            get { return (bool)GetValue(ShowRegNameProperty); }
            set { SetValue(ShowRegNameProperty, value); }
        }

        /// <summary>
        /// The default must be the double literal 12.0: WPF rejects a default whose type differs
        /// from the registered type, so an int 12 would throw at registration.
        /// </summary>
        public static readonly DependencyProperty TitleFontSizeProperty =
           DependencyProperty.Register("TitleFontSize", typeof(double), typeof(BaseRegView), new PropertyMetadata(12.0));

        public double TitleFontSize
        {
            get { return (double)GetValue(TitleFontSizeProperty); }
            set { SetValue(TitleFontSizeProperty, value); }
        }

        public static readonly DependencyProperty ShowTitleProperty =
            DependencyProperty.Register("ShowTitle", typeof(bool), typeof(BaseRegView), new PropertyMetadata(true));

        public bool ShowTitle
        {
            get { return (bool)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(BaseRegView), new PropertyMetadata(null));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty DisplayModelProperty =
            DependencyProperty.Register("DisplayModel", typeof(DisplayModel), typeof(BaseRegView), new PropertyMetadata(null));

        public DisplayModel DisplayModel
        {
            get { return (DisplayModel)GetValue(DisplayModelProperty); }
            set { SetValue(DisplayModelProperty, value); }
        }

        /// <summary>
        /// The NaN default lets WPF size the title automatically, which is the usual Auto meaning
        /// for a width.
        /// </summary>
        public static readonly DependencyProperty TitleWidthProperty =
            DependencyProperty.Register("TitleWidth", typeof(double), typeof(BaseRegView), new PropertyMetadata(double.NaN));

        public double TitleWidth
        {
            get { return (double)GetValue(TitleWidthProperty); }
            set { SetValue(TitleWidthProperty, value); }
        }

        /// <summary>
        /// Register used for writing values back; it is null until one is assigned.
        /// </summary>
        public static readonly DependencyProperty WriteBackRegProperty =
            DependencyProperty.Register("WriteBackReg", typeof(RegInfo), typeof(BaseRegView), new PropertyMetadata(null));

        public RegInfo WriteBackReg
        {
            get { return (RegInfo)GetValue(WriteBackRegProperty); }
            set { SetValue(WriteBackRegProperty, value); }
        }
    }
}
