/*
 * Wraps a single TIACK byte: decoding takes the first byte of the parsed body, and Encoding wraps
 * TIACK in a one-byte binary body before the base class serializes it.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    /// <summary>
    /// 时间同步确认(TIAck)
    /// </summary>
    public class S2F32 : BaseSxFx
    {
        /// <summary>
        /// 时间同步确认
        /// </summary>
        public byte TIACK { get; set; }
        /// <summary>
        /// 空构造函数
        /// </summary>
        public S2F32() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F32(List<byte> bytes) : base(bytes)
        {
            // Only the first byte is read, so an empty body throws and any extra bytes are
            // dropped.
            TIACK = MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    FormatCode = SECSFormatCode.Bin,
                    Message = new List<byte>() { TIACK }
                };
            }
            return base.Encoding();
        }
    }
}
