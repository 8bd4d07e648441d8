/*
 * Settings object for how registers are displayed: the display mode for bool registers, the styles
 * for the active and inactive states, whether the register name is shown, and the item width. Each
 * setter raises a change notification only when the value actually changes. DisplayIndex 1 to 5 in
 * the attributes sets their order in the generated editor. The defaults are Switch mode, Success
 * when active, Default when inactive, name shown and width 240.
 */
using System.Windows;
using System.Windows.Controls;
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.SCADAUI.RegView
{
    public class RegStyleModel : ObservableObject
    {
        private BoolRegUIMode _BoolRegUIMode = BoolRegUIMode.Switch;
        [AutoViewProperty("Bool显示", Icon = "Modern.TypeBit", DisplayIndex = 1)]
        public BoolRegUIMode BoolRegUIMode
        {
            get { return _BoolRegUIMode; }
            set
            {
                if (value != _BoolRegUIMode)
                {
                    _BoolRegUIMode = value;
                    OnPropertyChanged(nameof(BoolRegUIMode));
                }
            }
        }

        private ControlStyle _ActiveStyle = ControlStyle.Success;
        [AutoViewProperty("激活样式", Icon = "Material.ToggleSwitchOutline", DisplayIndex = 2)]
        public ControlStyle ActiveStyle
        {
            get { return _ActiveStyle; }
            set
            {
                if (value != _ActiveStyle)
                {
                    _ActiveStyle = value;
                    // This notification uses a string literal instead of nameof, so renaming the
                    // property also means updating this string, or bindings to it stop refreshing.
                    OnPropertyChanged("ActiveStyle");
                }
            }
        }

        private ControlStyle _UnActiveStyle = ControlStyle.Default;
        [AutoViewProperty("非激活样式", Icon = "Material.ToggleSwitchOffOutline", DisplayIndex = 3)]
        public ControlStyle UnActiveStyle
        {
            get { return _UnActiveStyle; }
            set
            {
                if (value != _UnActiveStyle)
                {
                    _UnActiveStyle = value;
                    OnPropertyChanged(nameof(UnActiveStyle));
                }
            }
        }

        private bool _ShowRegName = true;
        [AutoViewProperty("显示寄存器", Icon = "Material.ToggleSwitchOffOutline", DisplayIndex = 4)]
        public bool ShowRegName
        {
            get { return _ShowRegName; }
            set
            {
                if (value != _ShowRegName)
                {
                    _ShowRegName = value;
                    OnPropertyChanged(nameof(ShowRegName));
                }
            }
        }

        private double _ItemWidth = 240;
        [AutoViewProperty("控件宽度", Icon = "Material.ArrowExpandHorizontal", DisplayIndex = 5)]
        public double ItemWidth
        {
            get { return _ItemWidth; }
            set
            {
                if (value != _ItemWidth)
                {
                    _ItemWidth = value;
                    OnPropertyChanged(nameof(ItemWidth));
                }
            }
        }
    }
}
