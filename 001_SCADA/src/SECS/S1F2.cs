/*
 * Message of two strings, MDLN and SOFTREV, read from positions 0 and 1 of a parsed body or packed
 * into two String items when encoded; S1F13 derives from it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SCADA.SECS
{
    public class S1F2 : BaseSxFx
    {
        public string MDLN { get; set; }
        public string SOFTREV { get; set; }

        public S1F2() : base()
        {
            // Cleared here; the derived S1F13 sets it back to true in its own constructor, which
            // runs after this one.
            Header.RequireReply = false;
        }

        public S1F2(List<byte> bytes) : base(bytes)
        {
            MDLN = (string)this.MessageBody.SubMessageBody[0].Message;
            SOFTREV = (string)this.MessageBody.SubMessageBody[1].Message;
        }

        public override List<byte> Encoding()
        {
            if (MessageBody is null)
            {
                MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>() { new MessageBody { FormatCode = SECSFormatCode.String, Message = MDLN }, new MessageBody { FormatCode = SECSFormatCode.String, Message = SOFTREV } }
                };
            }
            return base.Encoding();
        }
    }
}
