/*
 * Models one controller register: the raw integer from a read plus separate 16-, 32- and 64-bit,
 * float, double and string views, each with its own backing field, all announced through
 * INotifyPropertyChanged and two typed change events. Reads come in through the Value, Short,
 * Int32, Int64, Float, Double and StringValue setters or through Copy; each setter swaps bytes
 * when the annotation's ByteSequence and the area's byte order call for it, records old values and
 * change time, and refreshes Reading and ScaleValue only when the annotation's ViewType selects
 * that view. ScaleValue picks the view and applies Scale and Offset, and Reading turns that into
 * text through the data dictionary, format and unit. WriteReg(string) runs the other way: it
 * removes scale and offset, swaps bytes, then either sends to Protocol or, for Memnory registers
 * and simulated protocols, assigns the local property. Constructors set Protocol and RegName
 * before calling GetComment, because that lookup is keyed on RegName.
 */
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System;
namespace SCADA.Drive
{
    /// <summary>
    /// Every typed view keeps its own backing field, and only the view chosen by Comment.ViewType
    /// drives ScaleValue, Reading and their notifications; changing another view still raises that
    /// view's own property notifications.
    /// </summary>
    public class RegInfo : INotifyPropertyChanged
    {
        private RegKind _RegKind;
        /// <summary>
        /// When unset, ParentReg returns this instance, so callers always get a register back.
        /// </summary>
        private RegInfo _parentReg;

        /// <summary>
        /// 属性通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 触发属性通知
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // PropertyChanged fires for every name before the try block, so exceptions from its
            // handlers reach the caller, while exceptions from the two typed events below are
            // caught and printed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            try
            {
                if (propertyName == nameof(Value))
                {
                    // The event args read OldValue at this moment, so setters must assign OldValue
                    // before raising the Value notification, as the Value setter and Copy both do.
                    RegValueChanged?.Invoke(this, new RegValueChangedEventArgs() { NewValue = Value, OldValue = OldValue });
                }
                else if (propertyName == nameof(Reading))
                {
                    // OldReading is an object and holds whatever the last setter stored there: a
                    // double from OldScaleValue, a long, a string or a float, while NewValue is
                    // always the current Reading text.
                    RegReadValueChanged?.Invoke(this, new RegReadValueChangedEventArgs() { NewValue = Reading, OldValue = OldReading });
                }
            }
            catch (Exception ex)
            {
                ex.Print();
            }
        }

        /// <summary>
        /// 寄存器值改变触发时间
        /// </summary>
        public event EventHandler<RegValueChangedEventArgs> RegValueChanged;
        /// <summary>
        /// 寄存器工程值改变触发事件
        /// </summary>
        public event EventHandler<RegReadValueChangedEventArgs> RegReadValueChanged;
        /// <summary>
        /// A new register starts in the Good state.
        /// </summary>
        private RegState _State = RegState.Good;

        /// <summary>
        /// 寄存器读取状态
        /// </summary>
        public RegState State
        {
            get { return _State; }
            set
            {
                // Assigning the same state again raises nothing.
                if (value != _State)
                {
                    _State = value;
                    OnPropertyChanged(nameof(State));
                }
            }
        }

        /// <summary>
        /// 寄存器类型
        /// </summary>
        public RegKind RegKind
        {
            get { return _RegKind; }
            set
            {
                // Repeated assignment of the same kind is ignored, so no notification is raised.
                if (value != _RegKind)
                {
                    _RegKind = value;
                    OnPropertyChanged(nameof(RegKind));
                }
            }
        }

        /// <summary>
        /// 数据区域名称
        /// </summary>
        public string AreaName { get; set; }
        /// <summary>
        /// 数据区域地址
        /// </summary>
        public int Address { get; set; }
        /// <summary>
        /// Leaves Protocol, RegArea and Comment null; WriteReg(string), ResetBit, SetBit and
        /// IsUserDefined dereference them, so those must be assigned before such calls.
        /// </summary>
        public RegInfo() { }
        ~RegInfo() { }
        /// <summary>
        /// 父寄存器
        /// </summary>
        public RegInfo ParentReg
        {
            get
            {
                return _parentReg ?? this;
            }
            set => _parentReg = value;
        }

        /// <summary>
        /// Created lazily by HistoryValues; the Value setter locks on this same instance, so it
        /// must not be replaced.
        /// </summary>
        private ObservableCollection<RegHistoryValue> _HistoryValues;
        private string _TagName;
        public RegArea RegArea { get; set; }

        public ObservableCollection<RegHistoryValue> HistoryValues
        {
            get
            {
                // The first read creates the collection; later reads return the same object.
                return _HistoryValues ?? (_HistoryValues = new ObservableCollection<RegHistoryValue>());
            }
        }
        /// <summary>
        /// 寄存器模板名称
        /// </summary>
        public string RegName
        {
            // RegName is the key used both for the annotation lookup in GetComment and for every
            // Protocol read and write call.
            get => _TagName;
            set
            {
                if (value != _TagName)
                {
                    _TagName = value;
                    OnPropertyChanged(nameof(RegName));
                }
            }
        }
        private string _Annotation;
        /// <summary>
        /// 读取的字符串表示值
        /// </summary>
        [Obsolete("此属性已过时 请使用 Comment.Annotation 替代")]
        public string Annotation
        {
            get
            {
                return _Annotation;
            }
            set
            {
                // Only a different string is stored and announced.
                if (value != _Annotation)
                {
                    _Annotation = value;
                    OnPropertyChanged(nameof(Annotation));
                }
            }
        }
        public RegAnnotation Comment
        {
            get => _Comment;
            set
            {
                // Reference comparison: assigning the same annotation object again does nothing,
                // so edits made inside it are reported through its own PropertyChanged instead.
                if (value != _Comment)
                {
                    _Comment = value;
                    // Any change inside the annotation, such as scale, unit or view type,
                    // re-announces ScaleValue and Reading so bound displays recompute.
                    _Comment.PropertyChanged += (s, e) =>
                     {
                         OnPropertyChanged(nameof(ScaleValue));
                         OnPropertyChanged(nameof(Reading));
                     };
                    OnPropertyChanged(nameof(Comment));
                }
            }
        }
        private RegAnnotation _Comment;
        /// <summary>
        /// 原始值
        /// </summary>
        public int? OldValue { get; set; }
        /// <summary>
        /// Snapshot of ScaleValue taken by each typed setter before its backing field changes; the
        /// Value setter adds a history entry only when this is non-null.
        /// </summary>
        public double? OldScaleValue { get; set; }
        /// <summary>
        /// Typed as object because the setters store different things here: a scaled double, a
        /// long, a float, a string or a previous Reading.
        /// </summary>
        public object OldReading { get; set; }
        /// <summary>
        /// Cache built from Value; the Value setter and Copy clear it so it is rebuilt after each
        /// change.
        /// </summary>
        private byte[] _OriginalBytes;
        /// <summary>
        /// 原始字节
        /// </summary>
        public byte[] OriginalBytes
        {
            get
            {
                // Built only when RegArea is set and Value has a value; otherwise null is returned
                // and nothing is cached, so a later read tries again.
                if (_OriginalBytes == null && RegArea != null)
                {
                    if (Value.HasValue)
                    {
                        // The integer of RegDataType divided by 8 gives the byte count: a result
                        // of 16 keeps 2 bytes, so on a little-endian machine Value 0x1234 gives
                        // {0x34, 0x12}.
                        var count = (int)RegArea.RegDataType / 8;
                        _OriginalBytes = BitConverter.GetBytes(Value.Value).Take(count).ToArray();
                    }
                }
                return _OriginalBytes;
            }
        }
        private int? _Value;
        /// <summary>
        /// 数据值
        /// </summary>
        public int? Value
        {
            get
            {
                // On a simulated protocol an unset value reads as 0, so displays, Reverse and bit
                // writes have a number to work on; the backing field stays null.
                if ((Protocol?.Simulated ?? false) && !_Value.HasValue)
                {
                    return 0;
                }
                return _Value;
            }
            set
            {
                // Nullable comparison: going from null to 0 counts as a change, repeating the same
                // value does not.
                if (value != _Value)
                {
                    // OldValue and OldScaleValue are taken before _Value is replaced because
                    // ScaleValue reads Value; swapping these lines would record the new value as
                    // the old one.
                    OldValue = _Value;
                    OldScaleValue = ScaleValue;
                    _Value = value;
                    // Dropping the cached bytes makes OriginalBytes, ASCII and BCDCode follow the
                    // new value.
                    _OriginalBytes = null;
                    OnPropertyChanged(nameof(Value));
                    OnPropertyChanged(nameof(OldValue));
                    OnPropertyChanged(nameof(ASCII));
                    OnPropertyChanged(nameof(BCDCode));
                    // Only the Default view is driven by Value; the other view types take their
                    // change time and Reading updates from their own typed setters.
                    if (Comment?.ViewType == RegViewType.Default)  //使用变量配置的格式时
                    {
                        // The change time is copied from LastUpdateTime, so a reader should set
                        // LastUpdateTime before Value for the stamp to match this read.
                        LastValueChangeTime = LastUpdateTime;
                        OldReading = OldScaleValue;
                        OnPropertyChanged(nameof(ScaleValue));
                        OnPropertyChanged(nameof(Reading));
                    }

                    // No history entry is added when there was no previous scaled value, for
                    // example on the very first read.
                    if (OldScaleValue.HasValue)
                    {
                        try
                        {
                            // Locks the collection object itself, so any other code that changes
                            // HistoryValues has to take the same lock to be serialized with this
                            // block.
                            lock (HistoryValues)
                            {
                                // TimeStamp uses LastValueChangeTime, which this setter only
                                // refreshes in the Default view, so for other views it carries the
                                // time kept by the typed setters.
                                HistoryValues.Add(new RegHistoryValue()
                                {
                                    TimeStamp = LastValueChangeTime,
                                    OldValue = OldValue,
                                    NewValue = _Value
                                });
                                // Keeps at most ten entries: the eleventh add removes the oldest,
                                // at index 0.
                                if (HistoryValues.Count > 10) HistoryValues.RemoveAt(0);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing history update is traced and swallowed, so the value
                            // change itself still stands.
                            Trace.TraceError($"{RegName}:{ex}");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 值的BCD码
        /// </summary>
        public string BCDCode => Value?.ToString("X");
        /// <summary>
        /// Holds the 16-bit view after any byte swap done by the Short setter; Copy also writes it
        /// directly.
        /// </summary>
        private short _short;
        /// <summary>
        /// 数据值 整形表示
        /// </summary>
        public short Short
        {
            get
            {
                return _short;
            }
            set
            {
                if (value != _short)
                {
                    short newShort;
                    // Reading is captured before anything changes so it can become OldReading once
                    // the new short is stored.
                    var oldreading = Reading;
                    OldScaleValue = ScaleValue;
                    var bytes = BitConverter.GetBytes(value);
                    if (Comment?.ViewType == RegViewType.Short || Comment?.ViewType == RegViewType.UShort)
                    {
                        // Swaps when ByteSequence is non-zero, differs from the area's TowByteSeq
                        // and the protocol is Modbus, the same test WriteReg(string) uses.
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int?)RegArea?.TowByteSeq && IsModbus)
                        {
                            // TowByteSwap receives the area's address width in bytes, AddressWidth
                            // divided by 8.
                            bytes = bytes.TowByteSwap((int)RegArea.AddressWidth / 8);
                            newShort = BitConverter.ToInt16(bytes, 0);
                        }
                        else
                        {
                            newShort = value;
                        }
                    }
                    else
                    {
                        newShort = value;
                    }

                    // The comparison uses the value after the swap, so an input that swaps back to
                    // the stored value raises nothing.
                    if (newShort != _short)
                    {
                        _short = newShort;
                        // _UShort stores the same 16 bits read as unsigned.
                        _UShort = BitConverter.ToUInt16(BitConverter.GetBytes(_short), 0);
                        OnPropertyChanged(nameof(Short));
                        OnPropertyChanged(nameof(UShort));
                        if (Comment?.ViewType == RegViewType.Short || Comment?.ViewType == RegViewType.UShort)
                        {
                            // Reading notifications are raised only when ViewType is Short or
                            // UShort; other views leave OldReading alone.
                            OldReading = oldreading;
                            OnPropertyChanged(nameof(ScaleValue));
                            OnPropertyChanged(nameof(Reading));
                        }
                    }
                }
            }
        }
        private ushort? _UShort;
        /// <summary>
        /// 数据值 整形表示
        /// </summary>
        public ushort UShort
        {
            get
            {
                // Reinterprets the bits of Short rather than reading _UShort: Short -1 gives 65535
                // and Short -32768 gives 32768.
                return BitConverter.ToUInt16(BitConverter.GetBytes(Short), 0);
            }
        }
        private bool? isModbus;
        internal bool IsModbus
        {
            get
            {
                // The result is worked out on first use and cached, so assigning Protocol
                // afterwards does not change it; with no Protocol it caches false.
                if (!isModbus.HasValue)
                {
                    var szPrfType = Protocol?.GetType();
                    // Only the three Modbus device types count; the Int32 and Int64 setters and
                    // the numeric writes in WriteReg(string) swap bytes only when this is true.
                    isModbus = szPrfType == typeof(SCADA.Drive.Modbus.ModbusTcp) ||
                                 szPrfType == typeof(SCADA.Drive.Modbus.ModbusRtu) ||
                                 szPrfType == typeof(SCADA.Drive.Modbus.ModbusASCII);
                }
                return isModbus.Value;
            }
        }
        /// <summary>
        /// Private auto-property used as the backing store of Int32; Copy writes it directly.
        /// </summary>
        private int _Int32 { get; set; }
        /// <summary>
        /// 双字类型数据表示
        /// </summary>
        public int Int32
        {
            get
            {
                return _Int32;
            }
            set
            {
                if (value != _Int32)
                {
                    int newInt32;
                    var bytes = BitConverter.GetBytes(value);
                    if (Comment?.ViewType == RegViewType.Int32 ||
                        Comment?.ViewType == RegViewType.UInt32 ||
                        Comment?.ViewType == RegViewType.Float)
                    {

                        // Swaps when ByteSequence is non-zero, differs from the area's FourByteSeq
                        // and the protocol is Modbus, the same test WriteReg(string) uses for
                        // four-byte writes.
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int?)RegArea?.FourByteSeq && IsModbus)
                        {
                            bytes = bytes.FourByteSwap((int)RegArea.AddressWidth / 8);
                            newInt32 = BitConverter.ToInt32(bytes, 0);
                        }
                        else
                        {
                            newInt32 = value;
                        }
                    }
                    else
                    {
                        newInt32 = value;
                    }
                    // Compared after any swap, so only a real change of the stored 32 bits raises
                    // notifications.
                    if (newInt32 != _Int32)
                    {
                        // OldScaleValue is taken only after a real change is confirmed, unlike
                        // Short, which takes it before the test.
                        OldScaleValue = ScaleValue;
                        _Int32 = newInt32;
                        // _UInt32 is built from bytes, the swapped array when a swap happened, so
                        // it matches newInt32.
                        _UInt32 = BitConverter.ToUInt32(bytes, 0);
                        OnPropertyChanged(nameof(Int32));
                        OnPropertyChanged(nameof(UInt32));
                        // Float is announced too because, until a float is assigned, its getter
                        // reinterprets the bits of Int32.
                        OnPropertyChanged(nameof(Float));
                        if (Comment?.ViewType == RegViewType.Int32 ||
                            Comment?.ViewType == RegViewType.UInt32 ||
                            Comment?.ViewType == RegViewType.Float
                            )
                        {
                            OldReading = OldScaleValue;
                            LastValueChangeTime = LastUpdateTime;
                            OnPropertyChanged(nameof(ScaleValue));
                            OnPropertyChanged(nameof(Reading));
                        }
                    }
                }
            }
        }
        private uint? _UInt32;
        /// <summary>
        /// 双字类型数据表示
        /// </summary>
        public uint UInt32
        {
            get
            {
                // Unsigned reading of the same 32 bits: Int32 -1 gives 4294967295.
                return BitConverter.ToUInt32(BitConverter.GetBytes(_Int32), 0);
            }
        }
        private long _Int64;
        /// <summary>
        /// 四字双精度类型数据表示
        /// </summary>
        public long Int64
        {
            get
            {
                return _Int64;
            }
            set
            {
                // Before the change test, OldReading is set to the current raw long for the 64-bit
                // views, so it holds that value even when the new value turns out equal; a real
                // change overwrites it below.
                if (Comment?.ViewType == RegViewType.Long ||
                   Comment?.ViewType == RegViewType.ULong ||
                   Comment?.ViewType == RegViewType.Double)
                {
                    OldReading = _Int64;
                }
                if (value != _Int64)
                {
                    long newInt64;
                    var bytes = BitConverter.GetBytes(value);
                    if (Comment?.ViewType == RegViewType.Long ||
                        Comment?.ViewType == RegViewType.ULong ||
                        Comment?.ViewType == RegViewType.Double)
                    {

                        // Swaps when ByteSequence differs from the area's OCTByteSeq, the same
                        // test the 64-bit writes in WriteReg(string) use.
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int?)RegArea?.OCTByteSeq && IsModbus)
                        {
                            bytes = bytes.OCTByteSwap((int)RegArea.AddressWidth / 8);
                            newInt64 = BitConverter.ToInt64(bytes, 0);
                        }
                        else
                        {
                            newInt64 = value;
                        }
                    }
                    else
                    {
                        newInt64 = value;
                    }
                    // Compared after any swap; the Double view is announced as well because Double
                    // falls back to these bits.
                    if (newInt64 != _Int64)
                    {
                        OldScaleValue = ScaleValue;
                        _Int64 = newInt64;
                        _UInt64 = BitConverter.ToUInt64(bytes, 0);
                        OnPropertyChanged(nameof(Int64));
                        OnPropertyChanged(nameof(UInt64));
                        OnPropertyChanged(nameof(Double));
                        if (Comment?.ViewType == RegViewType.Long ||
                            Comment?.ViewType == RegViewType.ULong ||
                            Comment?.ViewType == RegViewType.Double
                            )
                        {
                            LastValueChangeTime = LastUpdateTime;
                            OldReading = OldScaleValue;
                            OnPropertyChanged(nameof(ScaleValue));
                            OnPropertyChanged(nameof(Reading));
                        }
                    }
                }
            }
        }
        private ulong? _UInt64;
        /// <summary>
        /// 四字双精度类型数据表示
        /// </summary>
        public ulong UInt64
        {
            get
            {
                // Unsigned reading of the 64 bits: Int64 -1 gives 18446744073709551615.
                return BitConverter.ToUInt64(BitConverter.GetBytes(_Int64), 0);
            }
        }
        /// <summary>
        /// 双字浮点类型数据表示
        /// </summary>
        private float? _float;

        public float Float
        {
            get
            {
                // Until a float is assigned, the bits of Int32 are reinterpreted: 1065353216
                // (0x3F800000) reads as 1.0. After the first assignment the stored float wins and
                // later Int32 changes no longer show here.
                return _float ?? BitConverter.ToSingle(BitConverter.GetBytes(Int32), 0);
            }
            set
            {
                // _float starts null, so the first assignment always counts as a change, even of
                // 0.
                if (_float != value)
                {
                    OldScaleValue = ScaleValue;
                    // The previous stored float, null on first assignment, becomes OldReading for
                    // the Float view.
                    var reading = _float;
                    _float = value;
                    // The change time is stamped for every view type, not only Float.
                    LastValueChangeTime = LastUpdateTime;
                    OnPropertyChanged(nameof(Float));
                    if (Comment?.ViewType == RegViewType.Float)
                    {
                        OldReading = reading;
                        OnPropertyChanged(nameof(ScaleValue));
                        OnPropertyChanged(nameof(Reading));
                    }
                }
            }
        }
        private double? _double;
        /// <summary>
        /// 四字双精度类型数据表示
        /// </summary>
        public double Double
        {
            get
            {
                // Until a double is assigned, the bits of Int64 are reinterpreted:
                // 0x3FF0000000000000 reads as 1.0; after that the stored double is returned.
                return _double ?? BitConverter.Int64BitsToDouble(Int64);
            }
            set
            {
                // _double starts null, so the first assignment always raises notifications.
                if (_double != value)
                {
                    OldScaleValue = ScaleValue;
                    _double = value;
                    LastValueChangeTime = LastUpdateTime;
                    OnPropertyChanged(nameof(Double));
                    if (Comment?.ViewType == RegViewType.Double)
                    {
                        OldReading = OldScaleValue;
                        OnPropertyChanged(nameof(ScaleValue));
                        OnPropertyChanged(nameof(Reading));
                    }
                }
            }
        }
        /// <summary>
        /// 数据寄存器对应的协议
        /// </summary>
        public BaseDevice Protocol { get; set; }
        /// <summary>
        /// 寄存器初始化
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="regName"></param>
        /// <param name="regAreaName"></param>
        /// <param name="address"></param>
        [Obsolete]
        public RegInfo(BaseDevice protocol, string regName, string regAreaName, int address)
        {
            // Resolves the area by name through Protocol.GetRegArea; Protocol must not be null
            // here.
            Protocol = protocol;
            RegName = regName;
            AreaName = regAreaName;
            Address = address;
            RegArea = Protocol.GetRegArea(AreaName);
            // GetComment runs last because it uses Protocol and RegName, which are set above.
            Comment = GetComment();
        }
        /// <summary>
        /// 寄存器初始化
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="regName"></param>
        /// <param name="regArea"></param>
        /// <param name="address"></param>
        public RegInfo(BaseDevice protocol, string regName, RegArea regArea, int address)
        {
            Protocol = protocol;
            RegName = regName;
            // regArea must be non-null, since its name is read straight away.
            AreaName = regArea.AreaName;
            Address = address;
            RegArea = regArea;
            Comment = GetComment();
        }

        /// <summary>
        /// 寄存器初始化
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="regName"></param>
        /// <param name="address"></param>
        public RegInfo(BaseDevice protocol, string regName, int address)
        {
            Protocol = protocol;
            RegName = regName;
            // The area name is derived from the register name by AreaParse, and the area object is
            // then looked up on the protocol.
            AreaName = regName.AreaParse();
            Address = address;
            RegArea = protocol.GetRegArea(AreaName);
            Comment = GetComment();
        }

        /// <summary>
        /// 寄存器初始化
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="regName"></param>
        public RegInfo(BaseDevice protocol, string regName) : this(protocol, regName, regName.AddrParse(AddressType.DEC))
        {
        }

        /// <summary>
        /// Returns a clone of the protocol's annotation for this RegName, so edits on this
        /// register's Comment are not made on the protocol's stored instance; with no entry it
        /// makes a default with Scale 1 and Offset 0, so ScaleValue equals the raw value.
        /// </summary>
        private RegAnnotation GetComment()
        {
            if (Protocol.RegAnnotations.TryGetValue(RegName, out RegAnnotation regAnnotation))
            {
                return regAnnotation.Clone();
            }
            else
            {
                return new RegAnnotation()
                {
                    Scale = 1,
                    Offset = 0,
                    RegName = RegName
                };
            }
        }
        /// <summary>
        /// 复位位
        /// </summary>
        /// <param name="bitIndex"></param>
        /// <returns></returns>
        public bool ResetBit(int bitIndex = 0)
        {
            // Only an explicit ResetBit(0) reaches this path: a call with no arguments resolves to
            // the parameterless overload below, which C# prefers over one that needs defaults
            // filled in.
            if (bitIndex == 0)
                return Protocol.ResetBit(RegName);
            else if (RegArea.RegDataType == RegDataType.Bit)
            {
                // In a Bit area a non-zero index does not pick a bit; the whole register is reset.
                return ResetBit();
            }
            else return Protocol.WriteReg(RegName, BitHelper.ReSetBit(Value.Value, bitIndex));
        }
        /// <summary>
        /// 复位位
        /// </summary>
        /// <returns></returns>
        public bool ResetBit()
        {
            // On a simulated protocol the register found in ListenReg under this name receives the
            // text "0", which goes through the engineering-value path of WriteReg(string).
            if (!Protocol.Simulated)
                return Protocol.ResetBit(RegName);
            else return Protocol.ListenReg[RegName].WriteReg("0");
        }
        /// <summary>
        /// 置位位
        /// </summary>
        /// <param name="bitIndex"></param>
        /// <returns></returns>
        public bool SetBit(int bitIndex = 0)
        {
            // Index 0 sets the whole bit register; any other index writes back the current word
            // with that bit set, so Value must have a value; unlike ResetBit there is no Bit-area
            // case.
            if (bitIndex == 0)
                return Protocol.SetBit(RegName);
            else return Protocol.WriteReg(RegName, BitHelper.SetBit(Value.Value, bitIndex));
        }
        /// <summary>
        /// 置位位
        /// </summary>
        /// <returns></returns>
        public bool SetBit()
        {
            // Simulated protocols receive "1" through the ListenReg entry's WriteReg(string).
            if (!Protocol.Simulated)
                return Protocol.SetBit(RegName);
            else return Protocol.ListenReg[RegName].WriteReg("1");
        }

        /// <summary>
        /// 写入寄存器对应的本身数据类型
        /// </summary>
        /// <param name="writeParams"></param>
        /// <returns></returns>
        public bool WriteReg(params int[] writeParams)
        {
            // A live protocol takes all values in one call; the simulated branch stores them one
            // register at a time.
            if (!Protocol.Simulated)
                return Protocol.WriteReg(RegName, writeParams);
            else
            {
                // Values go to consecutive addresses in the same area: writing {5, 7} starting at
                // address 100 stores "5" at 100 and "7" at 101.
                var reg = Protocol.ListenReg[RegName];
                for (int i = 0; i < writeParams.Length; i++)
                {
                    if (reg != null)
                    {
                        // Each number is written as text, so it goes through WriteReg(string) and
                        // its scale and offset handling.
                        reg.WriteReg($"{writeParams[i]}");//立即设定到数据表中
                        var nextAddress = reg.Address + 1;
                        // Once no register exists at the next address, reg becomes null and the
                        // remaining values are skipped; the method still returns true.
                        reg = Protocol.ListenReg.Values.FirstOrDefault(t => t.RegArea == reg.RegArea && t.Address == nextAddress); //获取下一个寄存器的对像指针
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// 写入一个对象到PLC变量
        /// 支持类型包括String(需要带指定的字节序列,GBK/UTF8/ASCII)、Int32、Int64、Int16、byte、Float、Double以及对象类
        /// 注意字符串长度超出协议上的定义将被截断 不足则补零
        /// </summary>
        /// <param name="encoding"></param>
        /// <param name="objs"></param>
        /// <returns></returns>
        public bool WriteObject(Encoding encoding, params object[] objs)
        {
            // Encoding and the objects are passed straight to the protocol, which does the type
            // handling and length fitting.
            return Protocol.WriteObject(RegName, encoding, objs);
        }
        /// <summary>
        /// 写脉冲信号 用来触发外部信号 ，需要在协议文件定义这个寄存器
        /// </summary>
        /// <param name="pluseWidth">脉冲信号触发时间间隔</param>
        /// <param name="pluseType">脉冲信号类型  Rising 上升沿  falling下升沿</param>
        /// <returns></returns>
        public Task<bool> WritePluse(int pluseWidth, PluseType pluseType = PluseType.Pulse)
         {
             // Runs on a thread-pool task that blocks for pluseWidth milliseconds. Pulse writes 1,
             // waits, then writes 0; any other type writes 0 then 1, which is how WriteRising
             // (Negative) and WriteFalling (Pulse) end on a rising or a falling edge.
             return Task.Factory.StartNew(() =>
             {
                 // Locking this instance keeps two pulses on the same register from interleaving
                 // their writes.
                 lock (this)
                 {
                     // If the first write fails, the task returns false and the second write is
                     // never sent.
                     if (!WriteReg((pluseType == PluseType.Pulse) ? 1 : 0))
                     {
                         return false;
                     }
                     System.Threading.Thread.Sleep(pluseWidth);
                     return WriteReg(!(pluseType == PluseType.Pulse) ? 1 : 0);
                 }
             });
         }
        /// <summary>
        /// 写上升沿脉冲，周期默认为十毫秒
        /// </summary>
        /// <returns></returns>
        public Task<bool> WriteRising(int pluseWidth = 10) => WritePluse(pluseWidth, PluseType.Negative);
        /// <summary>
        /// 写下降沿脉冲，周期默认为十毫秒
        /// </summary>
        /// <returns></returns>
        public Task<bool> WriteFalling(int pluseWidth = 10) => WritePluse(pluseWidth, PluseType.Pulse);
        /// <summary>
        /// 写入工程值
        /// </summary>
        /// <param name="writeStr"></param>
        /// <returns></returns>
        public bool WriteReg(string writeStr)
        {
            // In the Default view the text is an engineering value turned back into a raw integer;
            // every other view is handled by the typed switch below.
            if (Comment.ViewType == RegViewType.Default)
            {
                if (string.IsNullOrEmpty(writeStr))
                {
                    ScadaExtersion.PrintTraceError("写入的值不能为空,寄存器:" + Protocol?.DeviceID + "." + this.RegName);
                    return false;
                }
                // double.Parse uses the current culture and throws FormatException on text that is
                // not a number; the empty case was already rejected above.
                var inputData = double.Parse(writeStr);
                //如果有缩放和偏移 则把工程值换算成整形寄存器值
                // This reverses ScaleValue (raw × Scale + Offset): Scale 10, Offset 2, input 52
                // gives (52 − 2) / 10 = 5.
                double outputData = (inputData - (double)Comment.Offset) / (double)Comment.Scale;
                if (RegKind == RegKind.Memnory|| Protocol?.Simulated==true)
                {
                    // Math.Round uses banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4 before
                    // being stored locally.
                    Value=(int)Math.Round(outputData);
                    return true;
                }
                // The protocol receives the original text keyed by RegName; the converted number
                // is only used for the local store above.
                return Protocol.WriteMulReg(new Dictionary<string, string> { { RegName, writeStr } });
            }
            else
            {
                // A null string is treated as empty; outside the String view, text that is not a
                // number is refused.
                writeStr = writeStr ?? "";
                if (RegViewType.String != Comment.ViewType && !double.TryParse(writeStr, out _))
                {
                    ScadaExtersion.PrintTraceError("写入的值不是数字,寄存器:" + Protocol?.DeviceID + "." + this.RegName);
                    return false;
                }
                var addressWidth = 1;
                if (RegArea != null)
                {
                    // Width of one address in bytes, handed to the swap helpers; without an area
                    // it stays 1.
                    addressWidth = (int)RegArea.AddressWidth / 8;
                }
                double writeSource = 0;
                // This reverses ScaleValue: Scale 0.1, Offset 5, input 17.5 gives (17.5 − 5) / 0.1
                // = 125. Integer views round the result, float and double keep the fraction.
                if (RegViewType.String != Comment.ViewType && double.TryParse(writeStr, out var srcData) )
                {
                    if (Comment.ViewType != RegViewType.Float && Comment.ViewType != RegViewType.Double)
                    {
                        writeSource = Math.Round((srcData - (double)Comment.Offset) / (double)Comment.Scale);
                    }
                    else
                    {
                        writeSource = (srcData - (double)Comment.Offset) / (double)Comment.Scale;
                    }
                }
                switch (Comment.ViewType)
                {
                    case RegViewType.Short:
                        short writeShort = 0;
                        // Swaps when ByteSequence is non-zero, differs from the area's TowByteSeq
                        // and the protocol is Modbus.
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int?)RegArea?.TowByteSeq && IsModbus)
                        {
                            writeShort = BitConverter.ToInt16(BitConverter.GetBytes((short)writeSource).TowByteSwap(addressWidth), 0);
                        }
                        else
                        {
                            writeShort = (short)writeSource;
                        }
                        // Memnory registers and simulated protocols store the result through the
                        // Short setter, which applies its own swap test.
                        if (RegKind == RegKind.Memnory || Protocol.Simulated)
                        {
                            Short=writeShort;
                            return true;
                        }
                        return Protocol.WriteObject(RegName, Encoding.Default, writeShort);
                    case RegViewType.UShort:
                        ushort writeUShort = 0;
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int?)RegArea?.TowByteSeq && IsModbus)
                        {
                            // The unsigned value is swapped the same way as Short; the local store
                            // keeps its bits as a short.
                            writeUShort = BitConverter.ToUInt16(BitConverter.GetBytes((ushort)writeSource).TowByteSwap(addressWidth), 0);
                        }
                        else
                        {
                            writeUShort = (ushort)writeSource;
                        }
                        if (RegKind == RegKind.Memnory || Protocol.Simulated)
                        {
                            Short=BitConverter.ToInt16(BitConverter.GetBytes(writeUShort), 0);
                            return true;
                        }
                        return Protocol.WriteObject(RegName, Encoding.Default, writeUShort);
                    case RegViewType.Int32:
                        int writeInt32 = 0;
                        // Swaps when ByteSequence is non-zero, differs from the area's FourByteSeq
                        // and the protocol is Modbus, the same test the Int32 setter uses.
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int?)RegArea?.FourByteSeq && IsModbus)
                        {
                            writeInt32 = BitConverter.ToInt32(BitConverter.GetBytes((int)writeSource).FourByteSwap(addressWidth), 0);
                        }
                        else
                        {
                            writeInt32 = (int)writeSource;
                        }
                        if (RegKind == RegKind.Memnory || Protocol.Simulated)
                        {
                            Int32=writeInt32;
                            return true;
                        }
                        return Protocol.WriteObject(RegName, Encoding.Default, writeInt32);
                    case RegViewType.UInt32:
                        uint writeUInt32 = 0;
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int?)RegArea?.FourByteSeq && IsModbus)
                        {
                            writeUInt32 = BitConverter.ToUInt32(BitConverter.GetBytes((uint)writeSource).FourByteSwap(addressWidth), 0);
                        }
                        else
                        {
                            writeUInt32 = (uint)writeSource;
                        }
                        if (RegKind == RegKind.Memnory || Protocol.Simulated)
                        {
                            // The unsigned bits go into Int32 unchanged; UInt32 reads them back as
                            // unsigned.
                            Int32 = BitConverter.ToInt32(BitConverter.GetBytes(writeUInt32), 0);
                            return true;
                        }
                        return Protocol.WriteObject(RegName, Encoding.Default, writeUInt32);
                    case RegViewType.Float:
                        float writeFloat = 0;
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int)RegArea?.FourByteSeq && IsModbus)
                        {
                            // The swap is done on the four bytes of the float, not on an integer
                            // image of it.
                            writeFloat = BitConverter.ToSingle(BitConverter.GetBytes((float)writeSource).FourByteSwap(addressWidth), 0);
                        }
                        else
                        {
                            writeFloat = (float)writeSource;
                        }
                        if (RegKind == RegKind.Memnory || Protocol.Simulated)
                        {
                            // Stored through the Float setter, which keeps the float separately
                            // from Int32.
                            Float=writeFloat;
                            return true;
                        }
                        return Protocol.WriteObject(RegName, Encoding.Default, writeFloat);
                    case RegViewType.Long:
                        long writeLong = 0;
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int?)RegArea?.OCTByteSeq && IsModbus)
                        {
                            // Eight-byte values are swapped with OCTByteSwap when ByteSequence
                            // differs from the area's OCTByteSeq on Modbus.
                            writeLong = BitConverter.ToInt64(BitConverter.GetBytes((long)writeSource).OCTByteSwap(addressWidth), 0);
                        }
                        else
                        {
                            writeLong = (long)writeSource;
                        }
                        if (RegKind == RegKind.Memnory || Protocol.Simulated)
                        {
                            Int64 = writeLong;
                            return true;
                        }
                        return Protocol.WriteObject(RegName, Encoding.Default, writeLong);
                    case RegViewType.ULong:
                        ulong writeUlong = 0;
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int?)RegArea?.OCTByteSeq && IsModbus)
                        {
                            writeUlong = BitConverter.ToUInt64(BitConverter.GetBytes((ulong)writeSource).OCTByteSwap(addressWidth), 0);
                        }
                        else
                        {
                            writeUlong = (ulong)writeSource;
                        }
                        if (RegKind == RegKind.Memnory || Protocol.Simulated)
                        {
                            // The unsigned bits are stored in Int64 unchanged; UInt64 reads them
                            // back.
                            Int64 = BitConverter.ToInt64(BitConverter.GetBytes(writeUlong), 0);
                            return true;
                        }
                        return Protocol.WriteObject(RegName, Encoding.Default, writeUlong);
                    case RegViewType.Double:
                        double writeDouble = 0;
                        if (Comment.ByteSequence != 0 && Comment.ByteSequence != (int?)RegArea?.OCTByteSeq && IsModbus)
                        {
                            writeDouble = BitConverter.ToDouble(BitConverter.GetBytes((double)writeSource).OCTByteSwap(addressWidth), 0);
                        }
                        else
                        {
                            writeDouble = (double)writeSource;
                        }
                        if (RegKind == RegKind.Memnory || Protocol.Simulated)
                        {
                            // Stored through the Double setter, which keeps its own field rather
                            // than Int64 bits.
                            Double = writeDouble;
                            return true;
                        }
                        return Protocol.WriteObject(RegName, Encoding.Default, writeDouble);
                    case RegViewType.String:
                        // Text is encoded with the annotation's encoding, or Encoding.Default when
                        // there is none.
                        byte[] srcByte = GetEncoding().GetBytes(writeStr);
                        // A configured non-zero StringLength sets the byte length; otherwise the
                        // whole encoded length is used.
                        var endIndex = Comment.StringLength.HasValue && Comment.StringLength.Value != 0 ? Comment.StringLength.Value : srcByte.Length;
                        // Register names matching DTL followed by digits always use the full
                        // encoded length, whatever StringLength says.
                        if (Regex.IsMatch(RegName, @"DTL\d{1,}"))//如果是西门子的以byte为单位的字符
                        {
                            endIndex = srcByte.Length;
                        }
                        // Bytes beyond endIndex are dropped, so text longer than StringLength is
                        // cut.
                        byte[] writeBytes = GetEncoding().GetBytes(writeStr).Take(endIndex).ToArray();
                        //补充一个寄存器地址宽度的数组，剩余部分补零 转换后的字符串长度是ModbusTCP的写入命令寄存器地址的倍数。写入命令需要
                        byte[] writeBytes1 = new byte[writeBytes.Length];//String只支持单地址写
                        if (RegArea != null)
                        {
                            // The buffer is endIndex bytes, or one register's size when endIndex
                            // is under 2; unused bytes stay zero, so StringLength 6 with "AB"
                            // gives A, B, 0, 0, 0, 0.
                            writeBytes1 = new byte[endIndex >= 2 ? endIndex : (int)RegArea.RegDataType / 8];
                        }
                        Array.Copy(writeBytes, writeBytes1, writeBytes.Length);
                        if (Comment.ByteSequence!= 0 && RegArea != null)
                        {
                            var bytesList = new List<byte>();
                            // For 16-bit areas whose byte order differs from the annotation's,
                            // each byte pair is exchanged: A B C D becomes B A D C. An odd
                            // length is first padded with a zero byte.
                            if ((int)RegArea.RegDataType / 8 ==2 && Comment.ByteSequence != (int)(RegArea?.TowByteSeq ?? TowByteSeq.Default))
                            {
                                Array.Resize(ref writeBytes1, (writeBytes1.Length + 1) / 2 * 2);
                                for (int i = 0; i < writeBytes1.Length; i += 2)
                                {
                                    bytesList.Add(writeBytes1[i + 1]);
                                    bytesList.Add(writeBytes1[i]);
                                }
                            }
                            // For 32-bit areas each four-byte group goes through TowByteSwap with
                            // the address width, after zero bytes pad the length to a multiple of
                            // four.
                            if ((int)RegArea.RegDataType / 8 == 4 && Comment.ByteSequence != (int)(RegArea?.FourByteSeq ?? FourByteSeq.Default))
                            {
                                Array.Resize(ref writeBytes1, (writeBytes1.Length + 3) / 4 * 4);
                                for (int i = 0; i < writeBytes1.Length; i+=4)
                                {
                                    bytesList.AddRange(new byte[] { writeBytes1[i], writeBytes1[i + 1], writeBytes1[i + 2], writeBytes1[i + 3] }.TowByteSwap(addressWidth));
                                }
                            }
                            // The buffer is replaced only when one of the swaps above produced
                            // bytes.
                            if (bytesList.Count > 0) writeBytes1 = bytesList.ToArray();
                        }
                        if (RegKind == RegKind.Memnory || (Protocol?.Simulated??false))
                        {
                            // The local store decodes the padded bytes, so trailing zero bytes
                            // become NUL characters in StringValue.
                            StringValue = GetEncoding().GetString(writeBytes1);
                            return true;
                        }
                        // The bytes are decoded back to a string with the same encoding before
                        // being handed to the protocol.
                        return Protocol.WriteObject(RegName, GetEncoding(), GetEncoding().GetString(writeBytes1));
                    default:
                        // Other view types, such as BCD, are not written and return false.
                        return false;

                }
            }
        }
        /// <summary>
        /// 取反
        /// </summary>
        /// <returns></returns>
        public bool Reverse()
        {
            // The simulated path flips Value locally: 0 becomes 1 and any other value becomes 0;
            // an unset simulated value reads as 0, so it becomes 1.
            if (Protocol?.Simulated ?? false)
            {
                Value = Value == 0 ? 1 : 0;
                return true;
            }
            // On a live protocol an unset Value is not equal to 0, so 0 is written.
            return WriteReg(Value == 0 ? 1 : 0);
        }
        private DateTime _LastValueChangeTime;
        /// <summary>
        /// 上次寄存器的值发生改变的时间
        /// </summary>
        public DateTime LastValueChangeTime
        {
            get
            {
                // If never set, the first read fixes the current time as the change time, and
                // later reads return it.
                if (_LastValueChangeTime == DateTime.MinValue)
                    _LastValueChangeTime = DateTime.Now;
                return _LastValueChangeTime;
            }
            set
            {
                if (value != _LastValueChangeTime)
                {
                    _LastValueChangeTime = value;
                    OnPropertyChanged(nameof(LastValueChangeTime));
                }
            }
        }
        private DateTime _LastUpdateTime;
        /// <summary>
        /// 上次读数据的时间
        /// </summary>
        public DateTime LastUpdateTime
        {
            get { return _LastUpdateTime; }
            set
            {
                if (value != _LastUpdateTime)
                {
                    // UpdateRate is the gap between two successive update times: updates 250 ms
                    // apart give 250.
                    UpdateRate = (int)(value - _LastUpdateTime).TotalMilliseconds;
                    _LastUpdateTime = value;
                    OnPropertyChanged(nameof(LastUpdateTime));
                }
            }
        }
        private string _ascII;
        /// <summary>
        /// 数据区域的内容 如果是ASCII格式则返回ASCII字符串，否则返回Hex字符串
        /// </summary>
        public string ASCII
        {
            get
            {
                // A string assigned through the setter takes priority; otherwise the text is
                // decoded from the raw bytes.
                if (_ascII != null) return _ascII;
                if (OriginalBytes == null) return null;
                if (Value != null && RegArea != null)
                {
                    // With a reversed string order the bytes are reversed first: bytes 0x41, 0x42
                    // decode to "AB" normally and to "BA" reversed.
                    if (RegArea.StringSeq == StringSeq.Reverse)
                        return System.Text.Encoding.ASCII.GetString(OriginalBytes.Reverse().ToArray());

                    return System.Text.Encoding.ASCII.GetString((OriginalBytes));
                }
                else return null;
            }
            set
            {
                if (_ascII != value)
                {
                    // The string is always stored, but its notifications and change time are
                    // updated only in the String view.
                    _ascII = value;
                    if (Comment?.ViewType == RegViewType.String)
                    {
                        // The backing field is set directly and the change is announced separately
                        // below.
                        _LastValueChangeTime = LastUpdateTime;
                        OnPropertyChanged(nameof(ASCII));
                        OnPropertyChanged(nameof(LastValueChangeTime));
                    }
                }
            }
        }
        private string _StringValue;
        /// <summary>
        /// 数据区域的内容 如果是ASCII格式则返回ASCII字符串，否则返回Hex字符串
        /// </summary>
        public string StringValue
        {
            // With no string assigned, the text decoded by ASCII is returned.
            get { return _StringValue ?? ASCII; }
            set
            {
                if (_StringValue != value)
                {

                    // OldReading gets the previously assigned string, which is null the first time
                    // even if ASCII was supplying a reading.
                    OldReading = _StringValue;
                    _StringValue = value;
                    // ScaleValue and Reading are announced only in the String view, though the
                    // string is stored for every view.
                    if (Comment?.ViewType == RegViewType.String)
                    {
                        LastValueChangeTime = LastUpdateTime;
                        OnPropertyChanged(nameof(ScaleValue));
                        OnPropertyChanged(nameof(Reading));
                    }
                }
            }
        }
        private int _UpdateRate;

        /// <summary>
        /// 更新速率 单位毫秒
        /// </summary>
        public int UpdateRate
        {
            get { return _UpdateRate; }
            internal set
            {
                // Only a different rate is stored and announced.
                if (value != _UpdateRate)
                {
                    _UpdateRate = value;
                    OnPropertyChanged(nameof(UpdateRate));
                }
            }
        }
        /// <summary>
        /// 工程值 double类型
        /// </summary>
        public double? ScaleValue
        {
            get
            {
                double? source = null;
                if (Comment != null)
                {
                    // In the Default view a non-empty ValueType picks the source by
                    // case-insensitive substring match, tried in this order: "UShort" matches
                    // short and "UInt32" matches int32, so both read signed; text matching none
                    // leaves the result null.
                    if (Comment.ViewType == RegViewType.Default && !string.IsNullOrEmpty(Comment.ValueType))//使用数据类型的转换显示
                    {
                        if (Regex.IsMatch(Comment.ValueType, "short", RegexOptions.IgnoreCase))
                        {
                            source = Short;
                        }
                        else if (Regex.IsMatch(Comment.ValueType, "float", RegexOptions.IgnoreCase))
                        {
                            source = Float;
                        }
                        else if (Regex.IsMatch(Comment.ValueType, "int32", RegexOptions.IgnoreCase))
                        {
                            source = Int32;
                        }
                        else if (Regex.IsMatch(Comment.ValueType, "double", RegexOptions.IgnoreCase))
                        {
                            source = Double;
                        }
                        else if (Regex.IsMatch(Comment.ValueType, "int64", RegexOptions.IgnoreCase))
                        {
                            source = Int64;
                        }
                    }
                    else if (Comment.ViewType != RegViewType.Default)
                    {
                        // In the String view, and for view types not listed such as BCD, no number
                        // is produced and ScaleValue is null.
                        switch (Comment.ViewType)
                        {
                            case RegViewType.String://字符串时不转成数字
                                break;
                            case RegViewType.Short:
                                source = Short;
                                break;
                            case RegViewType.UShort:
                                source = UShort;
                                break;

                            case RegViewType.Int32:
                                source = Int32;
                                break;
                            case RegViewType.UInt32:
                                source = UInt32;
                                break;
                            case RegViewType.Float:
                                source = Float;
                                break;
                            case RegViewType.Long:
                                source = Int64;
                                break;
                            case RegViewType.ULong:
                                source = UInt64;
                                break;
                            case RegViewType.Double:
                                source = Double;
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        // The raw Value is used only in the Default view when ValueType is empty.
                        var content = Value;
                        source = content;
                    }
                    if (!source.HasValue) return null;
                    // The engineering value is raw × Scale + Offset: raw 125, Scale 0.1, Offset 5
                    // gives 17.5.
                    return source.Value * (Comment?.Scale ?? 1) + (Comment?.Offset ?? 0);
                }
                else
                {
                    // Without an annotation the raw Value is returned unscaled.
                    var content = Value;
                    if (!content.HasValue) return null;
                    return content;
                }
            }
        }

        /// <summary>
        /// 读取的对应字符串 整形和浮点型是工程值 开关型是 开或关 其他字符型则是本身字符值  取决于comment文件的ViewType设置
        /// </summary>
        public string Reading
        {
            get
            {
                if (Comment != null)
                {
                    if (Comment.ViewType == RegViewType.String)
                    {
                        // In the String view the text is shown as is, with a space and the unit
                        // appended when a unit is set.
                        return StringValue + (string.IsNullOrEmpty(Comment.Unit) ? "" : " ") + Comment?.Unit; ;
                    }
                    else if (Comment.ViewType == RegViewType.BCD)
                    {
                        // The BCD view shows the hex digits of Value with no unit.
                        return BCDCode;
                    }
                    else if (Comment?.DataDictionary != null)
                    {
                        // Entries are tried in collection order and the first match wins; a null
                        // ScaleValue matches none of them.
                        foreach (var item in Comment.DataDictionary)
                        {
                            if (item.DictionaryType == DataDictionary.DictionaryType.Enumeration)
                            {
                                // Enumeration entries need an exact match of the scaled value with
                                // the key.
                                if (ScaleValue == item.Key)
                                {
                                    return item.Value ?? "";
                                }
                            }
                            else if (item.DictionaryType == DataDictionary.DictionaryType.RangeTable)
                            {
                                if (item.MinValue != null && item.MaxValue != null)
                                {
                                    // Range bounds are exclusive: Min 0 and Max 10 match 5 but not
                                    // 0 or 10.
                                    if (ScaleValue > item.MinValue && ScaleValue < item.MaxValue)
                                    {
                                        return item.Value ?? "";
                                    }
                                }
                                else if (item.MinValue != null)
                                {
                                    if (ScaleValue > item.MinValue)
                                    {
                                        return item.Value ?? "";
                                    }
                                }
                                else if (item.MaxValue != null)
                                {
                                    if (ScaleValue < item.MaxValue)
                                    {
                                        return item.Value ?? "";
                                    }
                                }
                            }
                        }
                    }
                    // Default format G6 keeps six significant digits: 17.5 with unit kg shows
                    // "17.5 kg" and 123456789 shows "1.23457E+08"; a null value leaves only the
                    // space and the unit.
                    return ScaleValue?.ToString(Comment.StringFormat ?? "G6") + (string.IsNullOrEmpty(Comment.Unit) ? "" : " ") + Comment?.Unit;
                }
                else return ScaleValue?.ToString(Comment?.StringFormat ?? "G6") ?? "";
            }
        }
        internal object Extend { get; set; }

        /// <summary>
        /// Falls back to Encoding.Default, the system code page on .NET Framework, when there is no
        /// annotation or it returns no encoding.
        /// </summary>
        public Encoding GetEncoding() => Comment?.GetEncoding() ?? Encoding.Default;


        public override string ToString()
        {
            // Shows the register name, the annotation's Variable in 【】 and the current Reading.
            return RegName + ":【" + Comment?.Variable + "】 " + Reading;
        }

        /// <summary>
        /// True when the annotation's Variable differs from RegName; Comment must not be null.
        /// </summary>
        public bool IsUserDefined => Comment.Variable != RegName;

        /// <summary>
        /// 寄存器用户事件触发
        /// </summary>
        public event EventHandler<RegCustomerEventTriggerEventArgs> CustomerEventTrigger;
        /// <summary>
        /// Lets outside code raise the custom event on this register; with no subscribers nothing
        /// happens.
        /// </summary>
        public void OnCustomEventTrigger(RegCustomerEventTriggerEventArgs regCustomerEventTrigger)
        {
            CustomerEventTrigger?.Invoke(this, regCustomerEventTrigger);
        }

        /// <summary>
        /// 深复制
        /// </summary>
        /// <param name="src"></param>
        public void Copy(RegInfo src)
        {
            // Takes values from src straight into the backing fields, skipping the byte swaps of
            // the setters, and raises the same notifications the setters would; StringValue, Float
            // and Double backing fields are not copied, and no history entry is added.
            State = src.State;
            // src.Value on a simulated source returns 0 when unset, so that 0 is what gets copied.
            if (_Value != src.Value)
            {
                OldValue = _Value;
                // Reading is captured before _Value changes so it can become OldReading in the
                // Default view.
                var lastReading = Reading;

                _Value = src.Value;
                _OriginalBytes = null;
                // OldValue is already set, so RegValueChanged receives both the old and the new
                // raw value.
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(OldValue));
                OnPropertyChanged(nameof(ASCII));
                OnPropertyChanged(nameof(BCDCode));
                if (Comment?.ViewType == RegViewType.Default)  //使用变量配置的格式时
                {
                    // The change time comes from the source's update time rather than from this
                    // register's.
                    LastValueChangeTime = src.LastUpdateTime;
                    OldReading = lastReading;
                    OnPropertyChanged(nameof(ScaleValue));
                    OnPropertyChanged(nameof(Reading));
                }
            }
            if (_short != src.Short)
            {
                // Unlike the Value block, this block leaves OldReading unchanged.
                OldScaleValue = ScaleValue;
                _short = src.Short;
                OnPropertyChanged(nameof(Short));
                OnPropertyChanged(nameof(UShort));
                if (Comment?.ViewType == RegViewType.Short || Comment?.ViewType == RegViewType.UShort)
                {
                    LastValueChangeTime = src.LastUpdateTime;
                    OnPropertyChanged(nameof(ScaleValue));
                    OnPropertyChanged(nameof(Reading));
                }
            }
            if (_Int32 != src.Int32)
            {
                OldScaleValue = ScaleValue;
                _Int32 = src.Int32;
                OnPropertyChanged(nameof(Int32));
                OnPropertyChanged(nameof(UInt32));
                // Float is announced because its getter reinterprets Int32 bits while no float has
                // been assigned.
                OnPropertyChanged(nameof(Float));
                if (Comment?.ViewType == RegViewType.Int32 ||
                    Comment?.ViewType == RegViewType.UInt32 ||
                    Comment?.ViewType == RegViewType.Float
                    )
                {
                    LastValueChangeTime = src.LastUpdateTime;
                    OnPropertyChanged(nameof(ScaleValue));
                    OnPropertyChanged(nameof(Reading));
                }
            }
            if (_Int64 != src.Int64)
            {
                OldScaleValue = ScaleValue;
                _Int64 = src.Int64;
                OnPropertyChanged(nameof(Int64));
                OnPropertyChanged(nameof(UInt64));
                // Double is announced because its getter falls back to the bits of Int64.
                OnPropertyChanged(nameof(Double));
                if (Comment?.ViewType == RegViewType.Long ||
                    Comment?.ViewType == RegViewType.ULong ||
                    Comment?.ViewType == RegViewType.Double
                    )
                {
                    LastValueChangeTime = src.LastUpdateTime;
                    OnPropertyChanged(nameof(ScaleValue));
                    OnPropertyChanged(nameof(Reading));
                }
            }
            // Done last, so UpdateRate is computed from the gap to the source's update time after
            // all values are in place.
            LastUpdateTime = src.LastUpdateTime;
        }
    }
}
