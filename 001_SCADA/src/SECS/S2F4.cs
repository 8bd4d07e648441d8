/*
 * Wraps the one-byte SPAACK: decoding keeps the first byte of the parsed body, and Encoding wraps
 * it as a one-byte binary body when none exists.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    /// <summary>
    /// 选择数据状态请求（数据状态ID列表、SPACK）
    /// </summary>
    public class S2F4 : BaseSxFx
    {
        /// <summary>
        /// 修改设备状态请求的确认
        /// </summary>
        public byte SPAACK { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public S2F4() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F4(List<byte> bytes) : base(bytes)
        {
            // An empty body throws here, and any bytes after the first are dropped.
            SPAACK = MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    FormatCode = SECSFormatCode.Bin,
                    Message = new List<byte>() { SPAACK }
                };
            }
            return base.Encoding();
        }
    }
}
