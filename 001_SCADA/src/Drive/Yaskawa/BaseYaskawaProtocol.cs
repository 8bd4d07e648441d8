using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.Drive.Yaskawa
{
    /// <summary>
    /// MemoBus 协议  地址按10进制解析
    /// </summary>
    public abstract class BaseYaskawaProtocol : BaseProtocol
    {
        /// <summary>
        /// 创建读取命令
        /// </summary>
        /// <param name="tagName">寄存器名称</param>
        /// <param name="dataDirect">方向</param>
        /// <param name="dataLength">长度</param>
        /// <returns></returns>
        protected abstract BaseCmd CreateCmd(string tagName, DataDirect dataDirect = DataDirect.Read, int dataLength = 1);
        /// <summary>
        /// A null or empty address means device 0; any other text must parse as an int, or
        /// int.Parse throws.
        /// </summary>
        public BaseYaskawaProtocol(IComm comm, string address) : this(comm, String.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {

        }
        public BaseYaskawaProtocol(IComm comm, int address) : base(comm, address)
        {

            // Every area spans 0–32677. Only the B areas are set to MixHex here, so only they take
            // the mixed bit addressing used below.
            RegAreas = new List<RegArea>(){
             new RegArea(){AreaName="GB", AddressWidth = AddressWidth.AddressLayoutBit ,AddressType = AddressType.MixHex,RegDataType=RegDataType.Bit, AreaDescription=" 数据寄存器(G) Bit",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
             new RegArea(){AreaName="GW", AddressWidth = AddressWidth.AddressLayoutInt16 ,RegDataType=RegDataType.Word, AreaDescription=" 数据寄存器(G) 字",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
             new RegArea(){AreaName="GL", AddressWidth = AddressWidth.AddressLayoutInt32 ,RegDataType=RegDataType.DoubleWord, AreaDescription=" 数据寄存器(G) 双字",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},

             new RegArea(){AreaName="SB", AddressWidth = AddressWidth.AddressLayoutBit ,AddressType = AddressType.MixHex,RegDataType=RegDataType.Bit,AreaDescription="系统寄存器(S) Bit",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
             new RegArea(){AreaName="SW", AddressWidth = AddressWidth.AddressLayoutInt16 ,RegDataType=RegDataType.Word ,AreaDescription="系统寄存器(S) 字",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
             new RegArea(){AreaName="SL", AddressWidth = AddressWidth.AddressLayoutInt32 ,RegDataType=RegDataType.DoubleWord,AreaDescription="系统寄存器(S) 双字",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},

             new RegArea(){AreaName="MB", AddressWidth = AddressWidth.AddressLayoutBit ,AddressType = AddressType.MixHex,RegDataType=RegDataType.Bit, AreaDescription="保持寄存器(M) Bit",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
             new RegArea(){AreaName="MW", AddressWidth = AddressWidth.AddressLayoutInt16 ,RegDataType=RegDataType.Word,AreaDescription="保持寄存器(M) 字",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
             new RegArea(){AreaName="ML", AddressWidth = AddressWidth.AddressLayoutInt32 ,RegDataType=RegDataType.DoubleWord,AreaDescription="保持寄存器(M) 双字",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},

             new RegArea(){AreaName="IB", AddressWidth = AddressWidth.AddressLayoutBit ,AddressType = AddressType.MixHex,RegDataType=RegDataType.Bit,AreaDescription="输入寄存器(I) Bit",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
             new RegArea(){AreaName="IW", AddressWidth = AddressWidth.AddressLayoutInt16 ,RegDataType=RegDataType.Word,AreaDescription="输入寄存器(I) 字",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
             new RegArea(){AreaName="IL", AddressWidth = AddressWidth.AddressLayoutInt32 ,RegDataType=RegDataType.DoubleWord,AreaDescription="输入寄存器(I) 双字",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},

             new RegArea(){AreaName="OB", AddressWidth = AddressWidth.AddressLayoutBit,AddressType = AddressType.MixHex ,RegDataType=RegDataType.Bit,AreaDescription="输出寄存器(O) Bit",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
             new RegArea(){AreaName="OW", AddressWidth = AddressWidth.AddressLayoutInt16,RegDataType=RegDataType.Word ,AreaDescription="输出寄存器(O) 字",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
             new RegArea(){AreaName="OL", AddressWidth = AddressWidth.AddressLayoutInt32,RegDataType=RegDataType.DoubleWord,AreaDescription="输出寄存器(O) 双字",RegRanges = new List<RegRange>(){new RegRange(0,32677)}},
            };
        }

        /// <summary>
        /// 如果地址为10进制,则按10进制读取
        /// 如果地址为16进制,则16进制地址转10进制后读取
        /// </summary>
        /// <param name="regNameRange"></param>
        /// <returns></returns>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            RegArea regArea = GetRegArea(regNameRange.AreaParse());
            BaseCmd cmd;
            RegRange regRange;
            // For bit areas, both ends are parsed as hex and turned into linear bit indices, and
            // the command starts at the normalised name of the first one. "MB0010A~MB0010C"
            // becomes 170–172, and the command is for "MB00010A".
            if (regArea.AddressType == AddressType.MixHex)
            {
                regRange = regNameRange.RangeParse(AddressType.HEX);
                var min = GetMixHexAddress(regRange.Min);
                var max = GetMixHexAddress(regRange.Max);
                regRange = new RegRange(min, max);
                cmd = CreateCmd(regArea.AreaName + GetMixHexAddressStr(regRange.Min), DataDirect.Read, regRange.RangeLength);
            }
            else
            {
                regRange = regNameRange.RangeParse(AddressType.DEC);
                cmd = CreateCmd(regArea.AreaName + regRange.Min, DataDirect.Read, regRange.RangeLength);
            }


            BaseMessage msg = SendCmd(cmd);
            // A message carrying an ErrorMsg makes the whole read return null rather than a
            // partial result.
            if (msg.ErrorMsg != null)
            {
                return null;
            }
            if (regArea.AddressType == AddressType.MixHex)
            {
                Dictionary<string, RegInfo> regInfos = new Dictionary<string, RegInfo>();

                // The range is parsed again from the original text to rebuild the same min and
                // max. Each bit i takes its value from msg.Data at offset i − min and is named in
                // normalised form, such as "MB00010A".
                var tmpRegRange = regNameRange.RangeParse(AddressType.HEX);

                var min = GetMixHexAddress(tmpRegRange.Min);
                var max = GetMixHexAddress(tmpRegRange.Max);


                for (int i = min; i <= max; i++)
                {
                    string regName = regArea.AreaName + GetMixHexAddressStr(i);

                    regInfos.Add(regName, new RegInfo(this, regName, regArea, i)
                    {
                        Value = msg.Data[i - min]
                    });

                }
                return regInfos;
            }
            else
            {
                // Tests the width of cmd.RegArea, which a subclass's CreateCmd may replace.
                // BaseMemoBus puts a 16-bit Modbus area on IL and ML commands, so those go to
                // LoadRegs even though their own area here is 32-bit.
                if (cmd.RegArea.AddressWidth == AddressWidth.AddressLayoutInt16)
                {
                    return LoadRegs(regRange, regArea, msg);
                }
                else
                {
                    Dictionary<string, RegInfo> registers = new Dictionary<string, RegInfo>();
                    // Seven zero bytes are appended so that the 8-byte ToInt64 read at the last
                    // address's offset stays in bounds when the body holds 2 bytes per address.
                    // Offsets advance by 2 bytes per address, so the Int32 of address n+1 starts
                    // halfway into that of address n.
                    byte[] bytes = msg.DataBody.Concat(new byte[7]).ToArray();
                    for (int i = 0; i < (regRange.Max - regRange.Min + 1); i++)
                    {
                        var regName = RegNameFormat(regArea, regRange.Min + i);
                        int? value = null;
                        // Only 32-bit areas fill Value and Int32; otherwise Value stays null and
                        // Int32 falls back to 0, while Int64 is read for every address.
                        if (regArea.AddressWidth == AddressWidth.AddressLayoutInt32)
                        {
                            value = BitConverter.ToInt32(bytes, i * 2);
                        }

                        var info = new RegInfo(this, regName)
                        {
                            Value = value,
                            Int32 = value ?? 0,
                            Int64 = BitConverter.ToInt64(bytes, i * 2)
                        };
                        registers.Add(regName, info);
                    }
                    return registers;
                }
            }

        }

        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            // Null or empty input gives an empty dictionary instead of throwing. The text is
            // upper-cased first, so "mb10" reaches GetRegArea and the patterns as "MB10".
            if (string.IsNullOrEmpty(regNameRange))
            {
                return new Dictionary<string, RegInfo>();
            }
            regNameRange = regNameRange.ToUpper();
            RegArea regArea = GetRegArea(regNameRange.AreaParse());
            // Bit areas are enumerated here, one RegInfo per linear bit index, without reading the
            // device; other areas fall back to the base enumeration.
            if (regArea.AddressType == AddressType.MixHex)
            {
                // 10进制寄存器
                Dictionary<string, RegInfo> regInfos = new Dictionary<string, RegInfo>();

                var tmpRegRange = regNameRange.RangeParse(AddressType.HEX);

                var min = GetMixHexAddress(tmpRegRange.Min);
                var max = GetMixHexAddress(tmpRegRange.Max);


                for (int i = min; i <= max; i++)
                {
                    string regName = regArea.AreaName + GetMixHexAddressStr(i);

                    regInfos.Add(regName, new RegInfo(this, regName, regArea, i));

                }
                return regInfos;
            }

            return base.GetRegistersByRangeName(regNameRange);
        }
        internal static int GetMixHexAddress(int address)
        {
            // Example: 266 (0x10A) → 266 >> 4 = 16 → "10" in hex → read as decimal 10 → 10·16 +
            // 266 % 16 = 170. The hex digits above the last one must all be 0–9: for 0x1A0 the
            // text "1A" makes int.Parse throw FormatException.
            return int.Parse((address >> 4).ToString("X1")) * 16 + (address % 16);
        }

        internal static string GetMixHexAddressStr(int address)
        {
            // Reverses GetMixHexAddress: 170 → word 170/16 = 10, padded to "00010", and bit 10
            // written as "A", giving "00010A". For non-negative input the word part always has at
            // least five digits.
            return $"{(int)Math.Floor(address * 1.0 / 16 ):D5}{(address % 16).ToString("X1")}";
        }

        protected override string RegNameFormat(RegArea regArea, int address)
        {
            // Bit areas keep the base naming; word and double-word areas pad the address to five
            // digits, so MW with 12 gives "MW00012".
            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                return base.RegNameFormat(regArea, address);
            }
            return $"{regArea.AreaName}{address.ToString("D5")}";
        }
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            RegArea regArea = GetRegArea(regName.AreaParse());
            if (regArea.AddressType == AddressType.MixHex)
            {
                //10进制地区寄存器
                var reg = regName.RangeParse(AddressType.HEX);
                // Builds a range name from a start and a count. The start is the parsed value
                // written back as hex with at least two digits, and the end is the name of the bit
                // length − 1 places further on. "MB0010A" with length 3 becomes "MB10A~00010C",
                // which RangeParse reads back as 0x10A–0x10C. Bit 0x10F with length 2 ends at
                // "000110", crossing into word 11.
                var start = reg.Min.ToString("X2");
                string end = GetMixHexAddressStr(GetMixHexAddress(reg.Min) + length - 1);
                return ReadNReg(regArea.AreaName + start + "~" + end);
            }
            else
            {
                return base.ReadNReg(regName, length);
            }
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // The number of values sets the command length, and they are written in order starting
            // at regName's address.
            BaseCmd cmd = CreateCmd(regName, DataDirect.Write, @params.Length);
            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }

        public override ExecuteResult<bool> SetBit(string regName)
        {
            // Here bit writes are plain one-value register writes; BaseMemoBus overrides SetBit
            // and ResetBit to use the single-coil function.
            return WriteReg(regName, 1);
        }

        public override ExecuteResult<bool> ResetBit(string regName)
        {
            return WriteReg(regName, 0);
        }
    }
}
