/*
 * Cuts pieces out of device reply frames and turns reply payloads into a list of ints, one per bit
 * or per register, following a RegArea's settings; it also converts ints to and from hex, octal
 * and binary text. SubBody never changes its input; the byte[] overloads copy to a List<byte>,
 * call the list version and copy back. Decoding branches first on the device's CodeType: an ASCII
 * reply is treated as hex text and any other reply as raw bytes. It then branches on the area's
 * RegDataType and AddressWidth, and for 16-, 24- and 32-bit widths on the configured byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA
{
    /// <summary>
    /// 报文扩展
    /// </summary>

    public static class MsgExtersion
    {
        /// <summary>
        /// 自定义返回报文范围
        /// </summary>
        /// <param name="startIndex">起始位置</param>
        /// <param name="endIndex">结束位置（下标）</param>
        public static List<byte> SubBody(this List<byte> source, int startIndex = 0, int endIndex = int.MaxValue)
        {
            List<byte> datas = new List<byte>();

            // endIndex is exclusive and clipped to the list length, and a start at or past the end
            // gives an empty list; [10, 20, 30, 40].SubBody(1, 3) returns [20, 30].
            for (int i = startIndex; i < Math.Min(source.Count, endIndex); i++)
            {
                datas.Add(source[i]);
            }
            return datas;
        }
        /// <summary>
        /// 结束字符 结束
        /// </summary>
        /// <param name="endChar">结束字符</param>
        /// <param name="startIndex">起始位置</param>
        public static List<byte> SubBody(this List<byte> source, ASCII endChar, int startIndex = 0)
        {
            List<byte> datas = new List<byte>();

            // Copies from startIndex up to, but not including, the first byte equal to endChar; if
            // there is no such byte, it copies to the end.
            for (int i = startIndex; i < source.Count; i++)
            {
                if (source[i] != (byte)endChar)
                {
                    datas.Add(source[i]);
                }
                else
                {
                    break;
                }
            }
            return datas;
        }
        /// <summary>
        /// 开始字符-》结束字符  范围
        /// </summary>
        /// <param name="startChar">开始字符</param>
        /// <param name="endChar">结束字符</param>
        public static List<byte> SubBody(this List<byte> source, ASCII startChar, ASCII endChar = ASCII.NUL)
        {
            List<byte> datas = new List<byte>();
            bool enable = false;

            // Bytes before the first startChar are dropped, and the copy stops before the next
            // endChar, with neither delimiter included. With startChar byte 2 and endChar byte 3,
            // [9, 2, 65, 66, 3, 7] gives [65, 66]. Without a startChar the result is empty, and
            // the default end NUL stops at the first zero byte.
            for (int i = 0; i < source.Count; i++)
            {
                if (!enable)
                {
                    if (source[i] == (byte)startChar)
                    {
                        enable = true;
                    }
                }
                else
                {
                    if (source[i] == (byte)endChar)
                    {
                        break;
                    }
                    else
                    {
                        datas.Add(source[i]);
                    }
                }
            }
            return datas;
        }
        /// <summary>
        /// 转换成对应数据类型
        /// </summary>
        public static List<int> Decoding(this List<byte> source, BaseDevice protocol, RegArea tagArea)
        {
            // A combination with no matching branch, such as an unlisted width or byte order,
            // returns an empty list.
            List<int> tempData = new List<int>();

            //decoding
            if (protocol.CodeType == CodeType.ASCII)
            {
                // In ASCII mode the payload is hex text, so each pair of characters below is one
                // byte; the string's length must be a multiple of the group size or Substring
                // throws.
                string data = Encoding.ASCII.GetString(source.ToArray());

                if (tagArea.RegDataType == RegDataType.Bit)
                {
                    if (tagArea.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        #region Bit-AddressLayoutBit
                        // Each hex pair expands into eight 0/1 values, lowest bit first: "A1" is
                        // 161, which gives 1, 0, 0, 0, 0, 1, 0, 1.
                        for (int i = 0; i < data.Length; i += 2)
                        {
                            byte temp = Convert.ToByte(data.Substring(i, 2), 16);
                            for (int j = 0; j < 8; j++)
                            {
                                tempData.Add((temp >> j) & 0x01);
                            }
                        }
                        #endregion
                    }
                    else if (tagArea.AddressWidth == AddressWidth.AddressLayoutHalfByte)
                    {
                        #region Bit-AddressLayoutHalfByte
                        // Here every character is one value parsed as a decimal digit, so "0110"
                        // gives 0, 1, 1, 0, and a letter makes int.Parse throw.
                        tempData = data.ToCharArray().Select(t => { return int.Parse(t.ToString()); }).ToList();
                        #endregion
                    }
                }

                // This check and the width checks after it are not tied to RegDataType, so they
                // run for bit areas too; each matches a different AddressWidth, so at most one
                // block adds values.
                if (tagArea.AddressWidth == AddressWidth.AddressLayoutByte)
                {
                    #region Bit-AddressLayoutByte
                    for (int i = 0; i < data.Length; i += 2)
                    {
                        // Each hex pair becomes one value from 0 to 255.
                        tempData.Add(Convert.ToByte(data.Substring(i, 2), 16));
                    }
                    #endregion
                }

                if (tagArea.AddressWidth == AddressWidth.AddressLayoutInt16)
                {
                    #region Bit-AddressLayoutInt16
                    // ABCD reads four hex characters as one word, so "1234" gives 4660; CDAB swaps
                    // the two byte pairs first, so "3412" also gives 4660. Other orders add
                    // nothing.
                    switch (tagArea.ASCIIFourByteSeq)
                    {
                        case FourByteSeq.ABCD:
                            for (int i = 0; i < data.Length; i += 4)
                            {
                                tempData.Add(Convert.ToUInt16(data.Substring(i, 4), 16));
                            }
                            break;
                        case FourByteSeq.CDAB:
                            for (int i = 0; i < data.Length; i += 4)
                            {
                                tempData.Add(Convert.ToUInt16(data.Substring(i + 2, 2) + data.Substring(i, 2), 16));
                            }
                            break;
                        default:
                            break;
                    }
                    #endregion
                }

                if (tagArea.AddressWidth == AddressWidth.AddressLayoutInt32)
                {
                    #region Bit-AddressLayoutInt32
                    switch (tagArea.ASCIIFourByteSeq)
                    {
                        case FourByteSeq.ABCD:
                            for (int i = 0; i < data.Length; i += 8)
                            {
                                // Eight hex characters form one signed 32-bit value, so "FFFFFFFF"
                                // gives -1.
                                tempData.Add(Convert.ToInt32(data.Substring(i, 8), 16));
                            }
                            break;
                        case FourByteSeq.CDAB:
                            for (int i = 0; i < data.Length; i += 8)
                            {
                                string tempHex = "";
                                for (int j = 3; j >= 0; j--)
                                {
                                    tempHex += data.Substring(i + j * 2, 2);
                                }
                                tempData.Add(Convert.ToInt32(tempHex, 16));
                            }
                            break;
                        default:
                            break;
                    }
                    #endregion
                }
            }
            else
            {
                // Non-ASCII replies are raw bytes; for bit areas the width decides how many flags
                // each byte yields.
                if (tagArea.RegDataType == RegDataType.Bit)
                {
                    #region 区域数据类型为Bit
                    if (tagArea.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        #region Bit-AddressLayoutBit

                        // Eight flags per byte, lowest bit first, so 0x05 gives 1, 0, 1, 0, 0, 0,
                        // 0, 0.
                        source.ForEach(t =>
                        {
                            for (int i = 0; i < 8; i++)
                            {
                                tempData.Add((t >> i) & 0x01);
                            }
                        });

                        #endregion
                    }
                    else if (tagArea.AddressWidth == AddressWidth.AddressLayoutHalfByte)
                    {
                        #region Bit-AddressLayoutHalfByte

                        // Two flags per byte, bit 4 first and then bit 0, so 0x10 gives 1, 0 and
                        // 0x11 gives 1, 1.
                        source.ForEach(t =>
                        {
                            tempData.Add((t >> 4) & 0x01);
                            tempData.Add(t& 0x01);
                        });

                        #endregion
                    }
                    else if (tagArea.AddressWidth == AddressWidth.AddressLayoutByte)
                    {
                        #region Bit-AddressLayoutByte

                        // One flag per byte, taken from bit 0; the other seven bits are ignored.
                        source.ForEach(t =>
                        {
                            tempData.Add(t & 0x01);
                        }); 

                        #endregion
                    }
                    #endregion
                }
                else
                {
                    #region 区域数据类型为Bit以外的数据类型

                    if (tagArea.AddressWidth == AddressWidth.AddressLayoutByte)
                    {
                        #region REG-AddressLayoutByte
                        // Each byte becomes one value from 0 to 255.
                        tempData = source.Select(t => { return (int)t; }).ToList();
                        #endregion
                    }

                    if (tagArea.AddressWidth == AddressWidth.AddressLayoutInt16)
                    {
                        #region REG-AddressLayoutInt16
                        // BA puts the low byte first, so 0x34, 0x12 gives 0x1234 = 4660. Any other
                        // order is read high byte first, so the same bytes give 0x3412 = 13330.
                        // Values stay between 0 and 65535 because bytes are never sign-extended.
                        if (tagArea.TowByteSeq == TowByteSeq.BA)
                        {
                            // The loop reads source[i + 1], so the byte count must be even here
                            // and in the loop below.
                            for (int i = 0; i < source.Count; i += 2)
                            {
                                int tempValue = (source[i + 1] << 8) + source[i];
                                tempData.Add(tempValue);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < source.Count; i += 2)
                            {
                                try
                                {
                                    int tempValue = (source[i] << 8) + source[i + 1];
                                    tempData.Add(tempValue);
                                }
                                catch (Exception)
                                {
                                    throw;
                                }
                            }
                        }
                        #endregion
                    }

                    if (tagArea.AddressWidth == AddressWidth.AddressLayoutInt24)
                    {
                        #region REG-AddressLayoutInt24
                        // ABCD takes three bytes, high byte first: 0x12, 0x34, 0x56 gives 0x123456
                        // = 1193046. A short trailing group adds 0 instead.
                        if (tagArea.FourByteSeq == FourByteSeq.ABCD)
                        {
                            for (int i = 0; i < source.Count; i += 3)
                            {
                                int temp = 0;
                                if (i + 3 <= source.Count)
                                {
                                    temp = (source[i] << 16) + (source[i + 1] << 8) + (source[i + 2]);
                                }

                                tempData.Add(temp);
                            }
                        }
                        else
                        {
                            // Any other order copies up to three bytes into a zeroed four-byte
                            // buffer and reads it with BitConverter, which uses the machine's byte
                            // order. On a little-endian host 0x56, 0x34, 0x12 gives 0x123456, and
                            // a short last group is zero-padded.
                            for (int i = 0; i < source.Count; i += 3)
                            {
                                byte[] bs = new byte[4];
                                source.CopyTo(i, bs, 0, Math.Min(source.Count - i, 3));

                                tempData.Add(BitConverter.ToInt32(bs, 0));
                            }
                        }
                        #endregion
                    }

                    if (tagArea.AddressWidth == AddressWidth.AddressLayoutInt32)
                    {
                        #region REG-AddressLayoutInt32
                        if (tagArea.FourByteSeq == FourByteSeq.ABCD)
                        {
                            // ABCD takes four bytes, high byte first. A leading byte of 0x80 or
                            // more makes the value negative, because the shift by 24 reaches the
                            // sign bit. An incomplete trailing group adds 0.
                            for (int i = 0; i < source.Count; i += 4)
                            {
                                int temp = 0;
                                if (i + 4 <= source.Count)
                                {
                                    temp = (source[i] << 24) + (source[i + 1] << 16) + (source[i + 2] << 8) + (source[i + 3]);
                                }

                                tempData.Add(temp);

                            }
                        }
                        else
                        {

                            // Any other order reads four bytes through BitConverter in machine
                            // order, so on a little-endian host 0x78, 0x56, 0x34, 0x12 gives
                            // 0x12345678; a short last group is zero-padded.
                            for (int i = 0; i < source.Count; i += 4)
                            {
                                byte[] bs = new byte[4];
                                source.CopyTo(i, bs, 0, Math.Min(source.Count - i, 4));
                                tempData.Add(BitConverter.ToInt32(bs, 0));
                            }
                        }
                        #endregion
                    }

                    #endregion
                }
            }


            return tempData;
        }
        /// <summary>
        /// 自定义返回报文范围
        /// </summary>
        /// <param name="startIndex">起始位置</param>
        /// <param name="endIndex">结束位置（下标）</param>
        public static byte[] SubBody(this byte[] source, int startIndex = 0, int endIndex = int.MaxValue)
        {
            return source.ToList().SubBody(startIndex, endIndex).ToArray();
        }
        /// <summary>
        /// 结束字符 结束
        /// </summary>
        /// <param name="endChar">结束字符</param>
        /// <param name="startIndex">起始位置</param>
        public static byte[] SubBody(this byte[] source, ASCII endChar, int startIndex = 0)
        {
            return source.ToList().SubBody(endChar, startIndex).ToArray();
        }
        /// <summary>
        /// 开始字符-》结束字符  范围
        /// </summary>
        /// <param name="startChar">开始字符</param>
        /// <param name="endChar">结束字符</param>
        public static byte[] SubBody(this byte[] source, ASCII startChar, ASCII endChar = ASCII.NUL)
        {
            return source.ToList().SubBody(startChar, endChar).ToArray();
        }
        /// <summary>
        /// Hex --> int类
        /// </summary>
        public static int HexToInt(this string source)
        {
            // Base 16 and case-insensitive: "1A" and "1a" both give 26, and text that is not hex
            // throws FormatException.
            return Convert.ToInt32(source, 16);
        }
        /// <summary>
        /// 将int转换成hex，如果首位是字母则在前面补0
        /// </summary>
        public static string IntToHex(this int source)
        {
            // Negative values come out as eight two's-complement digits, so -1 gives "FFFFFFFF"
            // before the prefix check.
            string value = Convert.ToString(source, 16).ToUpper();
            // Only a leading letter adds the 0: 171 gives "0AB", while 26 gives "1A".
            if ('A' <= value[0] && value[0] <= 'F')
            {
                return ("0" + value);
            }
            else
            {
                return value;
            }
        }
        /// <summary>
        /// 将oct字符串转换成int
        /// </summary>
        public static int OctToInt(this string source)
        {
            // "17" gives 15; StrToOct below does exactly the same conversion.
            return Convert.ToInt32(source, 8);
        }
        /// <summary>
        /// 将oct字符串转换成int
        /// </summary>
        public static int StrToOct(this string source)
        {
            return Convert.ToInt32(source, 8);
        }
        /// <summary>
        /// 将int转换成oct
        /// </summary>
        public static string IntToOct(this int source)
        {
            // 15 gives "17"; negative input gives the digits of its 32-bit two's complement.
            return Convert.ToString(source, 8);
        }
        /// <summary>
        /// 将bin字符串转换成int
        /// </summary>
        public static int BinToInt(this string source)
        {
            // "101" gives 5; characters other than 0 and 1 throw FormatException.
            return Convert.ToInt32(source, 2);
        }
        /// <summary>
        /// 将int转换成bin
        /// </summary>
        public static string IntToBin(this int source)
        {
            // 5 gives "101" with no leading zeros; a negative value gives all 32 bits.
            return Convert.ToString(source, 2);
        }
    }
}
