/*
 * Models stream 6 SECS messages (trace data, event reports, discrete variable data, multi-block
 * inquire and grant, data transfer requests) as classes built on BaseSxFx. Each byte-list
 * constructor passes the raw bytes to the base constructor and then reads fields out of
 * MessageBody by fixed position in its nested SubMessageBody tree. Encoding works the other way:
 * if MessageBody is still null, it builds the tree from the properties with SECSEx.ObjToMessage
 * and then lets the base class serialise it. Several messages reuse another class's layout through
 * inheritance: S6F12 and S6F4 on S6F2, S6F16 on S6F11, S6F8 on S6F3, and S6F5 on S2F39.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{

    [System.ComponentModel.Description("Trace Data Send (TDS)(E->H[reply])")]
    public class S6F1 : BaseSxFx
    {
        [System.ComponentModel.Description("Trace request ID 字符串或整形")]
        public dynamic TRID { get; set; }

        public dynamic SMPLN { get; set; }

        public DateTime STIME { get; set; }

        /// <summary>
        /// Holds the raw Message values of the fourth item's children without conversion, unlike
        /// S6F11, which passes each value through SECSEx.MessageToObject.
        /// </summary>
        public List<dynamic> SV = new List<dynamic>();

        public S6F1()
        {

        }

        public S6F1(List<byte> bytes) : base(bytes)
        {

            // Any failure here, such as a body with fewer than four items, is caught and printed.
            // Fields assigned after the failing step keep their defaults, and the object is still
            // constructed.
            try
            {
                TRID = this.MessageBody.SubMessageBody[0].Message;
                SMPLN = this.MessageBody.SubMessageBody[1].Message;
                // A 12-character time uses a two-digit year. A 16-character time adds the century
                // and two fractional-second digits. Any other length leaves STIME at DateTime's
                // default value.
                if (this.MessageBody.SubMessageBody[2].Message.Length == 12)
                {
                    STIME = DateTime.ParseExact(this.MessageBody.SubMessageBody[2].Message, "yyMMddHHmmss", CultureInfo.CurrentCulture);
                }
                else if (this.MessageBody.SubMessageBody[2].Message.Length == 16)
                {
                    STIME = DateTime.ParseExact(this.MessageBody.SubMessageBody[2].Message, "yyyyMMddHHmmssff", CultureInfo.CurrentCulture);
                }
                SV = this.MessageBody.SubMessageBody[3].SubMessageBody.Select(t => t.Message).ToList();
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
            }
        }

        public override List<byte> Encoding()
        {
            // An existing MessageBody, such as the one filled by the byte constructor, is sent
            // unchanged, so property edits made after parsing are not encoded.
            if (MessageBody == null)
            {
                // STIME is always written in the 16-character form, which the byte constructor
                // reads back through its second branch.
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        SECSEx.ObjToMessage(TRID),
                        SECSEx.ObjToMessage(SMPLN),
                        SECSEx.ObjToMessage(STIME.ToString("yyyyMMddHHmmssff")),
                        new MessageBody()
                        {
                            SubMessageBody = SV.Select(t =>SECSEx.ObjToMessage((object)t)).ToList()
                        }
                    }
                };

            }
            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("Event Report Send (ERS) ")]
    public class S6F11 : BaseSxFx
    {
        public dynamic DATAID { get; set; }
        public dynamic CEID { get; set; }
        public List<Report> Reports { get; set; } = new List<Report>();
        public S6F11()
        {
        }
        public S6F11(List<Byte> bytes) : base(bytes)
        {
            // There is no try block here, so a malformed body throws out of the constructor. The
            // expected layout is DATAID, then CEID, then a list of reports.
            DATAID = this.MessageBody.SubMessageBody[0].Message;
            CEID = this.MessageBody.SubMessageBody[1].Message;
            // Each report item is a two-element list: RPTID, then a list of values converted with
            // SECSEx.MessageToObject.
            Reports = this.MessageBody.SubMessageBody[2].SubMessageBody.Select(t =>
            new Report()
            {
                RPTID = t.SubMessageBody[0].Message,
                V = t.SubMessageBody[1].SubMessageBody.Select(p => SECSEx.MessageToObject(p)).ToList()
            }).ToList();
        }
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // Rebuilds the same nesting that the constructor reads. Each Report becomes a list
                // holding RPTID and then a nested list of its V values.
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        SECSEx.ObjToMessage(DATAID),
                        SECSEx.ObjToMessage(CEID),
                        new MessageBody()
                        {
                            SubMessageBody = Reports.Select(t =>
                            new MessageBody()
                            {
                                SubMessageBody = new List<MessageBody>()
                                {
                                    SECSEx.ObjToMessage(t.RPTID),
                                    new MessageBody()
                                    {
                                        SubMessageBody = t.V.Select(p =>SECSEx.ObjToMessage((object)p)).ToList()
                                    }
                                }
                            }
                            ).ToList()

                        }
                    }
                };
            }
            return base.Encoding();
        }

        /// <summary>
        /// One report inside an event report: its ID plus the values it carries, in order.
        /// </summary>
        public class Report
        {
            public dynamic RPTID { get; set; }
            public List<dynamic> V { get; set; } = new List<dynamic>();
        }
    }

    [System.ComponentModel.Description("Event Report Acknowledge (ERA)")]
    public class S6F12 : S6F2
    {
        public S6F12()
        {
        }
        public S6F12(List<Byte> bytes) : base(bytes)
        {
        }
        /// <summary>
        /// The body is built by S6F2's Encoding, which encodes ACKC6 when MessageBody is null.
        /// </summary>
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {

            }
            return base.Encoding();
        }
    }

    /// <summary>
    /// Has exactly the parse and encode layout of S6F11 through inheritance.
    /// </summary>
    [System.ComponentModel.Description("Event Report Data (ERD)")]
    public class S6F16 : S6F11
    {
        public S6F16()
        {

        }
        public S6F16(List<Byte> bytes) : base(bytes)
        {
        }
    }

    [System.ComponentModel.Description("")]
    public class S6F2 : BaseSxFx
    {
        public Byte ACKC6 { get; set; }

        public S6F2()
        {
            // Only the parameterless constructor clears RequireReply, so locally built
            // acknowledgements ask for no reply. A parsed instance keeps whatever the base
            // constructor set.
            Header.RequireReply = false;
        }

        public S6F2(List<Byte> bytes) : base(bytes)
        {
            // ACKC6 is the first byte of the item's payload, so an empty payload throws here.
            ACKC6 = this.MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // The single acknowledge byte is wrapped as one binary item.
                this.MessageBody = SECSEx.ByteToBinMessage(ACKC6);
            }
            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("")]
    public class S6F3 : BaseSxFx
    {
        public dynamic DATAID { get; set; }
        public dynamic CEID { get; set; }
        public List<DataSet> DataSets { get; set; } = new List<DataSet>();
        public S6F3()
        {
        }
        /// <summary>
        /// The expected layout is DATAID, CEID, then a list of data sets. Each data set holds a
        /// DSID and a list of name/value pairs.
        /// </summary>
        public S6F3(List<Byte> bytes) : base(bytes)
        {
            DATAID = MessageBody.SubMessageBody[0].Message;
            CEID = MessageBody.SubMessageBody[1].Message;
            DataSets = MessageBody.SubMessageBody[2].SubMessageBody.Select(t =>
            {
                return new DataSet()
                {
                    DSID = t.SubMessageBody[0].Message,
                    DataValues = t.SubMessageBody[1].SubMessageBody.Select(p =>
                    {
                        // DVNAME and DVVAL keep the raw Message values, with no MessageToObject
                        // conversion.
                        return new DataValueItem()
                        {
                            DVNAME = p.SubMessageBody[0].Message,
                            DVVAL = p.SubMessageBody[1].Message
                        };
                    }).ToList()
                };
            }).ToList();
        }
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // Mirrors the constructor's nesting: each DataSet becomes a DSID plus a list, and
                // each DataValueItem becomes a two-item list of name and value.
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        SECSEx.ObjToMessage(DATAID),
                        SECSEx.ObjToMessage(CEID),
                        new MessageBody()
                        {
                            SubMessageBody = DataSets.Select(t=>new MessageBody(){SubMessageBody= new List<MessageBody>(){
                            SECSEx.ObjToMessage(t.DSID), new MessageBody()
                            {
                                 SubMessageBody= t.DataValues.Select(p=>new MessageBody(){SubMessageBody = new List<MessageBody>(){
                                      SECSEx.ObjToMessage(p.DVNAME),
                                     SECSEx.ObjToMessage(p.DVVAL)
                                }}).ToList()
                            }                            }}).ToList()

                        }
                    }
                };

            }
            return base.Encoding();
        }
    }
    /// <summary>
    /// One data set of an S6F3 or S6F8 message: its ID and its ordered name/value items.
    /// </summary>
    public class DataSet
    {
        public dynamic DSID { get; set; }
        public List<DataValueItem> DataValues { get; set; } = new List<DataValueItem>();
    }
    public class DataValueItem
    {
        public dynamic DVNAME { get; set; }
        public dynamic DVVAL { get; set; }
    }

    [System.ComponentModel.Description("Discrete Variable Data Acknowledge (DVA)(H->E)")]
    public class S6F4 : S6F2
    {
        public S6F4()
        {
        }
        public S6F4(List<Byte> bytes) : base(bytes)
        {
        }
    }


    /// <summary>
    /// Reuses S2F39's fields, parsing and encoding through inheritance.
    /// </summary>
    [System.ComponentModel.Description("Multi-block Data Send Inquire (MBI)(E->H)")]
    public class S6F5 : S2F39
    {
        public S6F5()
        {
        }
        public S6F5(List<Byte> bytes) : base(bytes)
        {
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
            }
            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("Multi-block Grant (MBG)(H->E)")]
    public class S6F6 : BaseSxFx
    {
        public Byte GRANT6 { get; set; }
     
        public S6F6()
       {

        }
        public S6F6(List<Byte> bytes) : base(bytes)
        {
            // GRANT6 is the first byte of the body's payload, so an empty payload throws.
            GRANT6 = this.MessageBody.Message[0];
        }
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = SECSEx.ByteToBinMessage(GRANT6);
            }
            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("Data Transfer Request (DDR)(H->E[reply])")]
    public class S6F7 : BaseSxFx
    {
        public dynamic DATAID { get; set; }
        public S6F7()
        {

        }
        public S6F7(List<Byte> bytes) : base(bytes)
        {
            // Here the whole body is a single item rather than a list, so DATAID is simply its
            // Message.
            DATAID = this.MessageBody.Message;
        }
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                this.MessageBody = SECSEx.ObjToMessage(DATAID);
            }
            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("Data Transfer Request (DDR)(H->E[reply])")]
    public class S6F8 : S6F3
    {
        public S6F8()
        {

        }
        public S6F8(List<Byte> bytes) : base(bytes)
        {
        }
    }

}
