/*
 * View model for editing one register annotation: Create copies a RegAnnotation into its
 * properties and CopyToModel writes the edited values back. Each setter stores the value and
 * raises a change notification only when the value differs. ViewType drives everything else. Scale
 * and Offset read as null for the String type, StringLength and StringEncoding read as null for
 * every other type, the two visibility properties switch the matching editor rows, and the
 * byte-order choices come from a static table keyed by ViewType. Changing ViewType resets
 * ByteSequence to 0 and re-notifies every dependent property.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using SCADA.CommonLib;
using SCADA.Drive;

namespace SCADA.CommonCtrl.SCADAUI
{
    // 视图模型类
    class RegAnnotationEidtViewModel:ObservableObject
    {
        /// <summary>
        /// Shown read-only in the editor, and CopyToModel does not write it back.
        /// </summary>
        private RegKind _RegKind;
        /// <summary>
        /// 寄存器类型
        /// </summary>
        [AutoViewProperty("寄存器类型",IsReadOnly =true,Icon ="Material.Memory")]
        public RegKind RegKind
        {
            get { return _RegKind; }
            set
            {
                if (value != _RegKind)
                {
                    _RegKind = value;
                    OnPropertyChanged(nameof(RegKind));
                }
            }
        }

        string _Variable;
        /// <summary>
        /// 寄存器名称
        /// </summary>
        [XmlAttribute("Variable")]
        [AutoViewProperty("变量名称",IsReadOnly =true,Icon ="Material.FunctionVariant")]
        public string Variable
        {
            get { return _Variable; }
            set
            {
                if (value != _Variable)
                {
                    // The check uses the untrimmed value but stores it trimmed, so assigning " M1"
                    // when "M1" is stored still raises a notification; null stays null.
                    _Variable = value?.Trim();
                    OnPropertyChanged(nameof(Variable));
                }
            }
        }

        /// <summary>
        /// 数值类属性的可见性
        /// </summary>
        public Visibility NumVisibility
        {
            get
            {
                // NumVisibility and StringVisibility are always opposite; both are computed from
                // ViewType and notified from its setter.
                if (ViewType != RegViewType.String)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 字符串类属性的可见性
        /// </summary>
        public Visibility StringVisibility
        {
            get
            {
                if (ViewType != RegViewType.String)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        string _Annotation;
        /// <summary>
        /// 注释
        /// </summary>
        [XmlAttribute("Annotation")]
        [AutoViewProperty("注释", Icon = "Material.CommentMinusOutline")]
        public string Annotation
        {
            get { return _Annotation; }
            set
            {
                if (value != _Annotation)
                {
                    _Annotation = value;
                    OnPropertyChanged(nameof(Annotation));
                }
            }
        }

        RegViewType _ViewType;
        /// <summary>
        /// 数据类型
        /// </summary>
        [AutoViewProperty("数据类型",Icon ="Material.DatabaseSearchOutline")]
        public RegViewType ViewType
        {
            get { return _ViewType; }
            set
            {
                if (value != _ViewType)
                {
                    _ViewType = value;
                    // The byte order resets because the same number means a different order for
                    // each type (1 is "AB" for UShort but "BA" for String), so an old choice would
                    // not carry over.
                    _ByteSequence = 0;
                    // Every property whose getter reads ViewType is notified, so the bound editors
                    // refresh their visibility, null state and option list.
                    OnPropertyChanged(nameof(ViewType));
                    OnPropertyChanged(nameof(Scale));
                    OnPropertyChanged(nameof(Offset));
                    OnPropertyChanged(nameof(StringLength));
                    OnPropertyChanged(nameof(StringEncoding));
                    OnPropertyChanged(nameof(StringVisibility));
                    OnPropertyChanged(nameof(NumVisibility));
                    OnPropertyChanged(nameof(ByteSequenceSource));
                    OnPropertyChanged(nameof(ByteSequence));
                }
            }
        }

        bool _IsReadOnly;
        /// <summary>
        /// 是否只读
        /// </summary>
        [AutoViewProperty("只读",Icon = "Material.AlphaRCircleOutline")]
        [XmlAttribute]
        public bool IsReadOnly
        {
            get { return _IsReadOnly; }
            set
            {
                if (value != _IsReadOnly)
                {
                    _IsReadOnly = value;
                    OnPropertyChanged(nameof(IsReadOnly));
                }
            }
        }

        int _ByteSequence;
        /// <summary>
        /// 字节顺序
        /// </summary>
        [AutoViewProperty("字节顺序",StringType = StringType.Option, OptionItemsSource = "ByteSequenceSource",DisplayMemberPath ="Key",SelectedValuePath ="Value", ToolTip = "字节顺序修改后需要等到该寄存器的值变化后才能体现", Icon = "Material.ViewSequentialOutline")]
        public int ByteSequence
        {
            get
            { return _ByteSequence; }
            set
            {
                if (value != _ByteSequence)
                {
                    _ByteSequence = value;
                    OnPropertyChanged(nameof(ByteSequence));
                }
            }
        }

        string _Expression;
        /// <summary>
        ///  表达式
        /// </summary>
        [AutoViewProperty("表达式", Icon = "Material.FunctionVariant")]
        public string Expression
        {
            get { return _Expression; }
            set
            {
                if (value != _Expression)
                {
                    _Expression = value;
                    OnPropertyChanged(nameof(Expression));
                }
            }
        }

        #region 显示样式
        /// <summary>
        /// Starts at 1, while Offset starts at 0.
        /// </summary>
        private double _Scale = 1;
        /// <summary>
        /// 缩放
        /// </summary>
        [XmlAttribute("Scale")]
        [AutoViewProperty("缩放",VisibilityBinding ="NumVisibility",Icon = "Material.Close")]
        public double? Scale
        {
            // For the String type the getter returns null but _Scale keeps its value, so switching
            // back to a numeric type shows the earlier scale again.
            get { if (ViewType == RegViewType.String) return null; return _Scale; }
            set {
                // A null assignment is ignored and leaves the stored value unchanged; Create and
                // the editor can pass null without clearing anything.
                if (value == null)
                    return;
                if (value!= _Scale)
                {
                    _Scale = (double)value;
                    OnPropertyChanged(nameof(Scale));
                }
            }
        }

        private double _Offset;
        /// <summary>
        /// 偏移
        /// </summary>
        [AutoViewProperty("偏移",VisibilityBinding = "NumVisibility", Icon = "Material.Plus")]
        [XmlAttribute("Offset")]
        public double? Offset
        {
            // Same rule as Scale: null for the String type, with the stored value kept for when a
            // numeric type is chosen again.
            get { if (ViewType == RegViewType.String) return null; return _Offset; }
            set {
                if (value == null)
                    return;
                if (value != _Offset)
                {
                    _Offset = (double)value;
                    OnPropertyChanged(nameof(Offset));
                }
            }
        }

        private string _Unit = "";
        /// <summary>
        /// 单位
        /// </summary>
        [XmlAttribute("Unit")]
        [AutoViewProperty("单位", Icon = "Material.WeightKilogram")]
        public string Unit
        {
            get { return _Unit; }
            set
            {
                if (value != _Unit)
                {
                    _Unit = value;
                    OnPropertyChanged(nameof(Unit));
                }
            }
        }

        int _stringLength;
        /// <summary>
        /// 字符串长度只对字符串类型有效
        /// </summary>
        [XmlAttribute("StringLength")]
        [AutoViewProperty("字符串长度",VisibilityBinding = "StringVisibility", Icon = "Material.ArrowExpandHorizontal")]
        public int? StringLength
        {
            get
            {
                // Mirror of Scale: only the String type sees a value, and every other type reads
                // null.
                if (ViewType == RegViewType.String)
                {
                    return _stringLength;
                }
                return null;
            }
            set {
                if (value == null)
                    return;
                if (value != _stringLength)
                {
                    _stringLength = (int)value;
                    OnPropertyChanged(nameof(StringLength));
                }
            }
        }

        Encoding _encoding;
        /// <summary>
        /// 字符编码
        /// </summary>
        StringEncoding _StringEncoding;
        [XmlAttribute("StringEncoding")]
        [AutoViewProperty("字符串编码",VisibilityBinding ="StringVisibility", Icon = "Material.CodeTagsCheck")]
        public StringEncoding? StringEncoding
        {
            get {
                if (ViewType == RegViewType.String)
                {
                    return _StringEncoding;
                }
                return null;
            }
            set
            {
                if (value == null)
                    return;
                if (value != _StringEncoding)
                {
                    _StringEncoding = (StringEncoding)value;
                    // The name is read back through the getter, so it is the new value only when
                    // ViewType is String; otherwise the getter gives null, its ToString matches no
                    // case, and the default branch is used.
                    switch (StringEncoding.ToString().ToUpper())
                    {
                        case "ASNI":
                            {
                                _encoding = System.Text.Encoding.Default;
                                break;
                            }
                        case "ASCII":
                            {
                                _encoding = System.Text.Encoding.ASCII;
                                break;
                            }
                        case "GB2312":
                            {
                                _encoding = System.Text.Encoding.GetEncoding("gb2312");
                                break;
                            }
                        case "UTF8":
                            {
                                _encoding = System.Text.Encoding.GetEncoding("utf-8");
                                break;
                            }
                        case "UNICODE":
                            {
                                _encoding = System.Text.Encoding.GetEncoding("utf-16");
                                break;
                            }
                        // Any name that is not listed falls back to Encoding.Default.
                        default:
                            {
                                _encoding = System.Text.Encoding.Default;
                                break;
                            }
                    }
                    OnPropertyChanged(nameof(StringEncoding));
                }
            }
        }

        bool _OutputLog;
        /// <summary>
        /// 是否需要输出日志
        /// </summary>
        [XmlAttribute("OutputLog")]
        [AutoViewProperty("输出日志", Icon = "Material.Console")]
        public bool OutputLog
        {
            get { return _OutputLog; }
            set
            {
                if (value != _OutputLog)
                {
                    _OutputLog = value;
                    OnPropertyChanged(nameof(OutputLog));
                }
            }
        }

        private string _StringFormat;
        /// <summary>
        /// 字符格式
        /// </summary>
        [AutoViewProperty("格式化",Icon ="Material.CurrencyUsd")]
        public string StringFormat
        {
            get { return _StringFormat; }
            set
            {
                if (value != _StringFormat)
                {
                    _StringFormat = value;
                    OnPropertyChanged(nameof(StringFormat));
                }
            }
        }

        #endregion

        #region 静态资源
        static Dictionary<RegViewType, Dictionary<string, int>> _byteSequenceDic;
        public Dictionary<string, int> ByteSequenceSource
        {
            get
            {
                // Example: ViewType Int32 gives the labels Default, "AB CD" and "CD AB", mapped to
                // 0, 1 and 2; a type missing from the table logs a trace error and uses the
                // Default table, which holds only 0.
                if (ByteSequenceDic.TryGetValue(ViewType,out Dictionary<string,int> value))
                {
                    return value;
                }
                else
                {
                    System.Diagnostics.Trace.TraceError(string.Format("数据类型{0}没有找到对应的视图,使用默认视图", ViewType));
                    return   ByteSequenceDic[RegViewType.Default];
                }
            }
        }
        Dictionary<RegViewType,Dictionary<string,int>> ByteSequenceDic 
        {
            get
            {
                // Built once on first access and shared by all instances through the static field;
                // each inner dictionary maps a display label to its stored ByteSequence number.
                if (_byteSequenceDic == null)
                {
                    _byteSequenceDic = new Dictionary<RegViewType, Dictionary<string, int>>();
                    _byteSequenceDic.Add(RegViewType.Default, new Dictionary<string, int>() { { "Default", 0 } });
                    _byteSequenceDic.Add(RegViewType.Binary, new Dictionary<string, int>() { { "Default", 0 } });
                    _byteSequenceDic.Add(RegViewType.UShort, new Dictionary<string, int>() { { "Default", 0 }, { "AB", 1 }, { "BA", 2 } });
                    _byteSequenceDic.Add(RegViewType.Short, new Dictionary<string, int>() { { "Default", 0 }, { "AB", 1 }, { "BA", 2 } });
                    _byteSequenceDic.Add(RegViewType.UInt32, new Dictionary<string, int>() { { "Default", 0 }, { "AB CD", 1 }, { "CD AB", 2 } });
                    _byteSequenceDic.Add(RegViewType.Int32, new Dictionary<string, int>() { { "Default", 0 }, { "AB CD", 1 }, { "CD AB", 2 } });
                    _byteSequenceDic.Add(RegViewType.Float, new Dictionary<string, int>() { { "Default", 0 }, { "ABDC EFGH", 1 }, { "EFGH ABCD", 2 } });
                    _byteSequenceDic.Add(RegViewType.Long, new Dictionary<string, int>() { { "Default", 0 }, { "ABDC EFGH", 1 }, { "EFGH ABCD", 2 } });
                    _byteSequenceDic.Add(RegViewType.Double, new Dictionary<string, int>() { { "Default", 0 }, { "ABDC EFGH", 1 }, { "EFGH ABCD", 2 } });
                    _byteSequenceDic.Add(RegViewType.String, new Dictionary<string, int>() { { "Default", 0 }, { "BA", 1 },{ "AB", 2}});
                }
                return _byteSequenceDic;
            } 
	
         }
        #endregion

        public static RegAnnotationEidtViewModel Create(RegAnnotation regAnnotation)
        {
            // ViewType must be assigned before ByteSequence, because its setter resets
            // ByteSequence to 0, and before StringEncoding, whose setter reads the type through
            // the getter; null source values leave the field defaults.
            return new RegAnnotationEidtViewModel()
            {
                Annotation = regAnnotation.Annotation,
                Expression = regAnnotation.Formula,
                Offset = regAnnotation.Offset,
                Scale = regAnnotation.Scale,
                OutputLog = regAnnotation.OutputLog,
                Variable = regAnnotation.Variable,
                Unit = regAnnotation.Unit,
                ViewType = regAnnotation.ViewType,
                ByteSequence = regAnnotation.ByteSequence,
                RegKind = regAnnotation.RegKind,
                StringEncoding = regAnnotation.StringEncoding,
                StringLength = regAnnotation.StringLength,
                StringFormat = regAnnotation.StringFormat,
            };
        }

        /// <summary>
        /// Copies the editable values back; Variable and RegKind are left untouched on the model.
        /// </summary>
        public void CopyToModel(RegAnnotation regAnnotation)
        {
            regAnnotation.Annotation = Annotation;
            regAnnotation.Formula = Expression;
            // The getters are used, so for the String type the model receives null Offset and
            // Scale, and for other types it receives null StringEncoding and StringLength.
            regAnnotation.Offset = Offset;
            regAnnotation.Scale = Scale;
            regAnnotation.OutputLog = OutputLog;
            regAnnotation.Unit = Unit;
            regAnnotation.ViewType = ViewType;
            regAnnotation.ByteSequence = ByteSequence;
            regAnnotation.StringEncoding = StringEncoding;
            regAnnotation.StringLength = StringLength;
            regAnnotation.StringFormat = StringFormat;
        }
    }
}
