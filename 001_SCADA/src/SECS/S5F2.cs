/*
 * Host acknowledgement of an alarm report, whose body is one binary byte holding the ACKC5 code.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("Alarm Report Acknowledge (ARA) (H->E)")]
    public class S5F2 : BaseSxFx
    {
        public byte ACKC5 { get; set; }

        public S5F2()
        {
            // Only the parameterless constructor clears the reply flag; a message parsed from
            // bytes keeps the header the base constructor read.
            Header.RequireReply = false;
        }

        public S5F2(List<byte> bytes)
            : base(bytes)
        {
            // Takes the first byte of the binary item as the code.
            ACKC5 = MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = SECSEx.ByteToBinMessage(ACKC5);
            }

            return base.Encoding();
        }
    }
}
