/*
 * Maps the S3Fx SECS messages between typed properties and the nested MessageBody tree held by
 * BaseSxFx. Each class has two paths. The constructor that takes a byte list lets the base class
 * decode the bytes, then reads fields from fixed positions in MessageBody. Encoding builds the
 * tree from the properties only while MessageBody is still null, then hands off to the base
 * encoder. Because of that null check, a parsed or already encoded instance re-sends its existing
 * tree and ignores later property changes; S3F8 reuses S3F6's single-byte layout unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    /// <summary>
    /// S3F4
    /// </summary>
    public class S3F4 : BaseSxFx
    {
        /// <summary>
        /// MF
        /// </summary>
        public byte MF { get; set; }
        /// <summary>
        /// TCD List
        /// </summary>
        public List<TCD> TCD { get; set; } = new List<TCD>();

        /// <summary>
        /// Init
        /// </summary>
        public S3F4()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S3F4(List<byte> bytes) : base(bytes)
        {
            // Relies on base(bytes) having already filled MessageBody; the body must be a list
            // whose first item holds at least one byte, otherwise the indexing throws, and MF
            // keeps only that first byte.
            MF = this.MessageBody.SubMessageBody[0].Message[0];
            // The second item is a list of entries, each itself a list; entries are read in order
            // and appended to TCD, which starts empty from its initializer, so an empty second
            // list leaves TCD empty.
            this.MessageBody.SubMessageBody[1].SubMessageBody.ForEach(t =>
            {
                // Positions within each entry are fixed: 0 is TTC, 1 is QUA, 2 is MID, and each
                // raw Message value is stored as an object.
                TCD.Add(new TCD
                {
                    TTC = t.SubMessageBody[0].Message,
                    QUA = t.SubMessageBody[1].Message,
                    MID = t.SubMessageBody[2].Message
                });
            });
        }

        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public override List<byte> Encoding()
        {
            // The tree is built only on a fresh message; a parsed or previously encoded instance
            // keeps its existing tree, so edits to MF or TCD after that point are not sent.
            if (MessageBody == null)
            {
                // The top level is a list of exactly two items, matching the positions the parsing
                // constructor reads.
                MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>()
                };
                // Item 0 is MF as a one-byte binary item.
                MessageBody.SubMessageBody.Add(new MessageBody
                {
                    FormatCode = SECSFormatCode.Bin,
                    Message = new List<byte> { MF }
                });
                // Item 1 holds one three-item list per TCD entry, in list order. Example: MF = 1
                // with two entries gives [Bin{1}, [[TTC,QUA,MID],[TTC,QUA,MID]]]; an empty TCD
                // yields an empty inner list.
                MessageBody.SubMessageBody.Add(new MessageBody
                {
                    SubMessageBody = TCD.Select(t => new MessageBody
                    {
                        SubMessageBody = new List<MessageBody>
                        {
                            new MessageBody
                            {
                                // The format code is picked from each value's runtime type, so
                                // TTC, QUA and MID must all be non-null, since GetType on null
                                // throws a NullReferenceException.
                                FormatCode = SECSEx.TypeToFormatCode(t.TTC.GetType()),
                                Message=t.TTC
                            },new MessageBody
                            {
                                FormatCode = SECSEx.TypeToFormatCode(t.QUA.GetType()),
                                Message=t.QUA
                            },new MessageBody
                            {
                                FormatCode = SECSEx.TypeToFormatCode(t.MID.GetType()),
                                Message=t.MID
                            }
                        }
                    }).ToList()
                });
            }
            // The base class turns the prepared MessageBody into the byte list.
            return base.Encoding();
        }
    }

    /// <summary>
    /// TCD
    /// </summary>
    public class TCD
    {
        /// <summary>
        /// TTC
        /// </summary>
        public object TTC { get; set; }
        /// <summary>
        /// QUA
        /// </summary>
        public object QUA { get; set; }
        /// <summary>
        /// MID
        /// </summary>
        public object MID { get; set; }
    }

    /// <summary>
    /// S3F5
    /// </summary>
    public class S3F5 : BaseSxFx
    {
        /// <summary>
        /// MF
        /// </summary>
        public byte MF { get; set; }
        /// <summary>
        /// QUA
        /// </summary>
        public object QUA { get; set; }

        /// <summary>
        /// Init
        /// </summary>
        public S3F5()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S3F5(List<byte> bytes) : base(bytes)
        {
            // The layout read here is a two-item list with the MF byte at 0 and QUA at 1.
            MF = this.MessageBody.SubMessageBody[0].Message[0];
            QUA = this.MessageBody.SubMessageBody[1].Message;
        }
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public override List<byte> Encoding()
        {
            // Same build-once rule as S3F4: an existing MessageBody is encoded as is.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>
                    {
                        new MessageBody
                        {
                            // MF becomes a single-byte binary item; QUA follows with a format code
                            // taken from its runtime type, so QUA must be set before encoding.
                            FormatCode = SECSFormatCode.Bin,
                            Message = new List<byte > { MF }
                        },
                        new MessageBody
                        {
                            FormatCode = SECSEx.TypeToFormatCode(QUA.GetType()),
                            Message = QUA
                        }
                    }
                };
            }
            return base.Encoding();
        }
    }

    /// <summary>
    /// S3F6
    /// </summary>
    public class S3F6 : BaseSxFx
    {
        /// <summary>
        /// ACKC3
        /// </summary>
        public byte ACKC3 { get; set; }

        /// <summary>
        /// Init
        /// </summary>
        public S3F6()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S3F6(List<byte> bytes) : base(bytes)
        {
            // The body here is one binary item rather than a list; ACKC3 is its first byte, and
            // S3F8 inherits this exact parsing.
            ACKC3 = this.MessageBody.Message[0];
        }
        /// <summary>
        /// Encodes ACKC3; S3F8 uses this override unchanged.
        /// </summary>
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // Produces a lone binary item holding one byte, the shape the parsing constructor
                // reads back as Message[0].
                MessageBody = new MessageBody
                {
                    FormatCode = SECSFormatCode.Bin,
                    Message = new List<byte> { ACKC3 }
                };
            }
            return base.Encoding();
        }
    }

    /// <summary>
    /// S3F7
    /// </summary>
    public class S3F7 : BaseSxFx
    {
        /// <summary>
        /// MF
        /// </summary>
        public byte MF { get; set; }
        /// <summary>
        /// QUA
        /// </summary>
        public object QUA { get; set; }
        /// <summary>
        /// MID
        /// </summary>
        public object MID { get; set; }

        /// <summary>
        /// Init
        /// </summary>
        public S3F7()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S3F7(List<byte> bytes) : base(bytes)
        {
            // Expects a three-item list with the MF byte at 0, QUA at 1 and MID at 2; a body with
            // fewer items makes the indexing throw.
            MF = this.MessageBody.SubMessageBody[0].Message[0];
            QUA = this.MessageBody.SubMessageBody[1].Message;
            MID = this.MessageBody.SubMessageBody[2].Message;
        }
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public override List<byte> Encoding()
        {
            // The tree is built only when no body exists yet.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>
                    {
                        new MessageBody
                        {
                            // The order MF, QUA, MID must match the constructor's indexes, and QUA
                            // and MID must be non-null for GetType.
                            FormatCode = SECSFormatCode.Bin,
                            Message = new List<byte > { MF }
                        },
                        new MessageBody
                        {
                            FormatCode = SECSEx.TypeToFormatCode(QUA.GetType()),
                            Message = QUA
                        },
                        new MessageBody
                        {
                            FormatCode = SECSEx.TypeToFormatCode(MID.GetType()),
                            Message = MID
                        }
                    }
                };
            }
            return base.Encoding();
        }
    }

    /// <summary>
    /// S3F8
    /// </summary>
    public class S3F8 : S3F6
    {
        /// <summary>
        /// Init
        /// </summary>
        public S3F8()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S3F8(List<byte> bytes) : base(bytes)
        {
        }
    }

    /// <summary>
    /// S3F9
    /// </summary>
    public class S3F9 : BaseSxFx
    {
        /// <summary>
        /// MID
        /// </summary>
        public object MID { get; set; }
        /// <summary>
        /// EMID
        /// </summary>
        public object EMID { get; set; }

        /// <summary>
        /// Init
        /// </summary>
        public S3F9()
        {

        }
        /// <summary>
        /// 接收的消息自动转化解析
        /// </summary>
        /// <param name="bytes"></param>
        public S3F9(List<byte> bytes) : base(bytes)
        {
            // Expects a two-item list with MID at 0 and EMID at 1, both kept as raw objects.
            MID = this.MessageBody.SubMessageBody[0].Message;
            EMID = this.MessageBody.SubMessageBody[1].Message;
        }
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>
                    {
                        new MessageBody
                        {
                            // Each item's format code comes from its value's runtime type, so MID
                            // and EMID must both be assigned before the first encode.
                            FormatCode = SECSEx.TypeToFormatCode(MID.GetType()),
                            Message = MID
                        },
                        new MessageBody
                        {
                            FormatCode = SECSEx.TypeToFormatCode(EMID.GetType()),
                            Message = EMID
                        }
                    }
                };
            }
            // Hands the finished tree to the base encoder.
            return base.Encoding();
        }
    }
}
