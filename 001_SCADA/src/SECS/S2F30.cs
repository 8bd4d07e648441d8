/*
 * Represents a list of equipment constant descriptions, each a six-item list of ID, name, minimum,
 * maximum, default and units. Decoding maps every sub-list of the base-parsed body onto an ECN by
 * position. When no body exists yet, Encoding rebuilds the same nesting from ECNs, picking each
 * item's format code from the runtime type of its value. ECN is the plain holder that both
 * directions share.
 */
using System.Collections.Generic;
using System.Linq;

namespace SCADA.SECS
{
    /// <summary>
    /// 实体信息请求(ECID列表)
    /// </summary>
    public class S2F30 : BaseSxFx
    {
        /// <summary>
        /// 设备变更列表
        /// </summary>
        public List<ECN> ECNs { get; set; } = new List<ECN>();
        /// <summary>
        /// 空构造函数
        /// </summary>
        public S2F30() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F30(List<byte> bytes) : base(bytes)
        {
            // Items are read by index 0 to 5, so a sub-list with fewer than six items throws and
            // any extra items are ignored. For example, a body with two sub-lists gives ECNs two
            // entries in the same order.
            ECNs = MessageBody.SubMessageBody.Select(t => new ECN
            {
                ECID = t.SubMessageBody[0].Message,
                ECNAME = t.SubMessageBody[1].Message,
                ECMIN= t.SubMessageBody[2].Message,
                ECMAX= t.SubMessageBody[3].Message,
                ECDEF= t.SubMessageBody[4].Message,
                UNITS= t.SubMessageBody[5].Message
            }).ToList();
        }
        /// <summary>
        /// A body set by the byte-list constructor is passed to the base class unchanged, so edits
        /// to ECNs after decoding are not encoded.
        /// </summary>
        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    SubMessageBody = ECNs.Select(t => new MessageBody
                    {
                        SubMessageBody = new List<MessageBody>() {
                            new MessageBody
                            {
                                // The format code follows whatever runtime type is stored in each
                                // field, so a null field throws here. The same field may also be
                                // encoded with different codes in different ECNs.
                                FormatCode = SECSEx.TypeToFormatCode(t.ECID.GetType()),
                                Message = t.ECID
                            },
                            new MessageBody
                            {
                                FormatCode = SECSEx.TypeToFormatCode(t.ECNAME.GetType()),
                                Message = t.ECNAME
                            },
                            new MessageBody
                            {
                                FormatCode = SECSEx.TypeToFormatCode(t.ECMIN.GetType()),
                                Message = t.ECMIN
                            },
                            new MessageBody
                            {
                                FormatCode = SECSEx.TypeToFormatCode(t.ECMAX.GetType()),
                                Message = t.ECMAX
                            },new MessageBody
                            {
                                FormatCode = SECSEx.TypeToFormatCode(t.ECDEF.GetType()),
                                Message = t.ECDEF
                            },
                            new MessageBody
                            {
                                FormatCode = SECSEx.TypeToFormatCode(t.UNITS.GetType()),
                                Message = t.UNITS
                            }
                        }
                    }).ToList()
                };
            }

            return base.Encoding();
        }
    }

    /// <summary>
    /// The six properties line up with the index order used when decoding and encoding: ID 0, name
    /// 1, minimum 2, maximum 3, default 4, units 5.
    /// </summary>
    public class ECN
    {
        public dynamic ECID { get; set; }
        public string ECNAME { get; set; }
        public dynamic ECMIN { get; set; }
        public dynamic ECMAX { get; set; }
        public dynamic ECDEF { get; set; }
        public string UNITS { get; set; }
    }
}
