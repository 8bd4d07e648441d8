/*
 * Models the link-event-report message: a data ID followed by a list of links, each an event ID
 * paired with the report IDs attached to it. Decoding reads the base-parsed body as [DATAID,
 * [[CEID, [RPTID...]]...]] into DATAID and LERs. When no body is set yet, Encoding rebuilds that
 * tree from the properties, deriving each leaf's format code from its runtime value before the
 * base class serializes it.
 */
using System.Collections.Generic;
using System.Linq;

namespace SCADA.SECS
{
    /// <summary>
    /// 关联事件报告(DATAID、DATANR、(CEID、(RPTIDS)))
    /// </summary>
    public class S2F35 : BaseSxFx
    {
        /// <summary>
        /// 数据ID
        /// </summary>
        public dynamic DATAID { get; set; }
        /// <summary>
        /// 事件信息
        /// </summary>
        public List<LER> LERs { get; set; } = new List<LER>();
        /// <summary>
        /// 构造函数
        /// </summary>
        public S2F35() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F35(List<byte> bytes) : base(bytes)
        {
            DATAID = MessageBody.SubMessageBody[0].Message;
            // Entries are read by position: item 0 of each link is the event ID and item 1 must be
            // a list, so a link missing either of them throws. A link with an empty report list
            // gives an LER with no RPTIDs.
            LERs = MessageBody.SubMessageBody[1].SubMessageBody.Select(t => new LER
            {
                CEID = t.SubMessageBody[0].Message,
                RPTIDs=t.SubMessageBody[1].SubMessageBody.Select(p=>p.Message).ToList()
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            // A body from the byte-list constructor is kept, so edits to LERs after decoding are
            // not encoded.
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>() {
                        new MessageBody
                        {
                            // DATAID must be set before encoding, since calling GetType on a null
                            // value throws.
                            FormatCode=SECSEx.TypeToFormatCode(DATAID.GetType()),
                            Message=DATAID
                        },
                        new MessageBody
                        {
                            SubMessageBody=LERs.Select(t=>new MessageBody
                            {
                                SubMessageBody=new List<MessageBody>(){
                                    new MessageBody
                                    {
                                        FormatCode = SECSEx.TypeToFormatCode(t.CEID.GetType()),
                                        Message=t.CEID
                                    },
                                    new MessageBody
                                    {
                                        SubMessageBody=t.RPTIDs.Select(p=>new MessageBody
                                        {
                                            FormatCode = SECSEx.TypeToFormatCode(p.GetType()),
                                            Message=p
                                        }).ToList()
                                    }
                                }
                            }).ToList()
                        }
                    }
                };
            }
            return base.Encoding();
        }
    }
    public class LER
    {
        public dynamic CEID { get; set; }
        public List<dynamic> RPTIDs { get; set; } = new List<dynamic>();
    }
}
