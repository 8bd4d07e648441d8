/*
 * Reply carrying the single byte ONLACK as a one-byte binary item; its constructor leaves
 * RequireReply as the base sets it.
 */
using System.Collections.Generic;
using System.Text;

namespace SCADA.SECS
{
    public class S1F18 : BaseSxFx
    {

        public byte ONLACK { get; set; }

        public S1F18() : base()
        {

        }

        public S1F18(List<byte> bytes) : base(bytes)
        {
            ONLACK = this.MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            // Building happens only when MessageBody is null, so ONLACK changes made after parsing
            // are not encoded.
            if (MessageBody is null)
                MessageBody = new MessageBody { FormatCode = SECSFormatCode.Bin, Message = new List<byte>() { ONLACK } };

            return base.Encoding();
        }

    }
}
