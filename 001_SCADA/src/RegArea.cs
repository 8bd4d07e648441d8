/*
 * Describes one register address area of a device: its name, parent area, address ranges, data
 * type, width, byte orders and read batch size. MsgExtersion.Decoding reads RegDataType,
 * AddressWidth, TowByteSeq, FourByteSeq and ASCIIFourByteSeq to turn a reply into values. Only the
 * properties with a backing field raise PropertyChanged; the auto-properties change silently.
 * RegRange holds one inclusive, non-negative register range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SCADA
{
    /// <summary>
    /// 寄存器地址区域
    /// </summary>
    [DisplayColumn("AreaName")]
    public class RegArea : BaseNotifyPropertyChanged
    {
        private string _AreaName;

        private RegArea _ParentRegArea;

        private string _AreaDescription;

        private string _RegSample;

        private bool _IsReadOnly;
        public string AreaName
        {
            get { return _AreaName; }
            set
            {
                // The change test stops PropertyChanged from firing when the same name is set
                // again; strings are compared by value here.
                if (value != _AreaName)
                {
                    _AreaName = value;
                    this.OnPropertyChanged("AreaName");
                }
            }
        }
        public RegArea ParentRegArea
        {
            get
            {
                return _ParentRegArea ?? this;
            }
            set
            {
                // RegArea declares no equality operator, so this compares references, and
                // assigning the same object again raises nothing.
                if (value != _ParentRegArea)
                {
                    _ParentRegArea = value;
                    this.OnPropertyChanged("ParentRegArea");
                }
            }
        }
        /// <summary>
        /// 区域的描述
        /// </summary>
        public string AreaDescription
        {
            get
            {
                return _AreaDescription;
            }
            set
            {
                if (value != _AreaDescription)
                {
                    _AreaDescription = value;
                    this.OnPropertyChanged("AreaDescription");
                }
            }
        }
        /// <summary>
        /// 寄存器范围
        /// </summary>
        public List<RegRange> RegRanges { get; set; }
        /// <summary>
        /// 寄存器所对应的数据类型
        /// </summary>
        public RegDataType RegDataType { get; set; }
        /// <summary>
        /// 寄存器的地址类型
        /// </summary>

        public AddressType AddressType { get; set; } = AddressType.DEC;
        /// <summary>
        /// 数据位
        /// </summary>
        public AddressWidth AddressWidth { get; set; } = AddressWidth.AddressLayoutByte;
        /// <summary>
        /// 16位数据的字节顺序 [s_byte][b_byte]
        /// </summary>
        public TowByteSeq TowByteSeq { get; set; } = TowByteSeq.BA;
        /// <summary>
        /// 16位ASCII数据的字节顺序 [b_byte][s_byte]
        /// </summary>
        public TowByteSeq ASCIITowByteSeq { get; set; } = TowByteSeq.BA;
        /// <summary>
        /// 32位数据[H_L][L_L][H_H][L_H]
        /// </summary>
        public FourByteSeq FourByteSeq { get; set; } = FourByteSeq.CDAB;
        /// <summary>
        /// 32位数据[L_H][H_H][L_L][H_L]
        /// </summary>
        public FourByteSeq ASCIIFourByteSeq { get; set; } = FourByteSeq.ABCD;
        /// <summary>
        /// 64位数据的字节顺序
        /// </summary>
        public OCTByteSeq OCTByteSeq { get; set; } = OCTByteSeq.EFGHABCD;
        /// <summary>
        /// 字符串格式
        /// </summary>
        public StringSeq StringSeq { get; set; } = StringSeq.Reverse;
        /// <summary>
        /// 寄存器的样式
        /// </summary>
        public string RegSample
        {
            get
            {
                return _RegSample;
            }
            set
            {
                if (value != _RegSample)
                {
                    _RegSample = value;
                    this.OnPropertyChanged("RegSample");
                }
            }
        }
        /// <summary>
        /// 一次读取的数量
        /// </summary>
        public int OnceReadCnt { get; set; } = 100;
        /// <summary>
        /// 是否只读，写标签的时候无法将标签添加到地址区域
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _IsReadOnly;
            }
            set
            {
                if (value != _IsReadOnly)
                {
                    _IsReadOnly = value;
                    this.OnPropertyChanged("IsReadOnly");
                }
            }
        }
        public RegArea()
        {
            // A new area starts as its own parent, so ParentRegArea is not null after
            // construction. No handler can be attached yet, so the notification raised here
            // reaches no one.
            this.ParentRegArea = this;
        }
    }

    /// <summary>
    /// 寄存器范围
    /// </summary>
    public class RegRange
    {
        /// <summary>
        /// 最小范围
        /// </summary>
        public int Min { get; private set; }
        /// <summary>
        /// 最大范围
        /// </summary>
        public int Max { get; private set; }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="Min">寄存器最小范围</param>
        /// <param name="Max">寄存器最大范围</param>
        public RegRange(int Min, int Max)
        {
            // Min > Max is checked first, so (5, 2) reports the ordering error, and only ordered
            // pairs such as (-3, -1) reach the negative check.
            if (Min > Max)
            {
                throw new ArgumentOutOfRangeException("Min", "Min 值不能大于 Max值");
            }
            else if (Min < 0 || Max < 0)
            {
                throw new ArgumentOutOfRangeException("Min,Max", "Min,Max 值不能小于0");
            }
            else
            {
                this.Min = Min;
                this.Max = Max;
                // Each range starts as its own parent, as a RegArea does.
                this.ParentRegRang = this;
            }
        }
        public int RangeLength
        {
            get
            {
                // Both ends count, so Min 0 and Max 99 give 100 registers.
                return Max - Min + 1;
            }
        }
        public RegRange ParentRegRang { get; set; }
    }
}
