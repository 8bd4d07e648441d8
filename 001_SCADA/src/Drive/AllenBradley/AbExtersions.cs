/*
 * Turns Allen-Bradley address text into a numeric RegRange. Bit addresses such as "O:1/1~O:1/5"
 * are flattened to word*16+bit, giving 17..21. Word addresses such as "N3:3~N3:10" take the
 * numbers after ':' from the first and last parts. Malformed text ends in an exception, either one
 * thrown here or one from int.Parse.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SCADA.Drive.AllenBradley
{
    /// <summary>
    /// Ab 位寄存器
    /// </summary>
    class ABBitReg
    {
        /// <summary>
        /// 构造AB地址位
        /// </summary>
        /// <param name="ByteAddr"></param>
        /// <param name="BitAddr"></param>
        public ABBitReg(int ByteAddr,int BitAddr)
        {
            // Offsets are stored as given and nothing limits BitAddr to 0–15, so a larger bit
            // offset runs into the next word's values in StartAddress.
            this.ByteAddr = ByteAddr;
            this.BitAddr = BitAddr;
        }
        /// <summary>
        /// 字节偏移量
        /// </summary>
        public int ByteAddr { get; set; }
        /// <summary>
        /// 位偏移量
        /// </summary>
        public int BitAddr { get; set; }
        /// <summary>
        /// 最终地址
        /// </summary>
        public int StartAddress { get { return ByteAddr * 16 + BitAddr; } }
    }


    /// <summary>
    /// AB 寄存器
    /// </summary>
    class ABReg
    {
        /// <summary>
        /// 寄存器区域
        /// </summary>
        public string RegArea { get; set; }
        /// <summary>
        /// 插槽号
        /// </summary>

        public int Slot { get; set; }
        /// <summary>
        /// 地址偏移
        /// </summary>

        public int Address { get; set; }
        /// <summary>
        /// 构造AB 寄存器
        /// </summary>
        /// <param name="regArea"></param>
        /// <param name="slot"></param>
        /// <param name="address"></param>
        public ABReg(string regArea,int slot,int address)
        {
            this.RegArea = regArea;
            this.Slot = slot;
            this.Address = address;
        }
    }

    /// <summary>
    /// AB 扩展方法
    /// </summary>
    static class ABExtersions
    {
        /// <summary>
        /// AB PLC 位寄存器解析
        /// </summary>
        /// <param name="RegName"></param>
        /// <returns></returns>
        static ABBitReg ABBitRegParse(this string RegName)
        {
            var parr = Regex.Match(RegName, @"/\d{1,}").Value;
            if (parr != null && parr.Length > 0)
            {
                // The digits before the slash are the word offset. "/1" has none and falls back to
                // 0, so it maps to StartAddress 1, while "3/5" maps to 3*16+5 = 53.
                var n = Regex.Match(RegName, @"^\d{1,}(?=/)").Value;
                var bitAddr = Regex.Match(RegName, @"(?<=/)\d{1,}").Value;

                return new ABBitReg(n.Length>0?int.Parse(n):0, int.Parse(bitAddr));
            }
            else
            {
                throw new Exception("位读取时寄存器地址设置不正确，请使用 O:1/1 或 O/1 类似的地址格式");
            }
        }


        /// <summary>
        /// AB PLC 位寄存器解析
        /// </summary>
        /// <param name="RegName"></param>
        /// <returns></returns>
        internal static RegRange ABBitRegRangeParse(this string RegName)
        {
            // Because the digits before '/' are optional, "O:1/1" yields the match "1/1" and "O/1"
            // yields "/1". The file part before ':' never becomes part of a match.
            var match = Regex.Matches(RegName,@"\d{0,}/\d{1,}");
            if (match.Count >0)
            {
                // With a single address both ends come from the same match, so "O:2/4" gives the
                // range 36..36.
                var start= ABBitRegParse(match[0].Value);
                var end= ABBitRegParse(match[match.Count-1].Value);
                return new RegRange(start.StartAddress, end.StartAddress);
            }
            else
            {
                throw new Exception("位读取时寄存器地址设置不正确，请使用 O:3/1类似的地址格式");
            }
        }

        /// <summary>
        /// AB PLC 寄存器解析
        /// </summary>
        /// <param name="regName"></param>
        /// <returns></returns>
        internal static RegRange ABRegRangeParese(this string regName)
        {
            var matchs = regName.Split("~".ToCharArray()).ToList();
            if (matchs.Count>0)
            {
                // For "N3:3~N3:10" the area is "N3", the slot digits are "3", the start is 3 and
                // the end, read from the last part "N3:10", is 10, giving RegRange(3, 10). Text
                // without '~' leaves one part, so start and end are equal.
                var area = matchs[0].Split(":".ToCharArray())[0];
                var regArea = TagExtersion.AreaParse(area);
                var slotStr = Regex.Match(area, @"\d{1,}").Value;
                var start = Regex.Match(matchs[0], @"(?<=:)\d{1,}").Value;
                int slot = slotStr?.Length>0? int.Parse(slotStr):0;
                int startNum = int.Parse(start);
                ABReg abreg = new ABReg(regArea, slot, startNum);
                // Only the offset is read from the last part, and the range keeps the first part's
                // area and slot.
                var endStr = Regex.Match(matchs[matchs.Count-1], @"(?<=:)\d{1,}").Value;
                int endAddr = int.Parse(endStr);
                ABReg endArr = new ABReg(regArea, slot, endAddr);
                return new RegRange(abreg.Address, endArr.Address);
            }
            else
            {
                throw new Exception("位读取时寄存器地址设置不正确，请使用 N3:3类似的地址格式");
            }

        }

    }
}
