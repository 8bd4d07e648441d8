/*
 * Encodes and decodes the 10-byte HSMS message header. Stream and function are kept as two bytes
 * behind the SxFx text, such as "S1F13".
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SCADA.SECS
{
    /// <summary>
    /// HSMS 10字节消息头: DeviceID(2) + W位|Stream + Function + PType + SType + SystemBytes(4)
    /// </summary>
    public class MessageHeader
    {
        public MessageHeader()
        {
        }

        public MessageHeader(List<byte> bytes)
        {
            // Bytes 0-1 and 6-9 are big-endian, and bytes 4-5 are skipped. For example, 00 01 81
            // 0D gives DeviceID 1, reply required and SxFx S1F13, because the low seven bits of
            // byte 2 are the stream.
            DeviceID = (ushort)(bytes[0] << 8 | bytes[1]);
            RequireReply = (bytes[2] & 0x80) != 0;
            SxFx = $"S{bytes[2] & 0x7F}F{bytes[3]}";
            SessionID = (uint)(bytes[6] << 24 | bytes[7] << 16 | bytes[8] << 8 | bytes[9]);
        }

        private byte _Stream;
        private byte _Function;

        public string SxFx
        {
            get { return $"S{_Stream}F{_Function}"; }
            set
            {
                // Text without an S-digits-F-digits match leaves the previous stream and function
                // in place. A number above 255 makes byte.Parse throw.
                var m = Regex.Match(value ?? "", @"S(\d+)F(\d+)");
                if (m.Success)
                {
                    _Stream = byte.Parse(m.Groups[1].Value);
                    _Function = byte.Parse(m.Groups[2].Value);
                }
            }
        }

        /// <summary>
        /// W位: 是否需要回复
        /// </summary>
        public bool RequireReply { get; set; } = true;

        /// <summary>
        /// 设备ID(字节0~1)
        /// </summary>
        public ushort DeviceID { get; set; }

        /// <summary>
        /// 系统字节(字节6~9)
        /// </summary>
        public uint SessionID { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Desc
        {
            // Null when the lookup table has no entry for this stream and function.
            get { return SECSEx.CmdComment.TryGetValue(SxFx, out var desc) ? desc : null; }
        }

        public List<byte> Encoding()
        {
            // Bytes 4 and 5 are always written as 0, and the W bit is ORed into the stream byte.
            return new List<byte>()
            {
                (byte)(DeviceID >> 8), (byte)DeviceID,
                (byte)((RequireReply ? 0x80 : 0) | _Stream), _Function,
                0, 0,
                (byte)(SessionID >> 24), (byte)(SessionID >> 16), (byte)(SessionID >> 8), (byte)SessionID
            };
        }
    }
}
