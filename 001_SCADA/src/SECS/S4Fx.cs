/*
 * Maps the S4Fx SECS messages between typed properties and the nested MessageBody tree kept by
 * BaseSxFx. The byte-list constructor lets the base decode, then reads fields from fixed
 * positions; Encoding fills MessageBody from the properties only while it is null, then calls the
 * base encoder. S4F11, S4F13, S4F15 and S4F17 reuse S4F1's two-item PTN/MID layout through
 * inheritance. S4F10, S4F12, S4F14 and S4F16 add no fields, so their parsing and encoding are
 * whatever BaseSxFx does. S4F19 has the deepest layout, a list of TJ entries with twelve values
 * each.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    /// <summary>
    /// S4F1
    /// </summary>
    public class S4F1 : BaseSxFx
    {
        /// <summary>
        /// PTN
        /// </summary>
        public object PTN { get; set; }
        /// <summary>
        /// MID
        /// </summary>
        public object MID { get; set; }

        /// <summary>
        /// Init
        /// </summary>
        public S4F1()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F1(List<byte> bytes) : base(bytes)
        {
            // Expects a two-item list with PTN at 0 and MID at 1; the four classes derived from
            // S4F1 parse through this same code.
            PTN = this.MessageBody.SubMessageBody[0].Message;
            MID = this.MessageBody.SubMessageBody[1].Message;
        }
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public override List<byte> Encoding()
        {
            // Build-once rule: a parsed or already encoded instance re-sends its existing tree and
            // ignores later changes to PTN or MID.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>
                    {
                        new MessageBody
                        {
                            // Format codes come from runtime types, so PTN and MID must both be
                            // non-null before the first encode.
                            FormatCode = SECSEx.TypeToFormatCode(PTN.GetType()),
                            Message = PTN
                        },
                        new MessageBody
                        {
                            FormatCode = SECSEx.TypeToFormatCode(MID.GetType()),
                            Message = MID
                        }
                    }
                };
            }
            // The base class serializes the prepared body.
            return base.Encoding();
        }
    }

    /// <summary>
    /// S4F2
    /// </summary>
    public class S4F2 : BaseSxFx
    {
        /// <summary>
        /// RSACK
        /// </summary>
        public byte RSACK { get; set; }

        /// <summary>
        /// Init
        /// </summary>
        public S4F2()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F2(List<byte> bytes) : base(bytes)
        {
            // The body is a single binary item rather than a list; RSACK is its first byte.
            RSACK = this.MessageBody.Message[0];
        }

        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // The one-byte body comes from SECSEx.ByteToBinMessage, and the parsing
                // constructor reads it back as Message[0].
                MessageBody = SECSEx.ByteToBinMessage(RSACK);
            }
            return base.Encoding();
        }
    }

    /// <summary>
    /// S4F10
    /// </summary>
    public class S4F10 : BaseSxFx
    {
        /// <summary>
        /// Init
        /// </summary>
        public S4F10()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F10(List<byte> bytes) : base(bytes)
        {
        }
    }

    /// <summary>
    /// S4F11
    /// </summary>
    public class S4F11 : S4F1
    {
        /// <summary>
        /// Init
        /// </summary>
        public S4F11()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F11(List<byte> bytes) : base(bytes)
        {
        }
    }

    /// <summary>
    /// S4F12
    /// </summary>
    public class S4F12 : BaseSxFx
    {
        /// <summary>
        /// Init
        /// </summary>
        public S4F12()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F12(List<byte> bytes) : base(bytes)
        {
        }
    }

    /// <summary>
    /// S4F13
    /// </summary>
    public class S4F13 : S4F1
    {
        /// <summary>
        /// Init
        /// </summary>
        public S4F13()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F13(List<byte> bytes) : base(bytes)
        {
        }
    }

    /// <summary>
    /// S4F14
    /// </summary>
    public class S4F14 : BaseSxFx
    {
        /// <summary>
        /// Init
        /// </summary>
        public S4F14()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F14(List<byte> bytes) : base(bytes)
        {
        }

    }

    /// <summary>
    /// S4F15
    /// </summary>
    public class S4F15 : S4F1
    {
        /// <summary>
        /// Init
        /// </summary>
        public S4F15()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F15(List<byte> bytes) : base(bytes)
        {
        }
    }

    /// <summary>
    /// S4F16
    /// </summary>
    public class S4F16 : BaseSxFx
    {
        /// <summary>
        /// Init
        /// </summary>
        public S4F16()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F16(List<byte> bytes) : base(bytes)
        {

        }
    }

    /// <summary>
    /// S4F17
    /// </summary>
    public class S4F17 : S4F1
    {
        /// <summary>
        /// Init
        /// </summary>
        public S4F17()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F17(List<byte> bytes) : base(bytes)
        {
        }
    }

    /// <summary>
    /// S4F18
    /// </summary>
    public class S4F18 : BaseSxFx
    {
        /// <summary>
        /// RRACK
        /// </summary>
        public byte RRACK { get; set; }

        /// <summary>
        /// Init
        /// </summary>
        public S4F18()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F18(List<byte> bytes) : base(bytes)
        {
            // Same single-item shape as S4F2: RRACK is the first byte of the body.
            RRACK = this.MessageBody.Message[0];
        }
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // Built only when no body exists, through the same one-byte helper as S4F2.
                MessageBody = SECSEx.ByteToBinMessage(RRACK);
            }
            return base.Encoding();
        }
    }

    /// <summary>
    /// S4F19
    /// </summary>
    public class S4F19 : BaseSxFx
    {
        /// <summary>
        /// DATAID
        /// </summary>
        public object DATAID { get; set; }
        /// <summary>
        /// TRJOBNAME
        /// </summary>
        public string TRJOBNAME { get; set; }
        /// <summary>
        /// TJs
        /// </summary>
        public List<TJ> TJs { get; set; } = new List<TJ>();

        /// <summary>
        /// Init
        /// </summary>
        public S4F19()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S4F19(List<byte> bytes) : base(bytes)
        {
            // The layout is [DATAID, [TRJOBNAME, [entry, entry, ...]]], and DATAID is the first
            // top-level item.
            DATAID = this.MessageBody.SubMessageBody[0].Message;
            // TRJOBNAME sits first inside the second top-level list, and the TJ entries follow it
            // as that list's second item.
            TRJOBNAME = this.MessageBody.SubMessageBody[1].SubMessageBody[0].Message;
            // Unlike S3F4, this replaces the TJs list instead of appending to it. Each entry must
            // hold twelve items in fixed order: TRLINK, TRPORT, TROBJNAME, TROBJTYPE, TRROLE,
            // TRRCP, TRPTNR, TRPTPORT, TRDIR, TRTYPE, TRLOCATION, TRAUTOSTART. An entry with fewer
            // items throws on indexing.
            TJs = this.MessageBody.SubMessageBody[1].SubMessageBody[1].SubMessageBody.Select(t => new TJ
            {
                TRLINK = t.SubMessageBody[0].Message,
                TRPORT = t.SubMessageBody[1].Message,
                TROBJNAME = t.SubMessageBody[2].Message,
                TROBJTYPE = t.SubMessageBody[3].Message,
                TRROLE = t.SubMessageBody[4].Message,
                TRRCP = t.SubMessageBody[5].Message,
                TRPTNR = t.SubMessageBody[6].Message,
                TRPTPORT = t.SubMessageBody[7].Message,
                TRDIR = t.SubMessageBody[8].Message,
                TRTYPE = t.SubMessageBody[9].Message,
                TRLOCATION = t.SubMessageBody[10].Message,
                TRAUTOSTART = t.SubMessageBody[11].Message
            }).ToList();
        }
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public override List<byte> Encoding()
        {
            // Builds only on a fresh message, so a parsed S4F19 re-encodes the tree it received.
            if (MessageBody == null)
            {
                // Every field goes through the ObjToMessage extension, and the nesting and field
                // order mirror the constructor's indexes. Example: one TJ gives [DATAID,
                // [TRJOBNAME, [[12 items]]]]; an empty TJs gives an empty innermost list.
                MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>
                    {
                        DATAID.ObjToMessage(),
                        new MessageBody
                        {
                            SubMessageBody=new List<MessageBody>
                            {
                                TRJOBNAME.ObjToMessage(),
                                new MessageBody
                                {
                                    SubMessageBody=TJs.Select(t=>new MessageBody
                                    {
                                        SubMessageBody=new List<MessageBody>
                                        {
                                            t.TRLINK.ObjToMessage(),
                                            t.TRPORT.ObjToMessage(),
                                            t.TROBJNAME.ObjToMessage(),
                                            t.TROBJTYPE.ObjToMessage(),
                                            t.TRROLE.ObjToMessage(),
                                            t.TRRCP.ObjToMessage(),
                                            t.TRPTNR.ObjToMessage(),
                                            t.TRPTPORT.ObjToMessage(),
                                            t.TRDIR.ObjToMessage(),
                                            t.TRTYPE.ObjToMessage(),
                                            t.TRLOCATION.ObjToMessage(),
                                            t.TRAUTOSTART.ObjToMessage()
                                        }
                                    }).ToList()
                                }
                            }
                        }
                    }
                };
            }
            // The base encoder turns the tree into bytes.
            return base.Encoding();
        }
    }
    /// <summary>
    /// TJ
    /// </summary>
    public class TJ : HR
    {
        /// <summary>
        /// TRRCP
        /// </summary>
        public string TRRCP { get; set; }
    }
}
