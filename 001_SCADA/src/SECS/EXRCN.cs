/*
 * Represents the equipment-to-host exception recovery complete message as a timestamp, an
 * exception id and a nested acknowledgement holding an error code and text. The bytes constructor
 * reads these fields from the parsed body by position. Encoding builds the same nested list only
 * when no body exists yet, then passes it to the base encoder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("Exception Recovery Complete Notify (EXRCN)（E->H）")]
    public class S5F15 : BaseSxFx
    {
        public DateTime TIMESTAMP { get; set; }
        public string EXID { get; set; }
        /// <summary>
        /// Initialised so a default-constructed message has an object to fill before Encoding; the
        /// bytes constructor replaces it.
        /// </summary>
        public EXRCN EXRCN { get; set; } = new EXRCN();

        public S5F15()
        {
        }

        public S5F15(List<byte> bytes)
            : base(bytes)
        {
            // Item 0 must be 16 characters in the yyyyMMddHHmmssff layout: a four-digit year, then
            // two digits each for month, day, hour, minute, second and hundredths of a second.
            // ParseExact throws FormatException on any other text.
            TIMESTAMP = DateTime.ParseExact(MessageBody.SubMessageBody[0].Message, "yyyyMMddHHmmssff", System.Globalization.CultureInfo.CurrentCulture);
            EXID = MessageBody.SubMessageBody[1].Message;
            // Item 2 is itself a list whose first element is ACKA and whose second is a
            // two-element list of ERRCODE then ERRTEXT, so the body shape is [TIMESTAMP, EXID,
            // [ACKA, [ERRCODE, ERRTEXT]]].
            EXRCN = new EXRCN()
            {
                ACKA = MessageBody.SubMessageBody[2].SubMessageBody[0].Message,
                ERROR = new Error()
                {
                    ERRCODE = MessageBody.SubMessageBody[2].SubMessageBody[1].SubMessageBody[0].Message,
                    ERRTEXT = MessageBody.SubMessageBody[2].SubMessageBody[1].SubMessageBody[1].Message,
                },
            };
        }

        public override List<byte> Encoding()
        {
            // The body is built only when absent, so a message parsed from bytes re-encodes its
            // received body and ignores later property changes.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>
                    {
                        new MessageBody
                        {
                            // The timestamp is written as an explicit string item in the same
                            // 16-character format the constructor parses, which keeps encoding and
                            // decoding symmetric.
                            FormatCode = SECSFormatCode.String,
                            Message = TIMESTAMP.ToString("yyyyMMddHHmmssff"),
                        },
                        SECSEx.ObjToMessage(EXID),
                        new MessageBody
                        {
                            SubMessageBody = new List<MessageBody>
                            {
                                SECSEx.ObjToMessage(EXRCN.ACKA),
                                new MessageBody
                                {
                                    SubMessageBody = new List<MessageBody>
                                    {
                                        SECSEx.ObjToMessage(EXRCN.ERROR.ERRCODE),
                                        SECSEx.ObjToMessage(EXRCN.ERROR.ERRTEXT),
                                    }
                                }
                            }
                        },
                    },
                };
            }
            return base.Encoding();
        }
    }

    public class EXRCN : EXRA
    {
    }
}
