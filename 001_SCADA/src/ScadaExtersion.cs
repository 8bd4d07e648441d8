/*
 * Static extension helpers for timestamped logging to Trace or Debug, ASCII byte-text conversions,
 * and checksums (CRC16, sum, XOR, LRC). The checksums work over a byte range where start is
 * included and end is not.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace SCADA
{
    /// <summary>
    /// 日志输出、字节与文本转换、校验
    /// </summary>
    public static class ScadaExtersion
    {
        #region 日志

        public static void Print(this Exception ex)
        {
            // The time of day to the millisecond prefixes the exception's full ToString, stack
            // trace included.
            Trace.WriteLine($"[{DateTime.Now:HH:mm:ss.fff}] {ex}");
        }

        public static void PrintDebugLine(this string msg)
        {
            Debug.WriteLine($"[{DateTime.Now:HH:mm:ss.fff}] {msg}");
        }

        public static void PrintTraceError(string msg)
        {
            Trace.TraceError(msg);
        }

        public static void PrintTraceLine(string msg)
        {
            Trace.WriteLine($"[{DateTime.Now:HH:mm:ss.fff}] {msg}");
        }

        #endregion

        #region 字节与文本

        /// <summary>
        /// 字节转为 ASCII 文本
        /// </summary>
        public static string ListToString(this IEnumerable<byte> bytes, int start = 0)
        {
            // Bytes above 0x7F decode as '?' under ASCII. start skips leading bytes, such as a
            // frame header.
            return bytes == null ? null : Encoding.ASCII.GetString(bytes.Skip(start).ToArray());
        }

        /// <summary>
        /// 字节转为以空格分隔的十六进制文本,如 "01 A2"
        /// </summary>
        public static string ByteToHexStr(this IEnumerable<byte> bytes)
        {
            return bytes == null ? null : string.Join(" ", bytes.Select(b => b.ToString("X2")));
        }

        public static List<byte> ToByteList(this string str)
        {
            return Encoding.ASCII.GetBytes(str).ToList();
        }

        public static bool ByteListEquals(this IEnumerable<byte> a, IEnumerable<byte> b)
        {
            // Null on either side gives false, even when both are null.
            return a != null && b != null && a.SequenceEqual(b);
        }

        #endregion

        #region 校验 (end 不含)

        /// <summary>
        /// Modbus CRC16,低字节在前;对含CRC的整帧计算结果为0表示校验正确
        /// </summary>
        public static int CheckCRC(this IEnumerable<byte> bytes, int init = 0xFFFF, int start = 0, int end = int.MaxValue)
        {
            int crc = init;
            // The reflected polynomial 0xA001 with the default init 0xFFFF gives CRC-16/Modbus:
            // "123456789" yields 0x4B37, whose low byte 0x37 goes first.
            foreach (var b in Range(bytes, start, end))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        public static byte CheckSum(this IEnumerable<byte> bytes, int start = 0, int end = int.MaxValue)
        {
            // The bytes are summed as int and the cast keeps the low byte: 0xFF + 0x02 = 0x101
            // gives 0x01.
            return (byte)Range(bytes, start, end).Sum(b => b);
        }

        /// <summary>
        /// 字符和校验,返回两位十六进制字符
        /// </summary>
        public static string CheckSum(this string str, int start, int end = int.MaxValue)
        {
            // Each char becomes one ASCII byte ('?' for non-ASCII) before summing. With start 0,
            // "AB" sums 0x41 + 0x42 = 0x83 and returns "83".
            return str.ToByteList().CheckSum(start, end).ToString("X2");
        }

        public static byte CheckXOR(this IEnumerable<byte> bytes, int start = 0, int end = int.MaxValue)
        {
            // An empty range gives 0.
            return Range(bytes, start, end).Aggregate((byte)0, (x, b) => (byte)(x ^ b));
        }

        /// <summary>
        /// 字符异或校验,返回两位十六进制字符
        /// </summary>
        public static string CheckXOR(this string str, int start, int end = int.MaxValue)
        {
            return str.ToByteList().CheckXOR(start, end).ToString("X2");
        }

        /// <summary>
        /// 纵向冗余校验:和的二进制补码
        /// </summary>
        public static byte CheckLRC(this IEnumerable<byte> bytes)
        {
            // Negating the int sum makes the sum plus the LRC 0 modulo 256: 0x01 and 0x02 sum to 3
            // and give 0xFD. It covers the whole sequence, with no range.
            return (byte)(-bytes.Sum(b => b));
        }

        private static IEnumerable<byte> Range(IEnumerable<byte> bytes, int start, int end)
        {
            // end defaults to int.MaxValue, meaning to the end. An end at or below start gives an
            // empty range, and start 2 with end 5 takes indexes 2, 3 and 4.
            return bytes.Skip(start).Take(Math.Max(0, end - start));
        }

        #endregion
    }
}
