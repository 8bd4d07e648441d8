/*
 * Models a report-definition message: a data ID followed by a list of reports, each a report ID
 * paired with a list of variable IDs. The byte-list constructor walks the base-parsed body as
 * [DATAID, [[RPTID, [VID...]]...]] and fills DATAID and DRs. When no body is set, Encoding builds
 * that same tree from the properties, taking each leaf's format code from its runtime type, then
 * hands it to the base class.
 */
using System.Collections.Generic;
using System.Linq;

namespace SCADA.SECS
{
    /// <summary>
    /// 定义报告(DATAID、DATNR、(RPTID、(RPTIDS)))
    /// </summary>
    public class S2F33 : BaseSxFx
    {
        /// <summary>
        /// 数据ID
        /// </summary>
        public dynamic DATAID { get; set; }
        /// <summary>
        /// 报告信息
        /// </summary>
        public List<DR> DRs { get; set; } = new List<DR>();
        /// <summary>
        /// 构造函数
        /// </summary>
        public S2F33() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F33(List<byte> bytes) : base(bytes)
        {
            DATAID = MessageBody.SubMessageBody[0].Message;
            // Each report sub-list must have at least two items, and the second must be a list. An
            // empty report list yields an empty DRs; for example, two reports with three and zero
            // VIDs give DRs whose VIDs counts are 3 and 0.
            DRs = MessageBody.SubMessageBody[1].SubMessageBody.Select(t =>  new DR
            {
                RPTID= t.SubMessageBody[0].Message,
                VIDs= t.SubMessageBody[1].SubMessageBody.Select(p=>p.Message).ToList()
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            // A decoded body is kept, so changing DATAID or DRs after decoding has no effect on
            // the returned bytes.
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
                            SubMessageBody=DRs.Select(t=>new MessageBody
                            {
                                SubMessageBody=new List<MessageBody>(){
                                    new MessageBody
                                    {
                                        FormatCode=SECSEx.TypeToFormatCode(t.RPTID.GetType()),
                                        Message=t.RPTID
                                    },
                                    new MessageBody
                                    {
                                        SubMessageBody=t.VIDs.Select(p=>new MessageBody
                                        {
                                            FormatCode=SECSEx.TypeToFormatCode(p.GetType()),
                                            Message=p
                                        }).ToList()
                                    }
                                }
                            }).ToList()
                        },
                    }
                };
            }
            return base.Encoding();
        }
    }

    public class DR
    {
        public dynamic RPTID { get; set; }
        public List<dynamic> VIDs { get; set; } = new List<dynamic>();
    }
}
