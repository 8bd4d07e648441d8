/*
 * Defines a shared base for S7-200 style PLC drivers on top of BaseProtocol, mainly as a table of
 * addressable memory areas plus the name handling and decoding around it. The constructor fills
 * RegAreas with one entry per area name and then links each bit area to the byte area named with a
 * trailing "B". GetRegistersByRangeName and ReadNReg turn a start name, or a start name with a
 * length, into "start~end" range names and RegInfo sets, with bit areas handled apart from the
 * rest. LoadRegs later decodes a reply's data body into RegInfo values keyed by register name.
 * SetBit and ResetBit are one-value writes through WriteReg.
 */
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SCADA.Drive.Siemens
{
    /// <summary>
    /// Abstract, so a concrete driver derives from it and inherits the area table and the parsing
    /// and decoding overrides; everything else comes from BaseProtocol.
    /// </summary>
    public abstract class BaseS7_200 : BaseProtocol
    {
        /// <summary>
        /// Nothing in this class assigns it, so it keeps the enum default unless a derived class
        /// sets it through the protected setter.
        /// </summary>
        public S7Type S7Type
        {
            get;
            protected set;
        }
        /// <summary>
        /// A null or empty address string maps to device address 0; any other text goes through
        /// int.Parse, so non-numeric text throws FormatException before the area table is built.
        /// </summary>
        protected BaseS7_200(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {

        }

        /// <summary>
        /// All area setup happens here, so every instance starts with the same table, and
        /// subclasses add to it or adjust it only after this body has run.
        /// </summary>
        protected BaseS7_200(IComm CommWay, int Address) : base(CommWay, Address)
        {
            this.DeviceAddress = Address;
            // Marks the protocol payload as binary; LoadRegs relies on this when it treats
            // DataBody as raw bytes.
            this.CodeType = CodeType.Bin;
            // Each RegArea binds an area name to its address notation, the width one address
            // spans, its data type, an OnceReadCnt and one valid address range; the bit-style
            // areas use AddressType.OCT except "V", which is DEC.
            this.RegAreas.Add(new RegArea
            {
                AreaName = "I",
                RegSample = "I0.0",
                AreaDescription = "输入寄存器点",
                AddressType = AddressType.OCT,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 240,
                IsReadOnly = true,
                RegRanges = new List<RegRange>() { new RegRange(0, 127) }

            });
            // Byte, word and double-word areas get AB / ABCD byte order, so multi-byte values are
            // taken most significant byte first, which matches how LoadRegs assembles Value.
            this.RegAreas.Add(new RegArea
            {
                AreaName = "IB",
                RegSample = "IB0",
                AreaDescription = "输入寄存器字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutByte,
                RegDataType = RegDataType.Byte,
                OnceReadCnt = 30,
                IsReadOnly = true,
                RegRanges = new List<RegRange>() { new RegRange(0, 16) }

            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "IW",
                RegSample = "IW0",
                AreaDescription = "输入寄存器字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                IsReadOnly = true,
                RegRanges = new List<RegRange>() { new RegRange(0, 8) }

            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "ID",
                RegSample = "ID0",
                AreaDescription = "输入寄存器双字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegDataType = RegDataType.DoubleWord,
                OnceReadCnt = 30,
                IsReadOnly = true,
                RegRanges = new List<RegRange>() { new RegRange(0, 4) }
            });
            // Input-side areas set IsReadOnly and output-side areas leave it out; "I" uses
            // OnceReadCnt 240 while the other bit areas use 256.
            this.RegAreas.Add(new RegArea
            {
                AreaName = "Q",
                RegSample = "Q0.0",
                AreaDescription = "输出寄存器点",
                AddressType = AddressType.OCT,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 256,
                RegRanges = new List<RegRange>() { new RegRange(0, 127) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "QB",
                RegSample = "QB0",
                AreaDescription = "输出寄存器字节",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutByte,
                RegDataType = RegDataType.Byte,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 16) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "QW",
                RegSample = "QW0",
                AreaDescription = "输出寄存器字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 8) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "QD",
                RegSample = "QD0",
                AreaDescription = "输出寄存器双字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegDataType = RegDataType.DoubleWord,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 4) }
            });
            // The analog areas set no TowByteSeq or FourByteSeq, so they keep whatever defaults
            // RegArea supplies.
            this.RegAreas.Add(new RegArea
            {
                AreaName = "AI",
                RegSample = "AI0",
                AreaDescription = "模拟量输入字节",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                IsReadOnly = true,
                RegRanges = new List<RegRange>() { new RegRange(0, 15) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "AIW",
                RegSample = "AIW0",
                AreaDescription = "模拟量输入字",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                IsReadOnly = true,
                RegRanges = new List<RegRange>() { new RegRange(0, 15) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "AQ",
                RegSample = "AQ0",
                AreaDescription = "模拟量输出字节",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 15) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "AQW",
                AreaDescription = "模拟量输出字",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 15) }
            });
            // The bit range runs to 40959 = 5120 × 8 − 1, one bit for each byte of VB 0..5119; M,
            // S, L and SM follow the same rule (32, 32, 64 and 180 bytes).
            this.RegAreas.Add(new RegArea
            {
                AreaName = "V",
                RegSample = "V0.0",
                AreaDescription = "数据寄存器点",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 256,
                RegRanges = new List<RegRange>() { new RegRange(0, 40959) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "VB",
                RegSample = "VB0",
                AreaDescription = "数据寄存器字节",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutByte,
                RegDataType = RegDataType.Byte,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 5119) }
            });
            // VW stops at 5118 and VD at 5116, so the widest value still ends on VB5119; the
            // MW/MD, SW/SD, LW/LD and SMW/SMD limits follow the same pattern against their byte
            // areas.
            this.RegAreas.Add(new RegArea
            {
                AreaName = "VW",
                RegSample = "VW0",
                AreaDescription = "数据寄存器字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 5118) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "VD",
                RegSample = "VD0",
                AreaDescription = "数据寄存器双字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegDataType = RegDataType.DoubleWord,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 5116) }
            });
            // Bit areas must have a matching "<name>B" entry in this list for the linking loop
            // below to give them a ParentRegArea; GetRegistersByRangeName uses that parent.
            this.RegAreas.Add(new RegArea
            {
                AreaName = "M",
                RegSample = "M0.0",
                AreaDescription = "辅助继电器点",
                AddressType = AddressType.OCT,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 256,
                RegRanges = new List<RegRange>() { new RegRange(0, 255) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "MB",
                RegSample = "MB0",
                AreaDescription = "辅助继电器字节",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutByte,
                RegDataType = RegDataType.Byte,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 31) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "MW",
                RegSample = "MW0",
                AreaDescription = "辅助继电器字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 30) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "MD",
                RegSample = "MD0",
                AreaDescription = "辅助继电器双字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegDataType = RegDataType.DoubleWord,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 28) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "S",
                RegSample = "S0.0",
                AreaDescription = "特殊寄存器点",
                AddressType = AddressType.OCT,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 256,
                RegRanges = new List<RegRange>() { new RegRange(0, 255) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "SB",
                RegSample = "SB0",
                AreaDescription = "特殊寄存器字节",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutByte,
                RegDataType = RegDataType.Byte,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 31) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "SW",
                RegSample = "SW0",
                AreaDescription = "特殊寄存器字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 30) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "SD",
                RegSample = "SD0",
                AreaDescription = "特殊寄存器双字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegDataType = RegDataType.DoubleWord,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 28) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "L",
                RegSample = "L0.0",
                AreaDescription = "临时寄存器点",
                AddressType = AddressType.OCT,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 256,
                RegRanges = new List<RegRange>() { new RegRange(0, 511) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "LB",
                RegSample = "LB0",
                AreaDescription = "临时寄存器字节",
                AddressType = AddressType.DEC,

                AddressWidth = AddressWidth.AddressLayoutByte,
                RegDataType = RegDataType.Byte,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 63) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "LW",
                RegSample = "LW0",
                AreaDescription = "临时寄存器字",
                AddressType = AddressType.DEC,

                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 62) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "LD",
                RegSample = "LD0",
                AreaDescription = "临时寄存双字",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegDataType = RegDataType.DoubleWord,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 60) }
            });
            // "SM" is added after "S", and the link lookup compares whole names, so "S" pairs with
            // "SB" and "SM" pairs with "SMB" with no overlap.
            this.RegAreas.Add(new RegArea
            {
                AreaName = "SM",
                RegSample = "SM0.0",
                AreaDescription = "特殊寄存器点",
                AddressType = AddressType.OCT,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 256,
                RegRanges = new List<RegRange>() { new RegRange(0, 1439) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "SMB",
                RegSample = "SMB0",
                AreaDescription = "特殊寄存器字节",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutByte,
                RegDataType = RegDataType.Byte,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 179) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "SMW",
                RegSample = "SMW0",
                AreaDescription = "特殊寄存器字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 178) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "SMD",
                RegSample = "SMD0",
                AreaDescription = "特殊寄存器双字",
                AddressType = AddressType.DEC,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegDataType = RegDataType.DoubleWord,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 176) }
            });
            // "C" and "T" are decoded in LoadRegs from message.Data and message.Int64, not from
            // raw DataBody bytes.
            this.RegAreas.Add(new RegArea
            {
                AreaName = "C",
                RegSample = "C0",
                AreaDescription = "计数器",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 255) }
            });
            this.RegAreas.Add(new RegArea
            {
                AreaName = "T",
                RegSample = "T0",
                AreaDescription = "定时器",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 30,
                RegRanges = new List<RegRange>() { new RegRange(0, 255) }
            });
            // The linking pass has to follow all the Adds because FirstOrDefault searches the
            // whole finished list; it only sets a property on each item, so enumerating while
            // doing so is fine.
            using (List<RegArea>.Enumerator enumerator = this.RegAreas.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    RegArea item = enumerator.Current;
                    if (item.RegDataType == RegDataType.Bit)
                    {
                        // For example "V" is paired with "VB" and "SM" with "SMB"; every bit area
                        // in this table has such a partner, so each one gets a parent.
                        RegArea regArea = this.RegAreas.FirstOrDefault((RegArea t) => t.AreaName == item.AreaName + "B");
                        if (regArea != null)
                        {
                            item.ParentRegArea = regArea;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Expands a range name into one RegInfo per register, keyed by name; bit areas are
        /// expanded here, and every other area goes to the base implementation.
        /// </summary>
        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            // A null or empty range gives an empty dictionary, not an exception.
            if (string.IsNullOrEmpty(regNameRange))
            {
                return new Dictionary<string, RegInfo>();
            }
            // The name is uppercased first, so lower-case input such as "v0.0~0.7" resolves to the
            // same area and keys as "V0.0~0.7".
            regNameRange = regNameRange.ToUpper();
            Dictionary<string, RegInfo> dictionary = new Dictionary<string, RegInfo>();
            // GetRegArea looks up the area by the prefix that AreaParse pulls from the range text;
            // the bit test below depends on that result.
            RegArea regArea = this.GetRegArea(regNameRange.AreaParse());
            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                // StartAddress of each end is treated as a linear bit index (byte × 8 + bit), the
                // same form ReadNReg builds with num / 8 and num % 8.
                S7BitRegRange s7BitRegRange = regNameRange.S7BitRegRangeParse();
                int startAddress = s7BitRegRange.StartReg.StartAddress;
                int startAddress2 = s7BitRegRange.EndReg.StartAddress;
                // The outer count is the span in bits, not bytes, so it steps through at least as
                // many bytes as the range covers; the check below drops any bit outside the range.
                // Example: "V10.6~11.1" gives 86..89, four passes over bytes 10..13, and keeps
                // V10.6, V10.7, V11.0 and V11.1.
                for (int i = 0; i < startAddress2 - startAddress + 1; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        string text = regArea.AreaName + (s7BitRegRange.StartReg.ByteAddr + i).ToString() + "." + j.ToString();
                        S7BitReg s7BitReg = text.S7BitRegParse();
                        // Inclusive on both ends, so a range whose start and end are the same
                        // yields exactly one bit.
                        if (s7BitReg.StartAddress >= startAddress && s7BitReg.StartAddress <= startAddress2)
                        {
                            RegInfo regInfo = new RegInfo(this, text, text.S7BitRegParse().StartAddress);
                            // Each bit gets a parent RegInfo named after the linked byte area and
                            // the bit's byte, e.g. V11.0 gets parent "VB11" at address 11; this
                            // needs the ParentRegArea set in the constructor.
                            regInfo.ParentReg = new RegInfo(this, string.Format("{0}{1}", regInfo.RegArea.ParentRegArea.AreaName, s7BitReg.ByteAddr), s7BitReg.ByteAddr);
                            dictionary.Add(text, regInfo);
                        }
                    }
                }
                return dictionary;
            }
            // Non-bit areas go to BaseProtocol with the already uppercased text.
            return base.GetRegistersByRangeName(regNameRange);
        }
        /// <summary>
        /// Turns a start name plus a register count into a "start~end" range name, caches it, and
        /// reads through the single-argument ReadNReg.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            // The cache key joins name and length, e.g. "VW100_5", so the same start with another
            // length is cached separately.
            string key = string.Format("{0}_{1}", regName, length);
            string regNameRange;
            // On a cache hit the range text is reused as is, and no area lookup or parsing is
            // done.
            if (!this.RegLenRegRangeName.TryGetValue(key, out regNameRange))
            {
                RegArea regArea = this.GetRegArea(regName.AreaParse());
                // A length of 1 keeps the name unchanged, with no "~" suffix.
                if (length == 1)
                {
                    regNameRange = regName;
                }
                else if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    // The end bit is the start index plus length − 1, split back into byte and
                    // bit. Example: if "V10.3" parses to 83, length 10 gives 92, i.e. 11.4, and
                    // the range "V10.3~11.4".
                    S7BitReg s7BitReg = regName.S7BitRegParse();
                    int num = s7BitReg.StartAddress + length - 1;
                    s7BitReg = new S7BitReg(num / 8, num % 8);
                    regNameRange = regName + string.Format("~{0}.{1}", s7BitReg.ByteAddr, s7BitReg.BitAddr);
                }
                else
                {
                    // The end is the decimal number in regName plus length − 1, e.g. "VW100" with
                    // length 5 becomes "VW100~104"; the end is written without the area prefix.
                    regNameRange = regName + string.Format("~{0}", regName.AddrParse(AddressType.DEC) + length - 1);
                }
                // TryAdd leaves an existing entry in place, so two callers building the same key
                // at once end up with the same text.
                this.RegLenRegRangeName.TryAdd(key, regNameRange);
            }
            // Calls with only the range string, so the read goes through the overload that takes a
            // range name.
            return this.ReadNReg(regNameRange);
        }
        /// <summary>
        /// Clears a bit by writing the single value 0 through WriteReg; SetBit below writes 1 the
        /// same way.
        /// </summary>
        public override ExecuteResult<bool> ResetBit(string RegName)
        {
            return this.WriteReg(RegName, new int[] { 0 });
        }

        public override ExecuteResult<bool> SetBit(string RegName)
        {
            return this.WriteReg(RegName, new int[] { 1 });
        }
        /// <summary>
        /// Decodes one reply for a single range of one area into RegInfo values, keyed by register
        /// names built in the same format the range parsers use.
        /// </summary>
        protected override Dictionary<string, RegInfo> LoadRegs(RegRange regRange, RegArea regArea, BaseMessage message)
        {
            Dictionary<string, RegInfo> dictionary = new Dictionary<string, RegInfo>();
            // DataBody is copied to an array so the branches below can index it and pad it without
            // touching the message.
            byte[] array = message.DataBody.ToArray<byte>();
            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                // The first byte in the reply is taken as the byte holding regRange.Min, so byte i
                // of the body is PLC byte num + i. Example: Min 83 gives num 10.
                int num = (int)Math.Floor((double)regRange.Min / 8.0);
                for (int i = 0; i < array.Length; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        string text = regArea.AreaName + (num + i).ToString() + "." + j.ToString();
                        S7BitReg s7BitReg = text.S7BitRegParse();
                        // Only bits inside the requested range are kept, so leading bits of the
                        // first byte and trailing bits of the last byte are dropped.
                        if (s7BitReg.StartAddress >= regRange.Min && s7BitReg.StartAddress <= regRange.Max)
                        {
                            // Bit j comes from (byte >> j) & 1, so .0 is the least significant
                            // bit. Example: byte 0x28 sets bits .3 and .5.
                            dictionary.Add(text, new RegInfo(this, text, text.S7BitRegParse().StartAddress)
                            {
                                Value = new int?(array[i] >> j & 1)
                            });
                        }
                    }
                }
            }
            else if (regArea.AreaName == "T" || regArea.AreaName == "C")
            {
                // One entry per address from Min to Max, read at index k from message.Data and
                // message.Int64; these arrays must hold at least Max − Min + 1 items or indexing
                // throws.
                for (int k = 0; k < regRange.Max - regRange.Min + 1; k++)
                {
                    string text2 = regArea.AreaName + (regRange.Min + k).ToString();
                    RegInfo regInfo = new RegInfo(this, text2)
                    {
                        Value = new int?(message.Data[k]),
                        Int32 = message.Data[k],
                        Int64 = message.Int64[k]
                    };
                    dictionary.Add(text2, regInfo);
                }
            }
            else
            {
                // Seven zero bytes are appended so reads of up to eight bytes starting at any
                // index of the original body stay in bounds, with missing bytes read as 0.
                byte[] array2 = array.Concat(new byte[7]).ToArray<byte>();
                // Register l is decoded from bytes starting at index l of the padded body.
                for (int l = 0; l < regRange.Max - regRange.Min + 1; l++)
                {
                    string text3 = regArea.AreaName + (regRange.Min + l).ToString();
                    int? value = null;
                    if (regArea.AddressWidth == AddressWidth.AddressLayoutByte)
                    {
                        value = new int?((int)array2[l]);
                    }
                    if (regArea.AddressWidth == AddressWidth.AddressLayoutInt16)
                    {
                        // Words are taken big-endian, e.g. bytes 0x12 0x34 give 0x1234 = 4660; the
                        // Int32 branch puts four bytes together the same way.
                        value = new int?((array2[l] << 8) + array2[l + 1]);
                    }
                    if (regArea.AddressWidth == AddressWidth.AddressLayoutInt32)
                    {
                        value = new int?((array2[l] << 24) + (array2[l + 1] << 16) + (array2[l + 2] << 8) + array2[l + 3]);
                    }
                    // Short, Int32 and Int64 reverse their slices so that BitConverter, which uses
                    // the machine's byte order, reads the big-endian bytes correctly on a
                    // little-endian host; Int32 and Int64 fall back to 0 when fewer than 4 or 8
                    // bytes remain from l.
                    RegInfo regInfo2 = new RegInfo(this, text3)
                    {
                        Value = value,
                        Short = BitConverter.ToInt16(array2.Skip(l).Take(2).Reverse().ToArray<byte>(), 0),
                        Int32 = ((array2.Length > l + 3) ? BitConverter.ToInt32(array2.Skip(l).Take(4).Reverse().ToArray<byte>(), 0) : 0),
                        Int64 = ((array2.Length > l + 7) ? BitConverter.ToInt64(array2.Skip(l).Take(8).Reverse().ToArray<byte>(), 0) : 0L)
                    };
                    dictionary.Add(text3, regInfo2);
                }
            }
            // Entries added in one call never collide, because each register name in a branch is
            // built from a distinct index.
            return dictionary;
        }
    }
}
