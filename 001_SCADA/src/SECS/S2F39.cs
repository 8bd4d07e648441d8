/*
 * Models a two-item request made up of a data ID and a data length. Decoding takes items 0 and 1
 * of the base-parsed body. When no body is set, Encoding builds the two-item list, with each
 * item's format code taken from the runtime type of its value.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    /// <summary>
    /// 多块询问发送(DATAID、DATALENGTH)
    /// </summary>
    public class S2F39 : BaseSxFx
    {
        /// <summary>
        /// 数据ID
        /// </summary>
        public dynamic DATAID { get; set; }
        /// <summary>
        /// 数据长度
        /// </summary>
        public dynamic DATALENGTH { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public S2F39() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F39(List<byte> bytes) : base(bytes)
        {
            DATAID = MessageBody.SubMessageBody[0].Message;
            // Items past index 1 are ignored, and a body with fewer than two items throws.
            DATALENGTH = MessageBody.SubMessageBody[1].Message;
        }

        public override List<byte> Encoding()
        {
            // Both DATAID and DATALENGTH must be non-null here, because their types choose the
            // format codes.
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>() {
                        new MessageBody
                        {
                            FormatCode = SECSEx.TypeToFormatCode(DATAID.GetType()),
                            Message=DATAID
                        },
                        new MessageBody
                        {
                            FormatCode=SECSEx.TypeToFormatCode(this.DATALENGTH.GetType()),
                            Message=DATALENGTH
                        },
                      }
                };
            }

            return base.Encoding();
        }
    }
}
