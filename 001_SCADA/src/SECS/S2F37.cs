/*
 * Models the enable/disable request for a set of event IDs: a boolean flag plus a list of IDs.
 * Decoding reads item 0 of the base-parsed body as CEED and the items of sub-list 1 as CEIDs. Only
 * when no body exists does Encoding build the pair, as a Boolean item and a list whose items take
 * their format codes from their runtime types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.SECS
{
    /// <summary>
    /// 设备事件器件启用/禁用(CEED、(CEIDS))
    /// </summary>
    public class S2F37 : BaseSxFx
    {
        /// <summary>
        /// 设备事件启用/禁用
        /// </summary>
        public bool CEED { get; set; }
        /// <summary>
        /// 事件标识符
        /// </summary>
        public List<dynamic> CEIDs { get; set; } = new List<dynamic>();
        /// <summary>
        /// 构造函数
        /// </summary>
        public S2F37() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F37(List<byte> bytes) : base(bytes)
        {
            // The decoded value is converted to bool at runtime, so binding fails here if the
            // first item's value does not convert to bool.
            CEED = MessageBody.SubMessageBody[0].Message;
            // An empty second sub-list gives an empty CEIDs, and the order of IDs is preserved.
            CEIDs = MessageBody.SubMessageBody[1].SubMessageBody.Select(t=>t.Message).ToList();
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>() {
                        new MessageBody
                        {
                            FormatCode=SECSFormatCode.Boolean,
                            Message=CEED
                        },
                        new MessageBody
                        {
                            SubMessageBody=CEIDs.Select(t=>new MessageBody
                            {
                                FormatCode=SECSEx.TypeToFormatCode(t.GetType()),
                                Message=t
                            }).ToList()
                        }
                    }
                };
            }
            return base.Encoding();
        }
    }
}
