/*
 * Reply carrying the single byte OFLACK as a one-byte binary item, either parsed or encoded.
 */
using System.Collections.Generic;
using System.Text;

namespace SCADA.SECS
{
    public class S1F16 : BaseSxFx
    {
        public byte OFLACK { get; set; }

        public S1F16() : base()
        {
            Header.RequireReply = false;
        }

        public S1F16(List<byte> bytes) : base(bytes)
        {
            // OFLACK is the first byte of the top-level Message.
            OFLACK = this.MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            // Builds a body only if none exists, so a parsed message is re-encoded unchanged.
            if (MessageBody is null)
                MessageBody = new MessageBody { FormatCode = SECSFormatCode.Bin, Message = new List<byte>() { OFLACK } };

            return base.Encoding();
        }
    }
}
