/*
 * Defines an abstract WPF button whose preset kind gives it a caption that follows a resource key,
 * an icon and a colour style, and which can also take all its settings from a command object.
 * Changing ButtonKind runs a single callback in a fixed order: it points DefaultTitle at the
 * kind's resource key, may move ButtonStyle to the kind's colour, builds the icon from the
 * resulting style, and then makes the icon turn silver while the button is disabled. Setting
 * DelegateCommand makes the command the DataContext and binds the button's properties to it, and
 * the ButtonKind binding runs the same kind callback. A held left button starts a DispatcherTimer.
 * If the timer fires before release, the button sets IsLongPress and raises LongPress, and the
 * next click is replaced by LongPressRelease. The timer field and the IsLongPress flag are shared
 * by the mouse handlers and OnClick, so the release handler must drop the timer before the base
 * class raises the click.
 */
using SCADA.CommonCtrl.WpfHelper;
using SCADA.CommonCtrl.Wpf;
using SCADA.CommonLib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// Derives from Button, so Click, Command and CommandParameter behave as in any WPF button,
    /// except where OnClick below turns a long press into a LongPressRelease event.
    /// </summary>
    public abstract class BaseIconButton : Button
    {
        #region 按钮类型

        /// <summary>
        /// Setting this runs ButtonKindPropertyChanged, which is where titles, icons and styles
        /// come from; the callback does not run for the registered default, so a button whose kind
        /// never changes gets none of them.
        /// </summary>
        public ButtonKind ButtonKind
        {
            get => (ButtonKind)GetValue(ButtonKindProperty);
            set => SetValue(ButtonKindProperty, value);
        }

        /// <summary>
        /// Defaults to ButtonKind.Normal; the callback receives both the old and the new kind, and
        /// it needs the old one to decide whether to overwrite ButtonStyle.
        /// </summary>
        public static readonly DependencyProperty ButtonKindProperty =
            DependencyProperty.Register("ButtonKind", typeof(ButtonKind), typeof(BaseIconButton),
                new PropertyMetadata(ButtonKind.Normal,
                    ButtonKindPropertyChanged));
        #endregion

        #region 内容对齐方式

        /// <summary>
        /// Defaults to ContentLeft; when DelegateCommand is set, this is bound to the command's
        /// DisplayModel path.
        /// </summary>
        public DisplayModel DisplayModel
        {
            get => (DisplayModel)GetValue(DisplayModelProperty);
            set => SetValue(DisplayModelProperty, value);
        }

        public static readonly DependencyProperty DisplayModelProperty =
            DependencyProperty.Register("DisplayModel", typeof(DisplayModel), typeof(BaseIconButton),
                new PropertyMetadata(DisplayModel.ContentLeft));
        #endregion

        #region  DefaultTitle

        /// <summary>
        /// Holds the caption for the current kind. For preset kinds it is set with
        /// SetResourceReference, so it tracks the resource under keys such as Btn_New and picks up
        /// a new value whenever that resource is replaced, as a localized dictionary swap would do.
        /// </summary>
        public static readonly DependencyProperty DefaultTitleProperty =
            DependencyProperty.Register("DefaultTitle", typeof(string), typeof(BaseIconButton), new PropertyMetadata(""));

        public string DefaultTitle
        {
            get => (string)GetValue(DefaultTitleProperty);
            set => SetValue(DefaultTitleProperty, value);
        }

        #endregion

        #region 默认Icon的颜色

        private Brushes DefaultIconBrushes { get; set; }

        /// <summary>
        /// Runs on every change of ButtonKind, including a change driven by the binding to a
        /// command. For each preset kind it sets the title resource reference, possibly the style,
        /// and then the icon. Afterwards it wires up the disabled look on whatever Icon is current.
        /// </summary>
        private static void ButtonKindPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Both values arrive boxed as ButtonKind; the old kind is unboxed because the decision
            // in oldInit depends on it.
            if (e.NewValue is ButtonKind kind &&
                e.OldValue is ButtonKind oldKind)
            {
                // The cast cannot fail, because the property is registered on BaseIconButton and
                // the callback only runs on instances of it or of derived classes.
                var baseButton = (BaseIconButton)d;
                // True when the old kind's integer value is not 0, or when ButtonStyle still holds
                // its default Normal; only then does the kind replace the style. Example: with
                // ButtonStyle set to Primary and a first change away from a kind whose value is 0,
                // oldInit is false and Primary stays. A later change away from a kind with a
                // nonzero value applies the new kind's colour whatever style was set.
                var oldInit = (int)oldKind != 0 || baseButton.ButtonStyle == ControlStyle.Normal;
                // A kind with no case here changes nothing in the switch, but the icon hookup
                // after the switch still runs on the current Icon.
                switch (kind)
                {
                    // Normal and ImageButton only adjust the style; they leave DefaultTitle and
                    // Icon as the previous kind set them.
                    case ButtonKind.Normal:
                        if (oldInit)
                        {
                            // SetCurrentValue changes the effective style without removing a
                            // binding on ButtonStyle, so a style bound from a command keeps its
                            // binding and follows the source again when it changes.
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        break;
                    case ButtonKind.ImageButton:
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        break;
                    case ButtonKind.AddButton:
                        // Every preset kind keeps the same order: title resource, then style, then
                        // icon. The icon is created after the style so that NormalIcon.CreateIcon
                        // receives the kind's colour; creating it first would build it with the
                        // previous style.
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_New");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        // Assigning Icon through its setter stores a local value, and that local
                        // value takes the place of any one-way binding on Icon, including the one
                        // made from a command.
                        baseButton.Icon = NormalIcon.CreateIcon("PlusCircleOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.InsertButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Insert");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("PlaylistPlus", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.UpLoadButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_UpLoad");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Upload", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.DownLoadButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_DownLoad");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Download", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.DeleteButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Delete");
                        if (oldInit)
                        {
                            // Delete, Trash and Stop use Error, Cancel, Reset, Clear and Pause use
                            // Warn, OK uses Primary, and every other preset kind uses Light, each
                            // only when oldInit allows.
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Error);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("PlaylistRemove", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.CancelButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Cancel");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Warn);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("CloseCircle", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.ExportButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Export");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("FileExportOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.ImportButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Import");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("FileImportOutline", baseButton.ButtonStyle);
                        break;
                    // Same steps as the other kinds; here the title key is Btn_OK and the colour
                    // is Primary.
                    case ButtonKind.OkButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_OK");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Primary);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("CheckCircleOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.QueryButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Query");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Magnify", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.PrintButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Print");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        // Some icon names carry a "Material." prefix and others are bare; each
                        // string is passed to NormalIcon.CreateIcon unchanged, so it must match
                        // what that method accepts.
                        baseButton.Icon = NormalIcon.CreateIcon("Material.PrinterOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.PreviewButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Preview");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("EyeOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.TrashButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Trash");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Error);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("TrashCanOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.ResetButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Reset");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Warn);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("ReloadAlert", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.ReloadButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Reload");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Reload", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.ClearButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Clear");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Warn);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("NotificationClearAll", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.StopButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Stop");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Error);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("StopCircleOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.PauseButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Pause");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Warn);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("PauseCircleOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.StartButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Start");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("PlayCircleOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.SetUpButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Setup");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("CogOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.SaveButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Save");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        // Another prefixed icon name, handed over as written, as for
                        // PrinterOutline.
                        baseButton.Icon = NormalIcon.CreateIcon("Material.ContentSaveOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.OpenButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Open");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("FolderOpen", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.PhoneButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Phone");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Cellphone", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.EditButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Edit");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Pencil", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.LogInButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Login");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Login", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.LogOffButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Logoff");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Logout", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.ShopingButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Shopping");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("CartArrowDown", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.BullButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Bull");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("BullhornOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.FileButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_File");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        // Prefixed icon name again; the title key Btn_File is independent of the
                        // icon name.
                        baseButton.Icon = NormalIcon.CreateIcon("Material.FileDocumentOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.MoneyButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Money");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Cash", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.GlobalButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Global");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Web", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.UnDoButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Undo");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Undo", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.CopyButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Copy");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("ContentCopy", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.PasteButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Paste");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("ContentPaste", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.FolderButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Folder");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("FolderOpenOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.UpButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Up");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("ArrowUp", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.LeftButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Left");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("ArrowLeft", baseButton.ButtonStyle);
                        break;
                    // The enum member is spelled RigthButton, while the resource key it uses is
                    // Btn_Right.
                    case ButtonKind.RigthButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Right");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("ArrowRight", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.DownButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Down");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("ArrowDown", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.ComButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Com");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("SerialPort", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.EthernetButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Ethernet");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Ethernet", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.InfoButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Info");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("InformationOutline", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.ChartLineButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_LineChart");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("ChartLine", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.ChartBarButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_BarChart");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("ChartBar", baseButton.ButtonStyle);
                        break;
                    case ButtonKind.ListButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_List");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("FormatListNumbered", baseButton.ButtonStyle);
                        break;
                    // The enum member and its resource key both use the spelling Excute, so a
                    // resource dictionary must provide Btn_Excute for this caption.
                    case ButtonKind.ExcuteButton:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Excute");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("Flash", baseButton.ButtonStyle);
                        break;
                    // Unlike the other members, this one has no Button suffix; it follows the same
                    // three steps with key Btn_Camera.
                    case ButtonKind.Camera:
                        baseButton.SetResourceReference(DefaultTitleProperty, "Btn_Camera");
                        if (oldInit)
                        {
                            baseButton.SetCurrentValue(ButtonStyleProperty, ControlStyle.Light);
                        }
                        baseButton.Icon = NormalIcon.CreateIcon("CameraOutline", baseButton.ButtonStyle);
                        break;
                }
                // Runs after the switch for every kind, so the disabled look goes onto whatever
                // Icon is current, whether it was just built or left from before.
                if (baseButton is {} btn)
                {
                    // Only an icon shaped as a Viewbox whose Child is a ContentControl gets the
                    // disabled look; any other Icon object, or null, is left as it is.
                    if (btn.Icon is Viewbox { Child: ContentControl content })
                    {
                        // Binds the glyph's IsEnabled to the button's, so the content follows the
                        // button when the button is enabled or disabled.
                        content.SetBinding(IsEnabledProperty, new Binding("IsEnabled")
                        {
                            Source = btn
                        });
                        // A fresh Style is built on every kind change and assigned to
                        // content.Style, replacing any style the content had before.
                        Style st = new Style() { TargetType = typeof(ContentControl) };
                        // The trigger watches the button's IsEnabled rather than the content's.
                        // While it is false, the trigger sets Foreground to Silver; when it turns
                        // true again, the setter is withdrawn and Foreground returns to its
                        // earlier value.
                        DataTrigger dataTrigger = new DataTrigger
                        {
                            Binding = new Binding("IsEnabled") { Source = btn },
                            Value = false
                        };
                        dataTrigger.Setters.Add(new Setter { Property = ForegroundProperty, Value = Brushes.Silver });
                        st.Triggers.Add(dataTrigger);
                        content.Style = st;
                    }
                }
            }
        }
        #endregion

        #region Title

        /// <summary>
        /// Defaults to null, unlike DefaultTitle, which defaults to an empty string; when
        /// DelegateCommand is set, this is bound to the command's Title.
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(BaseIconButton), new PropertyMetadata(null));

        #endregion

        #region Style

        /// <summary>
        /// Defaults to Normal. ButtonKindPropertyChanged treats Normal as a style not yet chosen
        /// when it decides whether to apply the kind's colour, and it reads this value to build the
        /// icon.
        /// </summary>
        public ControlStyle ButtonStyle
        {
            get => (ControlStyle)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        public static readonly DependencyProperty ButtonStyleProperty =
            DependencyProperty.Register("ButtonStyle", typeof(ControlStyle), typeof(BaseIconButton),
                new PropertyMetadata(ControlStyle.Normal));

        #endregion

        #region DelegateCommand

        /// <summary>
        /// Setting this makes the command the source of the button's configuration as well as its
        /// action.
        /// </summary>
        public DelegateCommand DelegateCommand
        {
            get => (DelegateCommand)GetValue(DelegateCommandProperty);
            set => SetValue(DelegateCommandProperty, value);
        }

        public static readonly DependencyProperty DelegateCommandProperty =
            DependencyProperty.Register("DelegateCommand", typeof(DelegateCommand), typeof(BaseIconButton), new PropertyMetadata(null, DelegateCommandPropertyChanged));

        /// <summary>
        /// Makes the command the DataContext, so every binding created below has no Source and
        /// resolves its path on the command. This replaces the DataContext the button would
        /// otherwise inherit, for the button and for content bound inside it. Command is also
        /// assigned, so an ordinary click executes the command.
        /// </summary>
        private static void DelegateCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value, or a value that is not a DelegateCommand, does nothing, so the
            // DataContext and bindings from an earlier command stay in place.
            if (e.NewValue is DelegateCommand command)
            {
                var baseButton = (BaseIconButton)d;
                baseButton.DataContext = command;
                baseButton.Command = command;
                // A path that the command does not expose leaves its target at the property
                // default.
                baseButton.SetBinding(TitleProperty, new Binding("Title"));
                baseButton.SetBinding(ToolTipProperty, new Binding("ToolTip"));
                baseButton.SetBinding(IconProperty, new Binding("Icon"));
                // ButtonStyle is bound before ButtonKind. So when the ButtonKind binding below
                // triggers ButtonKindPropertyChanged, the command's style is already in effect,
                // and it decides oldInit: a command style other than Normal survives a change away
                // from a kind whose value is 0.
                baseButton.SetBinding(ButtonStyleProperty, new Binding("ButtonStyle"));
                // This binding can run ButtonKindPropertyChanged immediately. For a preset kind,
                // that callback assigns Icon locally, which takes the place of the Icon binding
                // made two lines earlier.
                baseButton.SetBinding(ButtonKindProperty, new Binding("ButtonKind"));
                baseButton.SetBinding(DisplayModelProperty, new Binding("DisplayModel"));
                // CommandParameter also comes from the command, so the parameter passed to the
                // command is whatever the command object exposes under that name.
                baseButton.SetBinding(CommandParameterProperty, new Binding("CommandParameter"));
            }
        }
        #endregion

        #region Image

        /// <summary>
        /// Typed as object so any content can serve as the icon. ButtonKindPropertyChanged fills it
        /// from NormalIcon.CreateIcon, and only a Viewbox holding a ContentControl gets the silver
        /// disabled look.
        /// </summary>
        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(BaseIconButton), new PropertyMetadata(null));

        #endregion

        #region 长按

        /// <summary>
        /// Milliseconds a left button must be held before it counts as a long press; the default is
        /// 500. The value is read when a press starts, so a change takes effect from the next
        /// press.
        /// </summary>
        public int LongPressTime
        {
            get => (int)GetValue(LongPressTimeProperty);
            set => SetValue(LongPressTimeProperty, value);
        }
        public static readonly DependencyProperty LongPressTimeProperty =
            DependencyProperty.Register("LongPressTime", typeof(int), typeof(BaseIconButton), new PropertyMetadata(500));

        /// <summary>
        /// Set by the timer tick and cleared by OnClick; while it is true, the next OnClick raises
        /// LongPressRelease instead of a normal click.
        /// </summary>
        public bool IsLongPress
        {
            get => (bool)GetValue(IsLongPressProperty);
            set => SetValue(IsLongPressProperty, value);
        }
        public static readonly DependencyProperty IsLongPressProperty =
            DependencyProperty.Register("IsLongPress", typeof(bool), typeof(BaseIconButton), new PropertyMetadata(false));

        /// <summary>
        /// Bubbles from the button to its ancestors and is raised at most once per press, when the
        /// timer fires.
        /// </summary>
        public static readonly RoutedEvent LongPressEvent =
            EventManager.RegisterRoutedEvent("LongPress", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BaseIconButton));

        public event RoutedEventHandler LongPress
        {
            add => AddHandler(LongPressEvent, value);
            remove => RemoveHandler(LongPressEvent, value);
        }

        /// <summary>
        /// Raised from OnClick in place of the normal click when the press outlasted LongPressTime,
        /// so a long press yields LongPress while held and LongPressRelease when released.
        /// </summary>
        public static readonly RoutedEvent LongPressReleaseEvent =
            EventManager.RegisterRoutedEvent("LongPressRelease", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BaseIconButton));

        public event RoutedEventHandler LongPressRelease
        {
            add => AddHandler(LongPressReleaseEvent, value);
            remove => RemoveHandler(LongPressReleaseEvent, value);
        }

        /// <summary>
        /// Non-null from a left-button press until the next release; while it is set, a second
        /// press does not start another timer.
        /// </summary>
        private DispatcherTimer? _pressDispatcherTimer;
        /// <summary>
        /// Runs once per press. The timer is stopped here so it cannot tick again, but the field
        /// stays set until the button is released.
        /// </summary>
        private void OnDispatcherTimeOut(object? sender, EventArgs e)
        {
            // IsLongPress is set before LongPress is raised, so handlers of LongPress already see
            // it as true.
            IsLongPress = true;
            _pressDispatcherTimer?.Stop();
            RaiseEvent(new RoutedEventArgs(LongPressEvent));
        }
        /// <summary>
        /// Keeps the base Button press handling first, then starts the long-press timer only if
        /// none is pending.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (_pressDispatcherTimer == null)
            {
                _pressDispatcherTimer = new DispatcherTimer();
                _pressDispatcherTimer.Tick += OnDispatcherTimeOut;
                // Example: with LongPressTime at 500, this is new TimeSpan(0,0,0,0,500), half a
                // second. A negative value gives a negative TimeSpan, which the
                // DispatcherTimer.Interval setter rejects with an exception.
                _pressDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, LongPressTime);
                _pressDispatcherTimer.Start();
            }
        }
        /// <summary>
        /// Stops and drops the timer before calling the base, because in ClickMode.Release the base
        /// release handling calls OnClick. A release before LongPressTime has elapsed therefore
        /// cancels the pending tick, IsLongPress stays false, and the result is a normal click.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            _pressDispatcherTimer?.Stop();
            _pressDispatcherTimer = null;
            base.OnMouseLeftButtonUp(e);
        }
        /// <summary>
        /// Chooses between a normal click and a long-press release. Example with the default 500:
        /// if the button is held 300 ms, there is no tick and IsLongPress is false, so base.OnClick
        /// raises Click and runs Command. If it is held 800 ms, the tick at 500 ms raised LongPress
        /// and set the flag, so release raises LongPressRelease and neither Click nor Command runs.
        /// </summary>
        protected override void OnClick()
        {
            if (!IsLongPress)
                base.OnClick();
            else
            {
                RaiseEvent(new RoutedEventArgs(LongPressReleaseEvent));
                // The flag is cleared only after the event is raised, so LongPressRelease handlers
                // still see it as true and the next press starts from false.
                IsLongPress = false;
            }
        }
        #endregion
    }
}
