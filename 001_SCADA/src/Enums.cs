/*
 * Holds the enums shared across the SCADA, Drive and DataDictionary namespaces. Several carry
 * values that code can use directly as numbers: DataDirect holds the ASCII codes of 'R' and 'W',
 * AddressWidth and RegDataType hold bit counts, and ASCII holds control byte values. RegState is
 * defined from ConnectStates, so casting between the two keeps the meaning of Good and Bad.
 */
namespace SCADA
{
    public enum DataDirect
    {
        /// <summary>
        /// The values are the character codes 82 and 87, so a cast to char gives 'R' or 'W'.
        /// </summary>
        Read = 'R',
        Write = 'W'
    }

    public enum RunState
    {
        Runing,
        Pause
    }

    public enum CodeType
    {
        Bin = 1,
        ASCII = 2,
        /// <summary>
        /// BCD takes the next value, 3.
        /// </summary>
        BCD
    }

    /// <summary>
    /// 地址宽度(位)
    /// </summary>
    public enum AddressWidth
    {
        /// <summary>
        /// Each value is the number of bits one address step covers, so Int16 is 16 and Byte is 8.
        /// </summary>
        AddressLayoutBit = 1,
        AddressLayoutHalfByte = 4,
        AddressLayoutByte = 8,
        AddressLayoutInt16 = 16,
        AddressLayoutInt24 = 24,
        AddressLayoutInt32 = 32,
        AddressLayoutLong = 64
    }

    public enum RegDataType
    {
        /// <summary>
        /// Values are bit widths as well, so Word / 8 gives 2 bytes per register.
        /// </summary>
        Bit = 1,
        Byte = 8,
        Word = 16,
        DoubleWord = 32
    }

    public enum AddressType
    {
        DEC,
        OCT,
        HEX,
        BIN,
        MixHex,
        MixOct
    }

    public enum AddressAlignmentType
    {
        /// <summary>
        /// The only member, valued 16.
        /// </summary>
        HEX = 16
    }

    public enum TowByteSeq
    {
        Default,
        AB,
        BA
    }

    public enum FourByteSeq
    {
        Default,
        ABCD,
        CDAB
    }

    public enum OCTByteSeq
    {
        ABCDEFGH = 1,
        EFGHABCD = 2
    }

    public enum StringSeq
    {
        Sequence,
        Reverse
    }

    /// <summary>
    /// ASCII 控制字符
    /// </summary>
    public enum ASCII : byte
    {
        NUL = 0x00,
        SOH = 0x01,
        STX = 0x02,
        ETX = 0x03,
        ENQ = 0x05,
        ACK = 0x06,
        DLE = 0x10,
        NAK = 0x15,
        ETB = 0x17
    }
}

namespace SCADA.Drive
{
    public enum RegKind
    {
        Regular = 0,
        System,
        Memnory,
        Vari
    }

    public enum RegState
    {
        /// <summary>
        /// Good is 1 and Bad is 2, the same numbers as Connected and UnConnect.
        /// </summary>
        Good = SCADA.Comm.ConnectStates.Connected,
        Bad = SCADA.Comm.ConnectStates.UnConnect
    }

    public enum PluseType
    {
        Pulse,
        Negative
    }

    public enum RegViewType
    {
        Default = 0,
        BCD,
        Short,
        UShort,
        Int32,
        UInt32,
        Long,
        ULong,
        Float,
        Double,
        /// <summary>
        /// String is 10; Binary follows as 11.
        /// </summary>
        String,
        /// <summary>寄存器按二进制位显示</summary>
        Binary
    }

    public enum StringEncoding
    {
        ASNI,
        ASCII,
        GB2312,
        UTF8,
        Unicode
    }
}

namespace SCADA.DataDictionary
{
    public enum DictionaryType
    {
        Enumeration,
        RangeTable
    }
}
