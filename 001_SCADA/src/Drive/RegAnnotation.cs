/*
 * Holds the per-register display and conversion settings, serialized mainly as XML attributes of
 * an Annotation element: name, group, view type, scale and offset, unit, string layout and
 * encoding, and a data-dictionary link. Several getters depend on other fields. RegName is hidden
 * unless RegKind is Regular, numeric settings return null for the String view type, and string
 * settings return null for any other view type. For that reason the RegKind and ViewType setters
 * also notify the properties derived from them. The StringEncoding setter keeps a matching
 * Encoding object, which GetEncoding returns, and Clone copies the backing fields into a new
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Xml;
using System.Xml.Serialization;

namespace SCADA.Drive
{
    /// <summary>
    /// 寄存器切割包信息
    /// </summary>
    [XmlRoot("Annotation")]
    public class RegAnnotation : BaseNotifyPropertyChanged
    {
     
        public RegAnnotation()
        {
        }
        /// <summary>
        /// Used by Clone to carry over the resolved encoding. Clone later assigns StringEncoding
        /// the same enum value, and the setter's change check skips that assignment, so without
        /// this constructor the copy could keep a null encoding.
        /// </summary>
        private RegAnnotation(StringEncoding stringencoding, Encoding encoding)
        {
            this._StringEncoding = stringencoding;
            _encoding = encoding;
        }

        [DisplayName("分组"), XmlAttribute("GroupName")]
        public string GroupName
        {
            get { return _GroupName; }
            set
            {
                if (value != _GroupName)
                {
                    _GroupName = value;
                    OnPropertyChanged("GroupName");
                }
            }
        }

        private string _GroupName = "默认组";

        private string _RegName;

        [DisplayName("寄存器名称"), XmlAttribute("RegName")]
        public string RegName
        {
            // Returns null for any RegKind other than Regular, even when a name is stored, so
            // Variable's fallback also sees no name for those kinds. The stored _RegName is kept
            // and reappears if RegKind returns to Regular.
            get {

                if (RegKind != SCADA.Drive.RegKind.Regular)
                {
                    return null;
                }
                    return _RegName; }
            set
            {
                if (value != _RegName)
                {
                    _RegName = value;
                    OnPropertyChanged("RegName");
                }
            }
        }
        [XmlAttribute("ValueType")]
        [Obsolete("此属性已弃用,请用DataType代替")]
        public string ValueType
        {
            get { return _ValueType; }
            set
            {
                if (value != _ValueType)
                {
                    _ValueType = value;
                    OnPropertyChanged("ValueType");
                }
            }
        }

        private string _ValueType = "";

        private RegViewType _ViewType;

        [DisplayName("数据类型"), XmlAttribute("ViewType")]
        public RegViewType ViewType
        {
            get { return _ViewType; }
            set
            {
                if (value != _ViewType)
                {
                    _ViewType = value;
                    // Switching view type resets the byte order to 0 by writing the field
                    // directly. The notifications that follow cover every property whose getter
                    // reads ViewType or whose value was reset here.
                    this._ByteSequence = 0;
                    OnPropertyChanged("ViewType");
                    OnPropertyChanged("Scale");
                    OnPropertyChanged("Offset");
                    OnPropertyChanged("StringLength");
                    OnPropertyChanged("StringSquence");
                    OnPropertyChanged("StringEncoding");
                    OnPropertyChanged("ByteSequence");
                }
            }
        }

        private bool _IsReadOnly;

        [DisplayName("只读"),XmlAttribute]
        public bool IsReadOnly
        {
            get { return _IsReadOnly; }
            set
            {
                if (value != _IsReadOnly)
                {
                    _IsReadOnly = value;
                    OnPropertyChanged("IsReadOnly");
                }
            }
        }

        private string _Annotation;

        [XmlAttribute("Annotation")]
        [DisplayName("注释")]
        public string Annotation
        {
            get { return _Annotation; }
            set
            {
                if (value != _Annotation)
                {
                    _Annotation = value;
                    OnPropertyChanged("Annotation");
                }
            }
        }

        private double _Scale = 1D;

        private string _Formula;

        [XmlAttribute("Formula")]
        public string Formula
        {
            get { return _Formula; }
            set
            {
                if (value != _Formula)
                {
                    _Formula = value;
                    OnPropertyChanged("Formula");
                }
            }
        }

        private string _Variable;

        [XmlAttribute("Variable")]
        [DisplayName("变量名称")]
        public string Variable
        {
            get
            {
                // An explicitly set variable name wins. When it is null or empty, the getter falls
                // back to RegName, which is itself null for non-Regular kinds.
                if (!string.IsNullOrEmpty(this._Variable))
                    return this._Variable;
                return this.RegName;

            }
            set
            {
                if (value != this._Variable)
                {
                    // Stored trimmed, so surrounding spaces never reach the getter; a null input
                    // stays null through the ?. operator.
                    this._Variable = value?.Trim();
                    OnPropertyChanged("Variable");
                }
            }
        }

        [XmlAttribute("Scale")]
        [DisplayName("缩放")]
        public double? Scale
        {
            get
            {
                // String registers have no scale, so the getter reports null. The stored _Scale
                // (default 1) survives and is returned again if the view type changes back.
                if (this.ViewType == RegViewType.String)
                    return null;
                return _Scale;
            }
            set
            {
                // Null writes are ignored rather than clearing the value, so assigning back the
                // null read from a String register leaves the stored scale untouched. The lifted
                // != then compares the new number with the stored double.
                if (value == null) return;

                if (value != _Scale)
                {
                    _Scale = value.Value;
                    OnPropertyChanged("Scale");
                }
            }
        }
        /// <summary>
        /// Follows the same rules as Scale: writes are ignored when null, the value is hidden for
        /// String, and the field supplies a default of 0.
        /// </summary>
        [DisplayName("偏移"), XmlAttribute("Offset")]
        public double? Offset
        {
            get
            {
                if (this.ViewType == RegViewType.String)
                    return null;

                return _Offset;
            }
            set
            {
                if (value == null) return;
                if (value != _Offset)
                {
                    _Offset = value.Value;
                    OnPropertyChanged("Offset");
                }
            }
        }

        private string _Unit = "";

        [XmlAttribute("Unit")]
        [DisplayName("单位")]
        public string Unit
        {
            get { return _Unit; }
            set
            {
                if (value != _Unit)
                {
                    _Unit = value;
                    OnPropertyChanged("Unit");
                }
            }
        }


        #region 字符串临时字段

        [XmlAttribute("StringLength")]
        [DisplayName("字符串长度")]
        public int? StringLength
        {
            get {

                // A length is only reported for the String view type. For other types null is
                // returned while the last stored length is kept.
                if (this.ViewType == RegViewType.String)
                    return _stringLength;
                return null;
            }
            set
            {
                if (value == null) return;
                if (value != _stringLength)
                {
                    _stringLength = value.Value;
                    OnPropertyChanged("StringLength");
                }
            }
        }

        private double _Offset;

        [XmlAttribute("StringSquence")]
        [DisplayName("字符串顺序")]
        public StringSeq? StringSquence
        {
            get
            {
                if (this.ViewType == RegViewType.String)
                    return _StringSquence;
                return null;
            }
            set
            {
                if (value == null) return;

                if (value != _StringSquence)
                {
                    _StringSquence = value.Value;
                    OnPropertyChanged("StringSquence");
                }
            }
        }

        /// <summary>
        /// Has no XmlAttribute, so XmlSerializer writes it as a child element rather than an
        /// attribute. The ViewType setter resets it to 0.
        /// </summary>
        [DisplayName("字节顺序")]
        public int ByteSequence
        {
            get { return _ByteSequence; }
            set
            {
                if (value != _ByteSequence)
                {
                    _ByteSequence = value;
                    OnPropertyChanged("ByteSequence");
                }
            }
        }

        [XmlAttribute("StringEncoding")]
        [DisplayName("字符串编码")]
        public StringEncoding? StringEncoding
        {
            get
            {
                if (this.ViewType == RegViewType.String)
                    return _StringEncoding;
                return null;
            }
            set
            {
                if (value == null) return;
                // The encoding is only resolved inside this change check. A fresh instance whose
                // StringEncoding is never set to a value other than the field's zero default
                // therefore returns a null encoding from GetEncoding.
                if (value != _StringEncoding)
                {
                    _StringEncoding = value.Value;
                    // Chooses the Encoding by the upper-cased enum name: a member whose name
                    // upper-cases to "UTF8" maps to utf-8. Any name without a matching case falls
                    // back to Encoding.Default.
                    switch (this._StringEncoding.ToString().ToUpper())
                    {
                        case "ASNI":
                            {
                                this._encoding = Encoding.Default;
                                break;
                            }
                        case "ASCII":
                            {
                                this._encoding = Encoding.ASCII;
                                break;
                            }
                        case "GB2312":
                            {
                                this._encoding = Encoding.GetEncoding("gb2312");
                                break;
                            }
                        case "UTF8":
                            {
                                this._encoding = Encoding.GetEncoding("utf-8");
                                break;
                            }
                        case "UNICODE":
                            {
                                this._encoding = Encoding.GetEncoding("utf-16");
                                break;
                            }
                        default:
                            {
                                this._encoding = Encoding.Default;
                                break;
                            }
                    }
                    OnPropertyChanged("StringEncoding");
                }
            }
        }

        private int _stringLength;


        private int _ByteSequence = 0;

        /// <summary>
        /// Starts at the enum's zero value with no Encoding resolved. The string order, by
        /// contrast, defaults to StringSeq.Sequence.
        /// </summary>
        private StringEncoding _StringEncoding;

        private StringSeq _StringSquence = StringSeq.Sequence;

        #endregion


        [DisplayName("输出日志"),XmlAttribute("OutputLog")]
        public bool OutputLog
        {
            get { return _OutputLog; }
            set
            {
                if (value != _OutputLog)
                {
                    _OutputLog = value;
                    OnPropertyChanged("OutputLog");
                }
            }
        }

        private bool _OutputLog;


        /// <summary>
        /// Like ByteSequence, it has no XmlAttribute, so XmlSerializer emits it as an element.
        /// Nothing in this class applies the format itself.
        /// </summary>
        [DisplayName("格式化")]
        public string StringFormat
        {
            get { return _StringFormat; }
            set
            {
                if (value != _StringFormat)
                {
                    _StringFormat = value;
                    OnPropertyChanged("StringFormat");
                }
            }
        }

        private string _StringFormat;


        /// <summary>
        /// Internal, so neither XmlSerializer nor Newtonsoft's default contract includes it, and
        /// Clone does not copy it.
        /// </summary>
        internal object Extend { get; set; }

        public RegAnnotation Clone()
        {
            // The initializer assigns ViewType before ByteSequence, so the copied byte order
            // overwrites the reset to 0 inside the ViewType setter; moving ByteSequence earlier
            // would lose it. String settings go through setters that do not check ViewType, so
            // they are copied even for numeric registers. RegName and Variable are read from their
            // fields rather than their getters, so a hidden name and an unset variable stay as
            // they were. DataDictionary is assigned by reference, so both instances share one
            // list.
            return new RegAnnotation(this._StringEncoding,this._encoding) { Scale = this._Scale, Offset = this._Offset, Annotation = this._Annotation, Unit = this._Unit, Variable = this._Variable,ViewType=this._ViewType, RegName = this._RegName,StringLength=this._stringLength,StringSquence=this._StringSquence,IsReadOnly=this._IsReadOnly,GroupName=this._GroupName,OutputLog=this._OutputLog,ByteSequence=this._ByteSequence,StringEncoding=this._StringEncoding,StringFormat=this._StringFormat,DataDictionaryName=this._DataDictionaryName,DataDictionary=this.DataDictionary,RegKind=this._RegKind,Formula=this._Formula };
        }


        /// <summary>
        /// Excluded from both JSON and XML, so only DataDictionaryName is persisted. After
        /// deserialization this list stays null until something assigns it.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public List<SCADA.DataDictionary.DictionaryItem> DataDictionary { get; set; }

        /// <summary>
        /// Within this class it is set only by the private constructor and by the StringEncoding
        /// setter. Being protected, derived classes can also reach it.
        /// </summary>
        protected Encoding _encoding { get; set; }

        public Encoding GetEncoding()
        {
            return this._encoding;
        }


        private string _DataDictionaryName;
        [DisplayName("数据字典"), XmlAttribute("DataDictionaryName")]
        public string DataDictionaryName
        {
            get
            {
                return this._DataDictionaryName;
            }
            set
            {
                if (value != this._DataDictionaryName)
                {
                    this._DataDictionaryName = value;
                    OnPropertyChanged("DataDictionaryName");
                }
            }
        }

        private RegKind _RegKind;
        [DisplayName("寄存器类型"), XmlAttribute("RegKind")]
        public RegKind RegKind
        {
            get
            {
                return this._RegKind;
            }
            set
            {
                // RegName's getter depends on RegKind, so both notifications are raised together.
                if (value != this._RegKind)
                {
                    this._RegKind = value;
                    OnPropertyChanged("RegKind");
                    OnPropertyChanged("RegName");
                }
            }
        }
    }
}
