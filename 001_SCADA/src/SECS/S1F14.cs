/*
 * Reply made of an acknowledgement byte, COMMACK, followed by a nested list of MDLN and SOFTREV.
 * Parsing reads fixed positions, and Encoding builds the body only when MessageBody is null.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SCADA.SECS
{
    public class S1F14 : BaseSxFx
    {
        public byte COMMACK { get; set; }
        public string MDLN { get; set; }
        public string SOFTREV { get; set; }

        public S1F14() : base()
        {
            Header.RequireReply = false;
        }

        public S1F14(List<byte> bytes) : base(bytes)
        {
            // COMMACK is the first byte of the first item's Message.
            COMMACK = this.MessageBody.SubMessageBody[0].Message[0];
            // The second item is itself a list whose first and second entries hold MDLN and
            // SOFTREV.
            MDLN = this.MessageBody.SubMessageBody[1].SubMessageBody[0].Message;
            SOFTREV = this.MessageBody.SubMessageBody[1].SubMessageBody[1].Message;
        }

        public override List<byte> Encoding()
        {
            if (MessageBody is null)
            {
                MessageBody = new MessageBody { };
                MessageBody.SubMessageBody = new List<MessageBody>();

                MessageBody.SubMessageBody.Add(new MessageBody { FormatCode = SECSFormatCode.Byte, Message = COMMACK });
                // The inner list gets no format code of its own, only sub-items, matching the
                // nesting the parser reads.
                MessageBody.SubMessageBody.Add(
                    new MessageBody
                    {
                        SubMessageBody = new List<MessageBody>() {
                        new MessageBody { FormatCode = SECSFormatCode.String, Message = MDLN },
                        new MessageBody { FormatCode = SECSFormatCode.String, Message = SOFTREV } }
                    });

            }

            return base.Encoding();
        }


    }
}
