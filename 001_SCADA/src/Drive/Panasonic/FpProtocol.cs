/*
 * Converts bit register names such as "X01F" into an area prefix, a decimal word address and a
 * trailing hexadecimal bit digit, and converts them back. FPBitReg flattens the word and bit into
 * one linear bit number. FPBitRegRangeParse applies FPBitRegParse to the first and last address in
 * a range string. FBIntToFPBitRegAddr turns a linear bit number back into word-and-bit text.
 */
using SCADA.Comm;
using System;
using System.Text.RegularExpressions;
namespace SCADA.Drive.Panasonic
{
    class FPBitReg
    {
        public FPBitReg(int byteAddr, int bitAddr, string regAreaName)
        {
            this.WordAddr = byteAddr;
            this.BitAddr = bitAddr;
            this.RegAreaName = regAreaName;
        }
        /// <summary>
        /// 寄存器区域
        /// </summary>
        public string RegAreaName { get; private set; }
        /// <summary>
        /// 字寄存器地址
        /// </summary>
        public int WordAddr { get; private set; }
        /// <summary>
        /// 位地址
        /// </summary>
        public int BitAddr { get; private set; }
        /// <summary>
        /// 寄存器起始地址
        /// </summary>
        public int StartAddress => WordAddr * 16 + BitAddr;
    }
    static class FPExtersions
    {
        /// <summary>
        /// 解析PLC位寄存器地址为字寄存器地址加16进制的位地址返回
        /// </summary>
        /// <param name="regName"></param>
        /// <returns></returns>
        internal static FPBitReg FPBitRegParse(this string regName)
        {
            // The match is the digits before the last character plus that last hex character. For
            // example, "X01F" matches "01F", giving word "01" → 1, bit "F" → 15 and area "X". A
            // one-character match such as "5" in "X5" gives word 0. A name that does not end in a
            // hex digit throws.
            Match match = Regex.Match(regName, @"\d{0,}[0-9a-fA-F]{1}$");
            if (match.Value.Length > 0)
            {
                var wordLength = match.Value.Length;
                string wordAddr = "0";
                if (wordLength != 1)
                    wordAddr = match.Value.Substring(0, wordLength - 1);
                var bitAddr = match.Value.Substring(wordLength - 1, 1);
                return new FPBitReg(int.Parse(wordAddr), bitAddr.HexToInt(), regName.Substring(0, regName.Length - match.Value.Length));
            }
            else
            {
                throw new Exception("位读取时寄存器地址设置不正确，请使用 X01F类似的地址格式");
            }
        }
        /// <summary>
        /// 位寄存器范围名解析
        /// </summary>
        /// <param name="regRangeName"></param>
        /// <returns></returns>
        internal static RegRange FPBitRegRangeParse(this string regRangeName)
        {
            // Each match is an address without its area prefix, so the parsed FPBitReg has an
            // empty area name. Only the first and last matches are used; for example, "X01F~X02E"
            // gives 1*16+15 = 31 to 2*16+14 = 46.
            MatchCollection matchs = Regex.Matches(regRangeName, @"(?<=^\S{1,})\d{0,}[0-9a-fA-F]{1}");
            if (matchs.Count > 0)
            {
                int startbit = matchs[0].Value.FPBitRegParse().StartAddress;
                int endbit = matchs[matchs.Count - 1].Value.FPBitRegParse().StartAddress;
                return new RegRange(startbit, endbit);
            }
            else
            {
                throw new Exception(regRangeName + "没有找到有效地址,请使用\"X01F~X02E\"类似格式");
            }
        }

        /// <summary>
        /// 整型寄存器地址转化为Fp位寄存器地址并返回Hex地址
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        internal static string FBIntToFPBitRegAddr(this int address)
        {
            // This is the inverse of StartAddress, with the word part zero-padded to at least
            // three digits: 31 → "001" + "F" = "001F".
            return (address / 16).ToString("D3") + (address % 16).ToString("X1");
        }

    }
}
