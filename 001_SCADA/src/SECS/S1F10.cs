/*
 * Message holding two binary items, TSIP and TSOP, which it reads from a parsed body or packs into
 * a new body for sending; it never asks for a reply.
 */
using System.Collections.Generic;
using System.Text;

namespace SCADA.SECS
{
    public class S1F10 : BaseSxFx
    {
        public List<byte> TSIP { get; set; }
        public List<byte> TSOP { get; set; }

        public S1F10() : base()
        {
            Header.RequireReply = false;
        }

        public S1F10(List<byte> bytes) : base(bytes)
        {
            // Item order matters: the first body item maps to TSIP and the second to TSOP.
            TSIP = this.MessageBody.SubMessageBody[0].Message;
            TSOP = this.MessageBody.SubMessageBody[1].Message;
        }

        public override List<byte> Encoding()
        {
            if (MessageBody is null)
            {
                MessageBody = new MessageBody { SubMessageBody = new List<MessageBody>() { new MessageBody { FormatCode = SECSFormatCode.Bin,Message=TSIP }, new MessageBody { FormatCode = SECSFormatCode.Bin, Message = TSOP } } };

            }
            base.Encoding();

            return base.Encoding();
        }
    }
}
