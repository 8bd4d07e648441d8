/*
 * Decides, byte by byte, whether a growing receive buffer holds a complete message. It can use an
 * end byte or character, an end sequence, a fixed length or a CRC check. CheckEndFlag is called
 * with the whole buffer after each new byte and keeps state between calls, so a marker can be
 * followed by EndBytesLength trailing bytes; Reset clears that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.Comm
{
    /// <summary>
    /// 通讯的响应信息
    /// </summary>
    [Obsolete("请使用ResponseInfo取代")]
    public class CommEndFlag
    {
        /// <summary>
        /// 最大长度
        /// 这个属性适合Udp通讯,当发现接收的数据过多,清空接收的数据,避免错位
        /// </summary>
        public int MaxLength { get; set; } = 2147483647;
 
        /// <summary>
        /// 固定的结束字符
        /// </summary>
        public ASCII? FixedEndChar { get; set; }

        /// <summary>
        /// 固定的结束字符
        /// </summary>
        public byte? FixedEndByte { get; set; }
 
        /// <summary>
        /// Number of bytes that must follow the end marker before the message counts as complete; 0
        /// means complete at the marker itself.
        /// </summary>
        public int EndBytesLength { get; set; }

        /// <summary>
        /// 固定的结束字符
        /// </summary>
        public List<ASCII> FixedEndChars { get; set; } = new List<ASCII>();

        /// <summary>
        /// 固定的结束长度
        /// </summary>
        public int? FixedLength { get; set; }

        public bool CRC { get; set; }
        /// <summary>
        /// 最小长度
        /// 这个主要是对应设备发送过来的结束符的结尾，当EF触发之前会有其他结束标志符
        /// </summary>
        public int MinLength { get; set; }

        /// <summary>
        ///  根据末尾字符判断数据接收完成
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool CheckEndFlag(List<byte> source)
        {
            // Example with FixedEndByte set and EndBytesLength 2: the call where the marker
            // arrives only sets IsEndFlagShown. The next call counts 1, which is less than 2; the
            // call after that counts 2 and returns true.
            if (FixedEndChar != null)
            {
                if (IsEndFlagShown)
                {
                    EndFlagShowBytes++;
                    if (EndFlagShowBytes >= EndBytesLength)
                    {
                        return true;
                    }
                }

                // A marker counts only once the buffer holds at least MinLength bytes, so an
                // earlier byte with the same value is ignored.
                if (source.Count >= 1 && source[source.Count - 1] == (byte)FixedEndChar && source.Count >= MinLength)
                {
                    IsEndFlagShown = true;
                    if (EndBytesLength == 0)
                    {
                        return true;
                    }
                }
            }
            if (FixedEndByte != null)
            {
                if (IsEndFlagShown)
                {
                    EndFlagShowBytes++;
                    if (EndFlagShowBytes >= EndBytesLength)
                    {
                        return true;
                    }
                }

                if (source.Count >= 1 && source[source.Count - 1] == FixedEndByte && source.Count >= MinLength)
                {
                    IsEndFlagShown = true;
                    if (EndBytesLength == 0)
                    {
                        return true;
                    }
                }
            }

            if (FixedEndChars.Count > 0)
            {
                if (IsEndFlagShown)
                {
                    EndFlagShowBytes++;
                    if (EndFlagShowBytes >= EndBytesLength)
                    {
                        return true;
                    }
                }

                // Compares the last FixedEndChars.Count bytes with the sequence in order;
                // MinLength is not applied here.
                if (source.Count >= FixedEndChars.Count)
                {
                    int index = source.Count - FixedEndChars.Count;
                    bool matched = true;
                    for (int i = 0; i < FixedEndChars.Count; i++)
                    {
                        if (source[index + i] != (byte)FixedEndChars[i])
                        {
                            matched = false;
                            break;
                        }
                    }
                    if (matched)
                    {
                        IsEndFlagShown = true;
                        if (EndBytesLength == 0)
                        {
                            return true;
                        }
                    }
                }
            }

            // Complete as soon as the length reaches FixedLength, whatever the content.
            if (FixedLength != null && source.Count >= FixedLength)
            {
                return true;
            }
            if (CRC)
            {
                // Complete when ScadaExtersion.CheckCRC returns 0 for the bytes received so far.
                if (0 == ScadaExtersion.CheckCRC(source))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 重设该结束类型
        /// </summary>
        public void Reset()
        {
            // Clears the marker flag and the trailing-byte count kept between calls.
            IsEndFlagShown = false;
            EndFlagShowBytes = 0;
        }

        /// <summary>
        /// 结束符已经显示
        /// </summary>
        private bool IsEndFlagShown { get; set; }

        private int EndFlagShowBytes { get; set; }
    }
}
