/*
 * Defines stream 5 alarm and exception messages, each mapping typed properties to a MessageBody
 * tree that the base class decodes and serializes. The bytes constructors read fixed child
 * positions after the base has decoded the tree. Encoding builds the tree only while MessageBody
 * is null, then calls the base Encoding. S5F1 packs the set/clear state and the alarm type into
 * one ALCD byte, S5F11 carries its timestamp as fixed-format text, and S5F14 nests a single error
 * pair under an acknowledge flag through the EXRA type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


namespace SCADA.SECS
{
    [System.ComponentModel.Description("Alarm Report Send (ARS) (H<-E)")]
    public class S5F1 : BaseSxFx
    {
        public AlarmAction Action { get; set; }
        public AlarmType AlarmType { get; set; }
        /// <summary>
        /// Combines Action and AlarmType into one byte: bit 7 is set only when Action is Set, and
        /// the low seven bits come from AlarmType. For example, an AlarmType value of 5 gives 0x85
        /// (133) when set and 0x05 when cleared. An AlarmType value above 0x7F loses its top bit.
        /// </summary>
        public byte ALCD
        {
            get
            {
                return this.Action == AlarmAction.Set ? (byte)((byte)AlarmType | 0x80) : (byte)((byte)AlarmType & ~0x80);
            }
            // Private, so only the bytes constructor writes ALCD; code that builds a message sets
            // Action and AlarmType instead. For example, 0x85 shifts to 1 for Action, and masking
            // leaves 5 for AlarmType.
            private set
            {
                this.Action = (AlarmAction)(value >> 7);

                this.AlarmType = (AlarmType)(value & ~0x80);
            }
        }

        public object ALID { get; set; }

        public string ALTX { get; set; }


        public S5F1() : base()
        {
        }

        public S5F1(List<byte> bytes) : base(bytes)
        {
            // First bit: 1 = Set / 0 = Clear, the other 7 bits hold the alarm type
            this.ALCD = this.MessageBody.SubMessageBody[0].Message[0];
            // ALID keeps whatever value the decoder produced, with no conversion; ALTX is read as
            // text from position 2.
            this.ALID = this.MessageBody.SubMessageBody[1].Message;
            this.ALTX = this.MessageBody.SubMessageBody[2].Message;
        }

        /// <summary>
        /// ALCD is encoded with ByteToBinMessage, while ALID and ALTX go through ObjToMessage. The
        /// order must match the constructor's positions 0, 1 and 2.
        /// </summary>
        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        this.ALCD.ByteToBinMessage(),
                        this.ALID.ObjToMessage(),
                        this.ALTX.ObjToMessage()
                    }
                };
            }

            return base.Encoding();
        }
    }

    [System.ComponentModel.Description(" Exception Post Confirm (EXPC)(H->E)")]
    public class S5F10 : BaseSxFx
    {
        public S5F10() : base()
        {
        }

        public S5F10(List<byte> bytes) : base(bytes)
        {
        }

        /// <summary>
        /// No body is built here; the base serializes MessageBody as it stands.
        /// </summary>
        public override List<byte> Encoding()
        {
            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("")]
    public class S5F11 : BaseSxFx
    {
        /// <summary>
        /// Sent and read as 16 characters in the pattern yyyyMMddHHmmssff: a four-digit year, then
        /// two digits each for month, day, hour, minute, second and hundredths of a second. Finer
        /// precision is dropped on Encoding.
        /// </summary>
        public DateTime TIMESTAMP { get; set; }
        public string EXID { get; set; }
        public string EXTYPE { get; set; }
        public string EXMESSAGE { get; set; }

        public S5F11() : base()
        {
        }

        public S5F11(List<byte> bytes) : base(bytes)
        {
            // ParseExact throws a FormatException unless the text matches that 16-character
            // pattern exactly. The body must also hold four items: timestamp, EXID, EXTYPE and
            // EXMESSAGE.
            this.TIMESTAMP = DateTime.ParseExact(this.MessageBody.SubMessageBody[0].Message, "yyyyMMddHHmmssff", CultureInfo.CurrentCulture);
            this.EXID = this.MessageBody.SubMessageBody[1].Message;
            this.EXTYPE = this.MessageBody.SubMessageBody[2].Message;
            this.EXMESSAGE = this.MessageBody.SubMessageBody[3].Message;
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>() {
                        new MessageBody()
                        {
                            // The timestamp is written as an explicit String item using the same
                            // pattern the constructor parses. An encoded message therefore parses
                            // back to the same time, cut to hundredths.
                            FormatCode = SECSFormatCode.String,
                            Message = this.TIMESTAMP.ToString("yyyyMMddHHmmssff")
                        },
                        this.EXID.ObjToMessage(),
                        this.EXTYPE.ObjToMessage(),
                        this.EXMESSAGE.ObjToMessage(),
                    }
                };
            }

            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("Exception Clear Confirm (EXCC)(H->E)")]
    public class S5F12 : BaseSxFx
    {
        public S5F12() : base()
        {
        }

        public S5F12(List<byte> bytes) : base(bytes)
        {
        }

        public override List<byte> Encoding()
        {
            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("Exception Recover Request (EXRR)(H->E[reply])")]
    public class S5F13 : BaseSxFx
    {
        public string EXID { get; set; }
        public string EXRECVRA { get; set; }

        public S5F13() : base()
        {
        }

        /// <summary>
        /// Reads a two-item list of EXID and EXRECVRA.
        /// </summary>
        public S5F13(List<byte> bytes) : base(bytes)
        {
            this.EXID = this.MessageBody.SubMessageBody[0].Message;
            this.EXRECVRA = this.MessageBody.SubMessageBody[1].Message;
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                // Item order matches the constructor: EXID first, then EXRECVRA.
                this.MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        this.EXID.ObjToMessage(),
                        this.EXRECVRA.ObjToMessage()
                    }
                };
            }

            return base.Encoding();
        }
    }

    [System.ComponentModel.Description("Exception Recover Acknowledge (EXRA) (E->H)")]
    public class S5F14 : BaseSxFx
    {
        public string EXID { get; set; }
        /// <summary>
        /// Starts as an EXRA whose ERROR is null, so ERROR must be assigned before Encoding builds
        /// a body from it.
        /// </summary>
        public EXRA EXRA { get; set; } = new EXRA();
        public S5F14() : base()
        {
        }

        /// <summary>
        /// Layout is [EXID, [ACKA, [ERRCODE, ERRTEXT]]]: one error pair, not the list of pairs used
        /// inside HCC. Every level must be present, or indexing throws.
        /// </summary>
        public S5F14(List<byte> bytes) : base(bytes)
        {
            this.EXID = this.MessageBody.SubMessageBody[0].Message;
            this.EXRA = new EXRA()
            {
                ACKA = this.MessageBody.SubMessageBody[1].SubMessageBody[0].Message,
                ERROR = new Error()
                {
                    ERRCODE = this.MessageBody.SubMessageBody[1].SubMessageBody[1].SubMessageBody[0].Message,
                    ERRTEXT = this.MessageBody.SubMessageBody[1].SubMessageBody[1].SubMessageBody[1].Message,
                }
            };
        }

        /// <summary>
        /// Mirrors the constructor's nesting. A decoded message re-encodes its received body, and
        /// property edits made after that have no effect.
        /// </summary>
        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        this.EXID.ObjToMessage(),
                        new MessageBody()
                        {
                            SubMessageBody = new List<MessageBody>()
                            {
                                this.EXRA.ACKA.ObjToMessage(),
                                new MessageBody()
                                {
                                    SubMessageBody = new List<MessageBody>(){
                                        this.EXRA.ERROR.ERRCODE.ObjToMessage(),
                                        this.EXRA.ERROR.ERRTEXT.ObjToMessage(),
                                    }
                                }
                            }
                        }
                    }
                };
            }

            return base.Encoding();
        }
    }


    /// <summary>
    /// Holds the acknowledge flag and a single Error pair, carried as the second item of S5F14.
    /// </summary>
    public class EXRA
    {
        public bool ACKA { get; set; }
        public Error ERROR { get; set; }
    }
}
