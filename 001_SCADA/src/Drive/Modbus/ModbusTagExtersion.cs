/*
 * Parses Modbus register names into area, zero-based address range and bit position. A numeric
 * name is an area digit followed by five decimal or four hexadecimal digits counted from 1. Other
 * names start with letters and their address is read as decimal by TagExtersion.RangeParse. A ".n"
 * suffix with n from 0 to 15 selects a bit inside a 16-bit register and is stripped before the
 * area or address is parsed.
 */
using System;
using System.Text.RegularExpressions;

namespace SCADA.Drive.Modbus
{
    internal static class ModbusTagExtersion
    {
        /// <summary>
        /// A six-digit name also matches the five-character pattern, because "400001" starts with
        /// "40000". Callers therefore test the six-digit pattern first.
        /// </summary>
        public const string FiveBitAddressPattern = @"^[0|1|3|4][0-9a-fA-F]{4}";
        public const string SixBitAddressPattern = @"^[0|1|3|4][0-9]{5}";
        /// <summary>
        /// With this alternation order, ".12" is taken by 1[0-5], ".07" by 0[0-9] and ".9" by
        /// [0-9].
        /// </summary>
        private static string bitAddrParrent = @"(0[0-9]|1[0-5]|[0-9])";//匹配0~15
                                                                        /// <summary>
                                                                        /// 获取寄存器区
                                                                        /// </summary>
                                                                        /// <param name="regName"></param>
                                                                        /// <returns></returns>
        public static string ModbusAreaParse(this string regName)
        {
            // For example, "40001.3" becomes "40001" and yields "4", while "HR10" yields "HR".
            var addrstr = Regex.Replace(regName, @"\." + bitAddrParrent, "");

            if (Regex.IsMatch(addrstr, SixBitAddressPattern) || Regex.IsMatch(addrstr, FiveBitAddressPattern))
                return addrstr.Substring(0, 1);
            else
                //字母类区先自定义格式 read(10004.0)
                return Regex.Match(addrstr, @"^[a-zA-Z]{1,}").Value;
        }
        /// <summary>
        /// 获取最小范围
        /// </summary>
        /// <param name="tagName"></param>
        /// <returns></returns>
        public static RegRange ModbusRangeParse(this string tagName)
        {
            // The unanchored Matches call collects every six-digit run: the first gives Min and
            // the last gives Max, each minus 1. For example, "400001-400010" gives 0 to 9.
            if (Regex.IsMatch(tagName, SixBitAddressPattern))
            {
                var rt = Regex.Matches(tagName, SixBitAddressPattern.Replace("^", ""));
                int min = int.Parse(rt[0].Value.Substring(1)) - 1; int max = int.Parse(rt[rt.Count - 1].Value.Substring(1)) - 1;
                return new RegRange(min, max);
            }
            else if (Regex.IsMatch(tagName, FiveBitAddressPattern))
            {
                // The four digits after the area are hexadecimal; for example, "4000A" gives 10,
                // minus 1, so 9.
                var rt = Regex.Matches(tagName, FiveBitAddressPattern.Replace("^", ""));
                int min = rt[0].Value.Substring(1).HexToInt() - 1; int max = rt[rt.Count - 1].Value.Substring(1).HexToInt() - 1;
                return new RegRange(min, max);
            }
            else
            {
                //自定义格式
                return TagExtersion.RangeParse(tagName, AddressType.DEC);
            }
        }
        /// <summary>
        /// modbus 寄存器位读取
        /// </summary>
        /// <param name="regName"></param>
        /// <returns></returns>
        internal static ModbusDataBitReg ModbusDataBitRegParse(this string regName)
        {
            //移除位上的数字分离真正的寄存器地址
            var addrstr = Regex.Replace(regName, @"\." + bitAddrParrent, "");
            // The bit is found by rebuilding the address text from Min + 1. For example,
            // "400011.3" has Min 10, so the text is "00011" and bit 3 is found, giving (10, 3).
            // Hexadecimal names are rebuilt in upper case with X4, and letter names use Min itself
            // before the dot.
            var f5AddrRule = IsFivBitAddress(addrstr);
            if (Regex.IsMatch(addrstr, SixBitAddressPattern) || Regex.IsMatch(addrstr, FiveBitAddressPattern))
            {
                var regRange = ModbusRangeParse(addrstr);
                string compareStr = f5AddrRule ? (regRange.Min + 1).ToString("X4") : (regRange.Min + 1).ToString("D5");
                var bit = Regex.Match(regName, @"(?<=" + compareStr + @"\.)" + bitAddrParrent);
                if (bit != null && bit.Length > 0)
                    return new ModbusDataBitReg(regRange.Min, bit.Length == 0 ? 0 : int.Parse(bit.Value));
            }
            else
            {
                var regRange = ModbusRangeParse(addrstr);
                var bit = Regex.Match(regName, @"(?<=" + regRange.Min + @"\.)" + bitAddrParrent);
                if (bit != null && bit.Length > 0)
                    return new ModbusDataBitReg(regRange.Min, bit.Length == 0 ? 0 : int.Parse(bit.Value));
            }
            // Reached whenever no ".n" follows the rebuilt address.
            throw new Exception("位读取时寄存器地址设置不正确，请使用 HR0.1类似的地址格式");

        }
        /// <summary>
        /// Returns a range of bit indexes computed as register * 16 + bit. For example, "400011.3"
        /// gives 163 to 175, because a single register ends at bit 15. When the two ends differ,
        /// both need a ".n" suffix, since int.Parse of an empty match throws.
        /// </summary>
        internal static RegRange MobdusDataRegBitParse(this string regName)
        {

            //移除位上的数字分离真正的寄存器地址
            var addrstr = Regex.Replace(regName, @"\." + bitAddrParrent, "");
            var f5AddrRule = IsFivBitAddress(addrstr);
            var regRange = ModbusRangeParse(addrstr);
            string compareStr1, compareStr2;
            if (Regex.IsMatch(addrstr, SixBitAddressPattern) || Regex.IsMatch(addrstr, FiveBitAddressPattern))
            {
                compareStr1 = f5AddrRule ? (regRange.Min + 1).ToString("X4") : (regRange.Min + 1).ToString("D5");
                compareStr2 = f5AddrRule ? (regRange.Max + 1).ToString("X4") : (regRange.Max + 1).ToString("D5");
            }
            else
            {
                compareStr1 = regRange.Min.ToString();
                compareStr2 = regRange.Max.ToString();
            }
            var bitmin = Regex.Match(regName, @"(?<=" + compareStr1 + @"\.)" + bitAddrParrent);
            var bitmax = Regex.Match(regName, @"(?<=" + compareStr2 + @"\.)" + bitAddrParrent);
            int min = regRange.Min * 16 + int.Parse(bitmin.Value);
            int max = regRange.Max * 16 + (compareStr1 == compareStr2 ? 15 : int.Parse(bitmax.Value));
            return new RegRange(min, max);
        }
        public static int ModbusAddrParse(this string regName)
        {
            // Zero-based: "400001" gives 0.
            return regName.ModbusRangeParse().Min;
        }

        public static bool IsFivBitAddress(this string regName)
        {
            var addrstr = Regex.Replace(regName, @"\." + bitAddrParrent, "");
            // True for anything that is not a six-digit numeric name, so letter names such as
            // "HR10" count as well.
            return !Regex.IsMatch(addrstr, ModbusTagExtersion.SixBitAddressPattern);
        }
    }
}
