/*
 * Carries one ACKC7 byte, taken from a received body or wrapped when the message is encoded.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("")]
    public class S7F4 : BaseSxFx
    {

        public S7F4()
        {
        }

        public S7F4(List<byte> bytes) : base(bytes)
        {

            // Takes the first byte of the body's Message.
            this.ACKC7 = this.MessageBody.Message[0];
        }

        public byte ACKC7 { set; get; }

        public override List<byte> Encoding()
        {
            // ACKC7 is wrapped only when no body exists yet, so a parsed code is sent again
            // unchanged.
            if (this.MessageBody == null)
            {
                this.MessageBody = SECSEx.ObjToMessage(new List<byte>() { ACKC7 });
            }
            return base.Encoding();
        }
    }
}
