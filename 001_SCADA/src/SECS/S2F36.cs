/*
 * Wraps the one-byte LRACK: decoding keeps the first byte of the parsed body, and Encoding builds
 * a one-byte binary body only if none exists.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    /// <summary>
    /// 关联事件报告响应(LRACK)
    /// </summary>
    public class S2F36 : BaseSxFx
    {
        /// <summary>
        /// 无限制接受报告
        /// </summary>
        public byte LRACK { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public S2F36() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F36(List<byte> bytes) : base(bytes)
        {
            LRACK= MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            // Because an existing body is reused, setting LRACK on a decoded instance does not
            // change the returned bytes.
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    FormatCode = SECSFormatCode.Bin,
                    Message = new List<byte>() { LRACK }
                };
            }
            return base.Encoding();
        }
    }
}
