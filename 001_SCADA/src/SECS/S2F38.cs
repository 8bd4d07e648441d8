/*
 * Wraps the one-byte ERACK, decoded from the first byte of the parsed body.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    /// <summary>
    /// 设备事件器件启用/禁用确认(ERack)
    /// </summary>
    public class S2F38 : BaseSxFx
    {
        /// <summary>
        /// 设备事件启用/禁用确认
        /// </summary>
        public byte ERACK { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public S2F38() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F38(List<byte> bytes) : base(bytes)
        {
            ERACK = MessageBody.Message[0];
        }
        public override List<byte> Encoding()
        {
            // The body is rebuilt on every call, so an ERACK set after decoding is the value that
            // gets encoded. An empty decoded body would already have thrown at the index in the
            // constructor.
            this.MessageBody = new MessageBody
            {
                FormatCode = SECSFormatCode.Bin,
                Message = new List<byte>() { ERACK }
            };
            return base.Encoding();
        }
    }
}
