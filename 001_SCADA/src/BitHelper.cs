/*
 * Extension methods that test, set, clear or flip one bit of an int or long, expand a number into
 * per-bit flags, pack flags back into a number and cut out a bit field. Each single-bit method
 * shifts 1 (1L for long, so shifts up to 63 work) into a one-bit mask. It combines that mask with
 * &, |, & ~ or ^ and returns a new value, leaving the argument unchanged. Indexes outside 0-31 or
 * 0-63 throw ArgumentOutOfRangeException. GetBitList and BitArrToInt/BitArrToLong undo each other,
 * and both treat list index 0 as the least significant bit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SCADA
{
    /// <summary>
    /// 字流化扩展类
    /// </summary>
    internal static class BitHelper
    {
        /// <summary>
        /// Always returns 32 flags, entry i being bit i; for 5 the list starts true, false, true
        /// and the rest are false, and for a negative value entry 31 is true.
        /// </summary>
        public static IEnumerable<bool> GetBitList(int value)
        {
            List<bool> list = new List<bool>(32);
            for (int index = 0; index <= 31; index++)
            {
                int sideValue = (1 << index);
                list.Add((value & sideValue) == sideValue ? true : false);
            }
            return list;
        }
        /// <summary>
        /// Works like the int overload over 64 bits; the mask is built from 1L so bit 63 is
        /// reachable.
        /// </summary>
        public static IEnumerable<bool> GetBitList(long value)
        {
            List<bool> list = new List<bool>(64);
            for (int index = 0; index <= 63; index++)
            {
                long sideValue = (1L << index);
                list.Add((value & sideValue) == sideValue ? true : false);
            }
            return list;
        }

        /// <summary>
        /// 获取一个数值在指定位置上的值
        /// </summary>
        /// <param name="value">32位的数字</param>
        /// <param name="index">从0位到31位的索引值</param>
        public static bool GetBit(this int value, ushort index)
        {
            if (index > 31 || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // Comparing the masked value with the mask itself gives true only when that one bit is
            // 1; for value 6 and index 1 the mask is 2, and 6 & 2 == 2.
            int side = 1 << index;
            return (value & side) == side;
        }
        /// <summary>
        /// 获取一个数值在指定位置上的值
        /// </summary>
        /// <param name="value">64位的数字</param>
        /// <param name="index">从0位到63位的索引值</param>
        public static bool GetBit(this long value, ushort index)
        {
            if (index > 63 || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            long side = 1L << index;
            return (value & side) == side;
        }
        /// <summary>
        /// 设置32位数字的制定位的值为1。
        /// </summary>
        public static int SetBit(this int value, int index)
        {
            if (index > 31 || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            int side = 1 << index;
            // OR leaves all other bits alone: 10 (1010b) with index 0 gives 11 (1011b).
            return value | side;
        }
        /// <summary>
        /// 设置64位数字的指定位的值为1。
        /// </summary>
        public static long SetBit(this long value, int index)
        {
            if (index > 63 || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            long side = (long)(1L << index);
            return value | side;
        }
        /// <summary>
        /// 将32bit数字的指定位设位0
        /// </summary>
        public static int ReSetBit(this int value, int index)
        {
            if (index > 31 || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            int side = 1 << index;
            // AND with the inverted mask clears just that bit: 10 (1010b) with index 1 gives 8
            // (1000b), and a bit that is already clear leaves the value as it is.
            return value & ~side;
        }
        /// <summary>
        /// 将64bit数字的指定位设位0
        /// </summary>
        public static long ReSetBit(this long value, int index)
        {
            if (index > 63 || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            long side = 1L << index;
            return value & ~side;
        }
        /// <summary>
        /// 将32位数字中，指定的位数取反
        /// </summary>
        public static int Reversebit(this int value, int index)
        {
            if (index > 31 || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            int side = 1 << index;
            // XOR toggles the bit, so calling twice with the same index restores the value: 10
            // with index 3 gives 2.
            return value ^ side;
        }
        /// <summary>
        /// 将64位数字中，指定的位数取反
        /// </summary>
        public static long Reversebit(this long value, int index)
        {
            if (index > 63 || index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            long side = 1L << index;
            return value ^ side;
        }

        /// <summary>
        /// 判断当前数值在某段字节上的值
        /// </summary>
        /// <param name="startIndex">起始位置，默认为0</param>
        /// <param name="length">长度，在这段区间上的</param>
        public static int GetRange(this int value, int startIndex = 0, int length = 32)
        {
            int high = -1;
            // startIndex plus length may not pass 32, so the field must lie wholly within the
            // value.
            if (startIndex + length > 32)
            {
                throw new ArgumentOutOfRangeException("起始位置和长度超过了范围");
            }
            return (int)((~((long)high << (startIndex + length)) & (uint)value) >> startIndex);
        }
        /// <summary>
        /// 判断当前数值在某段字节上的值
        /// </summary>
        /// <param name="startIndex">起始位置，默认为0</param>
        /// <param name="length">长度，在这段区间上的</param>
        public static long GetRange(this long value, int startIndex = 0, int length = 64)
        {
            long high = -1;
            if (startIndex + length > 64)
            {
                throw new ArgumentOutOfRangeException("起始位置和长度超过了范围");
            }
            ulong field = startIndex + length >= 64 ? (ulong)value : (ulong)(~((high) << (startIndex + length)) & value);
            return (long)(field >> startIndex);
        }
        /// <summary>
        /// 将bool数组转换成int，限制最大长度为32
        /// </summary>
        /// <param name="bits">bool数组</param>
        /// <param name="startIndex">起始位置</param>
        /// <param name="length">长度</param>
        public static int BitArrToInt(this IEnumerable<bool> bits, int startIndex = 0, int length = Int32.MaxValue)
        {
            int value = 0;
            var tempList = bits.ToList();
            // Only indexes from startIndex up to the shorter of the list's end and startIndex +
            // length are read, and the entry at startIndex lands in bit 0. For true, false, true
            // with the defaults the result is 5, and with startIndex 1 and length 2 it is 2; an
            // empty input gives 0.
            for (int index = startIndex; index < tempList.Count && index - startIndex < length; index++)
            {
                value |= (tempList[index] ? (int)1 : 0) << (index - startIndex);
            }
            return value;
        }
        /// <summary>
        /// 将bool数组转换成long，限制最大长度为64
        /// </summary>
        /// <param name="bits">bool数组</param>
        /// <param name="startIndex">起始位置</param>
        /// <param name="length">长度</param>
        public static long BitArrToLong(this IEnumerable<bool> bits, int startIndex = 0, int length = Int32.MaxValue)
        {
            long value = 0;
            var tempList = bits.ToList();
            for (int index = startIndex; index < tempList.Count && index - startIndex < length; index++)
            {
                // The flag is widened to long before the shift, so entries up to 63 places past
                // startIndex reach the high bits of the result.
                value |= ((long)(tempList[index] ? (int)1 : 0)) << (index - startIndex);
            }
            return value;
        }
    }

}
