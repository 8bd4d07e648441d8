/*
 * Equipment notification of a posted exception, carried as a five-item list: timestamp, exception
 * id, type, message text and a nested list of recovery action strings. The bytes constructor reads
 * the items by position. Encoding builds the same layout when no body is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    [Description("Exception Post Notify (EXPN) （E->H[reply])")]
    public class S5F9 : BaseSxFx
    {
        public DateTime TIMESTAMP { get; set; }
        public string EXID { get; set; }
        public string EXTYPE { get; set; }
        public string EXMESSAGE { get; set; }
        /// <summary>
        /// Initialised empty so that encoding a default-constructed message emits an empty nested
        /// list instead of failing on a null source.
        /// </summary>
        public List<string> EXRECVRAs { get; set; } = new List<string>();
        public S5F9()
        {
        }

        public S5F9(List<byte> bytes)
            : base(bytes)
        {
            // The timestamp must match yyyyMMddHHmmssff exactly, 16 digits ending in hundredths of
            // a second, or ParseExact throws FormatException.
            TIMESTAMP = DateTime.ParseExact(MessageBody.SubMessageBody[0].Message, "yyyyMMddHHmmssff", System.Globalization.CultureInfo.CurrentCulture);
            EXID = MessageBody.SubMessageBody[1].Message;
            EXTYPE = MessageBody.SubMessageBody[2].Message;
            EXMESSAGE = MessageBody.SubMessageBody[3].Message;
            // Item 4 is a list whose elements are each cast to string; an empty list leaves
            // EXRECVRAs empty.
            EXRECVRAs = MessageBody.SubMessageBody[4].SubMessageBody.Select(t => (string)t.Message).ToList();
        }

        public override List<byte> Encoding()
        {
            // A body that is already present, such as one parsed from bytes, is encoded as is, so
            // later edits to these properties are not reflected.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>
                    {
                        new MessageBody
                        {
                            FormatCode = SECSFormatCode.String,
                            Message = TIMESTAMP.ToString("yyyyMMddHHmmssff"),
                        },
                        SECSEx.ObjToMessage(EXID),
                        SECSEx.ObjToMessage(EXTYPE),
                        SECSEx.ObjToMessage(EXMESSAGE),
                        new  MessageBody()
                        {
                            SubMessageBody = EXRECVRAs.Select(t=>SECSEx.ObjToMessage(t)).ToList()
                        }
                    },
                };
            }
            return base.Encoding();
        }
    }

}
