/*
 * Wraps the one-byte DRACK, which is decoded from the first byte of the parsed body and encoded as
 * a one-byte binary body.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    /// <summary>
    /// 定义报告响应(DRACK)
    /// </summary>
    public class S2F34 : BaseSxFx
    {
        /// <summary>
        /// 数据ID
        /// </summary>
        public byte DRACK { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public S2F34() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F34(List<byte> bytes) : base(bytes)
        {
            DRACK= MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            // Unlike Encoding in S2F32 and S2F36, this body is rebuilt on every call, so a decoded
            // instance re-encodes its current DRACK.
            this.MessageBody = new MessageBody
            {
                FormatCode = SECSFormatCode.Bin,
                Message = new List<byte>() { DRACK }
            };
            return base.Encoding();
        }
    }
}
