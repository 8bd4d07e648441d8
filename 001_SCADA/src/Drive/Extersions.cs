/*
 * Helpers that turn register tag text such as "D1000~1100" into an area prefix, a numeric address
 * or an inclusive RegRange in decimal, octal, hexadecimal or binary, and turn numbers back into
 * tag text. They also align ranges, size request bodies, split name lists and swap the halves of
 * byte arrays. IntToAddr puts a 0 before hex text that starts with a letter, because the HEX
 * patterns in AddrParse and RangeParse only start a match on a decimal digit and could not read it
 * back otherwise. SerialModel and TCPModel hold link settings whose ToString gives a one-line
 * summary, and the two EventArgs classes carry a register's old and new value.
 */
using Newtonsoft.Json.Linq;
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace SCADA.Drive
{
    /// <summary>
    /// Carries the previous and new value as untyped objects; RegValueChangedEventArgs below
    /// carries them as nullable ints.
    /// </summary>
    public class RegReadValueChangedEventArgs : EventArgs
    {
        public object NewValue { set; get; }
        public object OldValue { set; get; }

    }
    public class RegValueChangedEventArgs : EventArgs
    {
        public int? NewValue { set; get; }
        public int? OldValue { set; get; }

    }

    /// <summary>
    /// Serial link settings; these are plain auto-properties, so changing them raises no
    /// PropertyChanged even though the class derives from BaseNotifyPropertyChanged.
    /// </summary>
    public class SerialModel : BaseNotifyPropertyChanged//串口通讯设置
    {
        //串口号
        public string PortName { set; get; }
        //波特率
        public int BaudRate { set; get; }
        //校验位
        public Parity Parity { set; get; }
        //数据位
        public int DataBits { set; get; }
        //停止位
        public StopBits StopBits { set; get; }
        //最小通讯间隔 单位MS
        public int MinInterval { set; get; }
        //响应超时
        public int TimeOut { set; get; }

        /// <summary>
        /// Yields text such as "COM1,9600,None,8,One[500:20]", with TimeOut before MinInterval
        /// inside the brackets.
        /// </summary>
        public override string ToString()
        {
            return $"{PortName},{BaudRate},{Parity},{DataBits},{StopBits}[{TimeOut}:{MinInterval}]";
        }

    }

    public static class TagExtersion
    {
        /// <summary>
        /// 判断地址是否在范围内
        /// </summary>
        /// <param name="list"></param>
        /// <param name="Addr"></param>
        /// <returns></returns>
        public static bool AddrInRange(this List<RegRange> list, uint Addr)
        {
            // Ranges are inclusive at both ends and checked in list order; the first hit returns
            // true and an empty list returns false. Example: with ranges 0–99 and 200–299, 250
            // gives true and 150 gives false.
            foreach (var item in list)
            {
                if (Addr >= item.Min && Addr <= item.Max)
                {
                    return true;
                }
            }
            return false;
        }

        public static string AreaParse(this string tagName)
        {
            // Takes the run of ASCII letters at the start of the trimmed name, so "  MW100" gives
            // "MW"; a name that starts with a digit gives an empty string, which is what
            // Regex.Match yields when nothing matches.
            return Regex.Match(tagName.Trim(), "^[a-zA-Z]{1,}").Value;
        }
        /// <summary>
        /// 从寄存器名称转换为皆然数
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="addressType"></param>
        /// <returns></returns>
        public static int AddrParse(this String tagName, AddressType addressType = AddressType.DEC)
        {
            // Every failure ends at the trailing return 0. That covers no match, an AddressType
            // with no branch here (such as MixHex), and any parse exception swallowed by the empty
            // catch. A result of 0 therefore looks the same as a real address 0.
            try
            {
                if (addressType == AddressType.DEC)
                {
                    // The lookbehind needs at least one non-space character before the digits, so
                    // the number never starts at the first character: "D100" gives 100 and "GW10"
                    // gives 10, but "100" gives 0 from its trailing "00".
                    string tmp = Regex.Match(tagName, "(?<=^\\S{1,})\\d{1,}").Value;
                    if (tmp?.Length > 0)
                    {
                        return int.Parse(tmp);
                    }
                }
                if (addressType == AddressType.OCT)
                {
                    // Same lookbehind, but only digits 0–7 are taken, so an 8 or 9 ends the match
                    // early: "Y18" passes just "1" to OctToInt.
                    string tmp = Regex.Match(tagName, "(?<=^\\S{1,})[0-7]{1,}").Value;
                    if (tmp?.Length > 0)
                    {
                        return tmp.OctToInt();
                    }
                }
                if (addressType == AddressType.HEX)
                {
                    // The match must begin with a decimal digit and may go on with hex digits, so
                    // leading area letters that are also hex digits are skipped: "DA1F" passes
                    // "1F" to HexToInt.
                    string tmp = Regex.Match(tagName, "(?<=^\\S{1,})\\d[0-9a-fA-F]{0,}").Value;
                    if (tmp?.Length > 0)
                    {
                        return tmp.HexToInt();
                    }
                }
                if (addressType == AddressType.BIN)
                {
                    // Takes the first run of 0s and 1s after the first character, so "B101" passes
                    // "101" to BinToInt.
                    string tmp = Regex.Match(tagName, "(?<=^\\S{1,})[0-1]{1,}").Value;
                    if (tmp?.Length > 0)
                    {
                        return MsgExtersion.BinToInt(tmp);
                    }
                }
            }
            catch (Exception)
            {

            }
            return 0;
        }
        /// <summary>
        /// 解析出地址及长度
        /// 
        /// </summary>
        /// <returns></returns>
        public static RegRange RangeParse(this String tagName, AddressType addressType = AddressType.DEC)
        {
            // Both ends start at 0, so an AddressType with no branch below (such as MixHex)
            // returns the range 0–0 without error.
            int min = 0;
            int max = 0;
            //10进制
            if (addressType == AddressType.DEC)
            {
                // The first and last digit runs become Min and Max, so "D1000~1100" gives
                // 1000–1100 and a single "D100" gives 100–100. Any separator works, and runs in
                // between are ignored.
                MatchCollection matchs = Regex.Matches(tagName, "\\d{1,}");
                if (matchs.Count <= 0)
                {
                    throw new Exception(tagName + "没有找到有效地址,请使用\"D1000~1100\"类似格式");
                }

                min = int.Parse(matchs[0].Value);

                max = int.Parse(matchs[matchs.Count - 1].Value);

            }//2进制
            else if (addressType == AddressType.BIN)
            {
                // The first and last runs of 0 and 1 characters are converted with BinToInt, so
                // "M10~M11" gives 2–3.
                MatchCollection matchs = Regex.Matches(tagName, "[0,1]{1,}");
                if (matchs.Count <= 0)
                {
                    throw new Exception("没有找到有效的而进制地址");
                }
                min = MsgExtersion.BinToInt(matchs[0].Value);
                max = MsgExtersion.BinToInt(matchs[matchs.Count - 1].Value);
            }//8进制
            else if (addressType == AddressType.OCT)
            {
                MatchCollection matchs = Regex.Matches(tagName, "[0-7]{1,}");
                if (matchs.Count <= 0)
                {
                    throw new Exception("没有找到有效的8进制地址");
                }
                min = matchs[0].Value.StrToOct();
                max = matchs[matchs.Count - 1].Value.StrToOct();
            }//16进制
            else if (addressType == AddressType.HEX)
            {
                // Each run must start with a decimal digit, which is why the error text asks for a
                // leading 0 on addresses that begin with A–F; "X1A~X2F" gives 0x1A–0x2F.
                MatchCollection matchs = Regex.Matches(tagName, "\\d{1}[0-9a-fA-F]{0,}");
                if (matchs.Count <= 0)
                {
                    throw new Exception(tagName + "没有找到有效地址,16进制地址请以数字开头,以字母开头的请在前面补0");
                }
                min = matchs[0].Value.HexToInt();
                max = matchs[matchs.Count - 1].Value.HexToInt();
            }
            return new RegRange(min, max);
        }
        /// <summary>
        /// //以8进制为本质
        /// Y1777~Y1790
        /// Y0870~Y0877
        /// WY270~WY271
        /// G90~G91
        /// </summary>
        /// <param name="regRangeName"></param>
        /// <returns></returns>
        public static RegRange MixOctRangeParse(this String regRangeName)
        {
            // The first and last decimal digit runs are the ends, so "Y1777~Y1790" yields "1777"
            // and "1790" before the octal conversion.
            MatchCollection matchs = Regex.Matches(regRangeName, "\\d{1,}");
            if (matchs.Count > 0)
            {
                // Throws unless both end runs satisfy the "[0-7]+$" test; text with no digits at
                // all gets the second exception instead.
                if (Regex.IsMatch(matchs[0].Value, "[0-7]+$") && Regex.IsMatch(matchs[matchs.Count - 1].Value, "[0-7]+$"))
                {
                    int min = matchs[0].Value.OctToInt();
                    int max = matchs[matchs.Count - 1].Value.OctToInt();
                    return new RegRange(min, max);
                }
                else
                {
                    throw new Exception("8进制地址设置不正确");
                }
            }
            else
            {
                throw new Exception("8进制寄存器格式不正确");
            }
        }
        /// <summary>
        /// 获取请求报文BODY长度
        /// </summary>
        /// <param name="addressLayout"></param>
        /// <param name="dataLength"></param>
        /// <returns></returns>
        public static int RequestBodyCount(this AddressWidth addressLayout, int dataLength)
        {
            // Converts a count of addresses into payload bytes. Bits are packed eight per byte and
            // rounded up, so 10 bits give (10+7)/8 = 2 bytes. Words take 2 bytes each and double
            // words 4; an unknown width gives 0.
            switch (addressLayout)
            {
                case AddressWidth.AddressLayoutBit:
                    return (dataLength + 7) / 8;
                case AddressWidth.AddressLayoutByte:
                    return dataLength;
                case AddressWidth.AddressLayoutInt16:
                    return dataLength * 2;
                case AddressWidth.AddressLayoutInt32:
                    return dataLength * 4;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// 地址范围对齐
        /// </summary>
        /// <param name="regRange"></param>
        /// <param name="addressAlignmentType"></param>
        /// <returns></returns>
        public static RegRange AddressAlignment(this RegRange regRange, AddressAlignmentType addressAlignmentType = AddressAlignmentType.HEX)
        {
            // The enum's integer value is the block size. With a size of 16: Min 20 rounds down to
            // 16, and the span 16–35 is 20 addresses, rounded up to 32, so the result is 16–47.
            // The aligned range always starts at or below Min and ends at or above Max.
            int number = (int)addressAlignmentType;
            int min = regRange.Min / number * number;
            int length = (int)Math.Ceiling((regRange.Max - min + 1) * 1.0 / number) * number;
            return new RegRange(min, min + length - 1);
        }
        /// <summary>
        /// 地址对齐
        /// </summary>
        /// <param name="address"></param>
        /// <param name="addressAlignmentType"></param>
        /// <returns></returns>
        public static int AddressAlignment(this int address, AddressAlignmentType addressAlignmentType = AddressAlignmentType.HEX)
        {
            // Rounds down to a multiple of the block size, so 37 with 16 gives 32. For a negative
            // address, C#'s % is negative, so the result rounds toward zero instead.
            return address - (address % (int)addressAlignmentType);
        }

        public static int CharToInt(this string str, Encoding encoding = null)
        {

            int value = 0;
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }
            // Packs the first four encoded bytes little-endian, shifting byte i left by 8·i. "AB"
            // in UTF-8 is 0x41, 0x42, giving 0x4241 = 16961. Bytes past the fourth are ignored,
            // and an empty string gives 0.
            var bytes = encoding.GetBytes(str);
            //unicode 处理4个字节一下的字符
            for (int i = 0; i < Math.Min(bytes.Length, 4); i++)
            {
                value += (((int)bytes[i]) << (i * 8));
            }
            return value;
        }

        public static string IntToAddr(this int addr, AddressType addressType = AddressType.DEC)
        {
            switch (addressType)
            {
                case AddressType.BIN:
                    return Convert.ToString(addr, 2);
                case AddressType.DEC:
                    return addr.ToString();
                case AddressType.HEX:
                    var tmp = addr.IntToHex().ToUpper();
                    // Hex text that starts with a letter gets a 0 in front, so "AF" becomes "0AF"
                    // and the digit-first HEX patterns in RangeParse and AddrParse can parse it
                    // again.
                    if (tmp[0] >= 'A' && tmp[0] <= 'F')
                    {
                        return "0" + tmp;
                    }
                    return tmp;
                case AddressType.OCT:
                    return addr.IntToOct();
                default: return addr.ToString();
            }
        }

        public static string IntToAddr(this int addr, RegArea regArea)
        {
            // Uses the area's own AddressType and prefixes its name, so 100 in a DEC area named
            // "MW" becomes "MW100".
            return regArea.AreaName + addr.IntToAddr(regArea.AddressType);
        }

        public static List<string> SplitRegNames(this string regNames)
        {
            // The character class also holds "|", so any run of ASCII or full-width commas and
            // semicolons, or "|", collapses into one ";". Leading and trailing separators are
            // trimmed, so "D1,,D2；D3;" gives D1, D2 and D3. Spaces around names are kept.
            return Regex.Replace(regNames, "[,|，|;|；]{1,}", ";").Trim(';').Split(';').ToList();
        }
        /// <summary>
        /// 2字节交换 
        ///  12 34   54 12  21 34   43 12
        /// 12345678 78563412  34125678 56781234
        /// 数据类型为INT16的需要进行交换
        /// AB =》BA
        /// 12 34 12    12 34 12    21 34 12     43 12
        /// 
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static byte[] TowByteSwap(this byte[] src, int width)
        {
            // Exchanges the two halves of the whole array: {0x12,0x34} becomes {0x34,0x12}, and a
            // four-byte {1,2,3,4} becomes {3,4,1,2}.
            return BytesSwap(src, src.Length / 2);
        }
        /// <summary>
        /// 4字节交换 FourByteSeq
        /// 12 34 56 78  78 56 34 12   21 34 56 78  34 12 56 78
        /// 数据类型为INT32的需要进行交换
        /// ABCD =》CDAB
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static byte[] FourByteSwap(this byte[] src, int width)
        {
            return BytesSwap(src, src.Length / 2);
        }
        /// <summary>
        /// 八个字节交换
        ///  12 34 56 78 90 AB CD EF  12 34 56 78 90 AB CD EF  21 34 56 78 90 AB CD EF
        ///  数据类型为INT64 的需要进行交换
        ///  ABCDEFGH=》EFGHABCD
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static byte[] OCTByteSwap(this byte[] src, int width)
        {
            // An eight-byte array becomes its last four bytes followed by its first four, keeping
            // the order inside each half.
            return BytesSwap(src, src.Length / 2);
        }
        /// <summary>
        /// 字节交换 (the swaps above pass half the value's length, so its two halves change places)
        /// </summary>
        /// <param name="src"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        static byte[] BytesSwap(byte[] src, int width)
        {
            // Cuts src into count chunks of width bytes, reverses the chunk order and keeps the
            // byte order inside each chunk. Only count*width bytes are copied, so 5 bytes with
            // width 2 give bytes 3,4,1,2. When width exceeds the length, count is 0 and src itself
            // is returned rather than a copy.
            int count = src.Length / width;
            if (count < 1)
            {
                return src;
            }
            else
            {
                List<List<byte>> listByte = new List<List<byte>>();
                for (int i = 0; i < count; i++)
                {
                    List<byte> tmp = new List<byte>();
                    for (int j = 0; j < width; j++)
                    {
                        tmp.Add(src[i * width + j]);
                    }
                    listByte.Add(tmp);
                }
                //倒序
                listByte.Reverse();
                List<byte> newByteList = new List<byte>();
                foreach (var item in listByte)
                {
                    newByteList.AddRange(item);
                }
                return newByteList.ToArray();
            }
        }
    }

    public class TCPModel : BaseNotifyPropertyChanged//TCP通讯设置
    {
        private string _IPAddress;
        public string IPAddress
        {
            set
            {
                // Raises PropertyChanged only when the text actually changes; the other TCP
                // settings are plain auto-properties and never notify.
                if (value != _IPAddress)
                {
                    _IPAddress = value;
                    OnPropertyChanged("IPAddress");
                }
            }
            get => _IPAddress;
        }
        public int Port { set; get; }
        public int MinInterval { get; set; }
        public int LocalPort { get; set; }
        public int TimeOut { set; get; } = 500;

        public override string ToString()
        {
            return $"{IPAddress}:{Port}[{TimeOut}:{MinInterval}]";
        }
    }
}
