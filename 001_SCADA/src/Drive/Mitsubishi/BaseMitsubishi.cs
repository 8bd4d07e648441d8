/*
 * Maps Mitsubishi register names onto per-register RegInfo entries for areas addressed in octal,
 * in hex, or in word-plus-bit form (MixHex, such as D10.E), where each bit gets the linear number
 * word*16+bit. ReadNReg(name, length) turns a start name and a count into a range name, caches it,
 * and passes it to the range overload. That overload reaches GetRegistersByRangeName, which sets
 * the MixHex area's ParentRegArea; LoadRegs later needs that value to name the bits in a response.
 * MitsubishiExtersions parses the word-plus-bit text, and every other address type falls back to
 * BaseProtocol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SCADA.Drive.Mitsubishi
{
    /// <summary>
    /// 三菱PLC通讯协议基类
    /// </summary>
    public abstract class BaseMitsubishi : BaseProtocol
    {
        public BaseMitsubishi(Comm.IComm comm, string address) : this(comm,
            string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        protected BaseMitsubishi(Comm.IComm commWay, int addr) : base(commWay, addr)
        {
        }

        /// <summary>
        /// The end of the range is the parsed start plus length-1, written back in the area's own
        /// radix, and each name-and-length key is computed only once. For example, if X10 parses as
        /// octal 8 and length is 3, the end is 10, which is written as 12, giving X10~12. A length
        /// of 1 keeps the name unchanged.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            string key = $"{regName}_{length}";
            if (!RegLenRegRangeName.TryGetValue(key, out string regNameRange))
            {
                var area = GetRegArea(regName);
                if (length == 1)
                    regNameRange = regName;
                else if (area.AddressType == AddressType.OCT)
                    regNameRange = regName +
                                   $"~{MsgExtersion.IntToOct(regName.AddrParse(area.AddressType) + length - 1)}";
                else if (area.AddressType == AddressType.HEX)
                    regNameRange = regName +
                                   $"~{MsgExtersion.IntToHex(regName.AddrParse(area.AddressType) + length - 1)}";
                else if (area.AddressType == AddressType.MixHex)
                {
                    // The word area that shares this area's name decides whether the word part
                    // before the dot is read as hex or as decimal.
                    var parentAddrType = GetRegArea(area.AreaName).AddressType;
                    // Worked case with a decimal word area: D10.E with length 4 starts at
                    // 10*16+14=174, so maxAddr is 177. That is written as 11.1 (177>>4 and
                    // 177%16), giving D10.E~11.1.
                    int maxAddr = regName.DataRegBitRangeParse(parentAddrType).Min + length - 1;
                    if (parentAddrType == AddressType.HEX)
                        regNameRange = regName + $"~{GetHexAddr(maxAddr >> 4)}.{maxAddr % 16:X}";
                    else
                        regNameRange = regName + $"~{maxAddr >> 4}.{maxAddr % 16:X}";
                }
                else regNameRange = regName + $"~{regName.AddrParse(AddressType.DEC) + length - 1}";

                // TryAdd leaves any entry already stored under the key in place instead of
                // throwing.
                RegLenRegRangeName.TryAdd(key, regNameRange);
            }

            return ReadNReg(regNameRange);
        }

        /// <summary>
        ///   加载数据响应解析对象集合
        /// </summary>
        /// <param name="regRange"></param>
        /// <param name="regArea"></param>
        /// <param name="message"></param>
        protected override Dictionary<string, RegInfo> LoadRegs(RegRange regRange, RegArea regArea,
            BaseMessage message)
        {
            Dictionary<string, RegInfo> regInfos = new Dictionary<string, RegInfo>();
            #region 16进制寄存器加载产生器

            // Only successful MixHex responses are handled here. Data is read as one value per
            // bit, starting at the 16-aligned boundary below the first requested bit.
            if (string.IsNullOrEmpty(message.ErrorMsg) && regArea.AddressType == AddressType.MixHex)
            {
                if (regArea.AddressType == AddressType.MixHex)
                {
                    // Example: Min 174 and Max 177 give startAddr 160, so i runs from 14 to 17 and
                    // yields D10.E, D10.F, D11.0 and D11.1. The Math.Min bound stops early if the
                    // response carries fewer bits.
                    int startAddr = regRange.Min - regRange.Min % 16;
                    for (int i = regRange.Min - startAddr;
                        i < Math.Min(message.Data.Count, regRange.Max - startAddr + 1);
                        i++)
                    {
                        int regAddr = startAddr + i;
                        string regName;
                        if (regArea.ParentRegArea.AddressType == AddressType.HEX)
                            regName =
                                $"{regArea.AreaName}{GetHexAddr(regAddr >> 4)}.{regAddr % 16:X}";
                        else
                            regName =
                                $"{regArea.AreaName}{regAddr >> 4}.{regAddr % 16:X}";
                        var regInfo = new RegInfo(this, regName, regArea, regAddr)
                            {Value = message.Data[i]};
                        regInfos.Add(regInfo.RegName, regInfo);
                    }
                }

                return regInfos;
            }

            #endregion

            // Failed responses and non-MixHex areas take the base loading path.
            return base.LoadRegs(regRange, regArea, message);
        }

        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            // An empty name yields an empty dictionary. Otherwise the name is upper-cased, so hex
            // letters and keys come out in one case.
            if (string.IsNullOrEmpty(regNameRange))
                return new Dictionary<string, RegInfo>();
            regNameRange = regNameRange.ToUpper();
            var regArea = GetRegArea(regNameRange);

            switch (regArea.AddressType)
            {
                case AddressType.OCT:
                    #region 8进制寄存器产生

                    var octRegRange = TagExtersion.RangeParse(regNameRange, regArea.AddressType);
                    // Rounding Min down to a multiple of 8 only moves the loop's base. The value
                    // start+i still runs from Min through Min+RangeLength-1, and each name is
                    // written in octal.
                    int octRegStartAddr = octRegRange.Min - octRegRange.Min % 8;
                    Dictionary<string, RegInfo> octRegInfos = new Dictionary<string, RegInfo>();
                    for (int i = octRegRange.Min - octRegStartAddr;
                        i < octRegRange.Min - octRegStartAddr + octRegRange.RangeLength;
                        i++)
                    {
                        var regInfo = new RegInfo(this,
                            regArea.AreaName + MsgExtersion.IntToOct(octRegStartAddr + i),
                            octRegStartAddr + i);
                        octRegInfos.Add(regInfo.RegName, regInfo);
                    }

                    return octRegInfos;

                #endregion
                case AddressType.HEX:
                    #region 16进制寄存器加载

                    var hexRegRange = TagExtersion.RangeParse(regNameRange, regArea.AddressType);
                    // Same pattern in base 16. Each name goes through GetHexAddr, so a word part
                    // that starts with a letter gets a leading zero.
                    int hexRegStartAddr = hexRegRange.Min - hexRegRange.Min % 16;
                    Dictionary<string, RegInfo> hexRegInfos = new Dictionary<string, RegInfo>();
                    for (int i = hexRegRange.Min - hexRegStartAddr;
                        i < hexRegRange.Min - hexRegStartAddr + hexRegRange.RangeLength;
                        i++)
                    {
                        string regAddr = GetHexAddr(hexRegStartAddr + i);
                        regAddr = regAddr.ToUpper();
                        var regInfo = new RegInfo(this, regArea.AreaName + regAddr,
                            regArea, hexRegStartAddr + i);
                        hexRegInfos.Add(regInfo.RegName, regInfo);
                    }

                    return hexRegInfos;

                #endregion
                case AddressType.MixHex:
                    #region 双16进制寄存器加载

                    // This sets shared state on the area object: LoadRegs, SLMPASCIICmd and
                    // SLMPASCIIMessage all read ParentRegArea later.
                    regArea.ParentRegArea = GetRegArea(regArea.AreaName);
                    var bitRegRange = MitsubishiExtersions.DataRegBitRangeParse(regNameRange, regArea.ParentRegArea.AddressType);
                    Dictionary<string, RegInfo> bitRegDic =
                        new Dictionary<string, RegInfo>();
                    // i is the linear bit number word*16+bit. Each entry also gets a ParentReg for
                    // its word, named by the text before the dot and addressed as i>>4.
                    for (int i = bitRegRange.Min; i < bitRegRange.Min + bitRegRange.RangeLength; i++)
                    {
                        string regAddr;
                        if (regArea.ParentRegArea.AddressType == AddressType.HEX)
                            regAddr =
                                $"{regArea.AreaName}{GetHexAddr(i >> 4)}.{i % 16:X}";
                        else
                            regAddr =
                                $"{regArea.AreaName}{i >> 4}.{i % 16:X}";
                        var regInfo = new RegInfo(this, regAddr, regArea, i)
                        {
                            ParentReg = new RegInfo(this,
                                regAddr.Split('.')[0], regArea.ParentRegArea,
                                i >> 4)
                        };
                        bitRegDic.Add(regInfo.RegName, regInfo);
                    }

                    return bitRegDic;

                #endregion
                default:
                    return base.GetRegistersByRangeName(regNameRange);
            }
        }

        /// <summary>
        /// Prefixes 0 when the hex text starts with a letter, so if IntToHex gives A the result is
        /// 0A. The word part then begins with a digit, as bitAddrParrent requires.
        /// </summary>
        private string GetHexAddr(int value)
        {
            string regAddr = MsgExtersion.IntToHex(value);

            if (Regex.IsMatch(regAddr, "^[a-fA-F]"))
                regAddr = "0" + regAddr;
            return regAddr;
        }
    }

    internal static class MitsubishiExtersions
    {
        private static string bitAddrParrent = @"\d{1,}[A-Fa-f0-9]{0,}\.[A-Fa-f0-9]";

        /// <summary>
        /// Returns word*16+bit; the word is read in decimal for DEC and in hex otherwise, and the
        /// bit digit is always read as hex. For example, D12.A in decimal gives 12*16+10=202.
        /// Throws when no word-plus-bit part is found.
        /// </summary>
        internal static int DataRegBitParse(this string RegName,
            AddressType address = AddressType.DEC)
        {
            string bitAddr = Regex.Match(RegName, bitAddrParrent).Value;
            if (bitAddr != null && bitAddr.Length > 0)
            {
                string regAddr = Regex.Match(bitAddr, @"^[A-Fa-f0-9]{1,}(?=\.)").Value;
                string bitPos = Regex.Match(bitAddr, @"(?<=\.)[A-Fa-f0-9]").Value;
                if (address == AddressType.DEC)
                    return int.Parse(regAddr) * 16 + MsgExtersion.HexToInt(bitPos);
                else
                    return MsgExtersion.HexToInt(regAddr) * 16 + MsgExtersion.HexToInt(bitPos);
            }

            throw new Exception("数据寄存器位操作地址设置不正确，请使用 D0.1类似的地址格式");
        }

        /// <summary>
        /// The first match becomes Min and the last becomes Max, so D10.E~11.1 gives 174..177 and a
        /// single address gives Min equal to Max. Text with no match throws.
        /// </summary>
        internal static RegRange DataRegBitRangeParse(this string regName, AddressType address = AddressType.DEC)
        {
            if(!Regex.IsMatch(regName, bitAddrParrent))
                throw new Exception("数据寄存器位操作地址设置不正确，请使用  DIO0.1类似的地址格式");

            System.Text.RegularExpressions.MatchCollection result = Regex.Matches(regName, bitAddrParrent);
            if (result.Count > 0)
            {
                int minAddr = DataRegBitParse(result[0].Value, address);
                int maxAddr = DataRegBitParse(result[result.Count - 1].Value, address);
                return new RegRange(minAddr, maxAddr);
            }

            throw new Exception("数据寄存器位操作地址设置不正确，请使用 DIO0.1类似的地址格式");
        }

    }
}
