/*
 * Carries one byte, MIDAC, read from the first element of a non-list body and encoded back as a
 * one-element binary item.
 */
using System.Collections.Generic;
using System.Text;


namespace SCADA.SECS
{
    public class S3F14:BaseSxFx
    {
        public byte MIDAC { get; set; }

        public S3F14()
        {
        }

        public S3F14(List<byte> bytes) : base(bytes)
        {
            MIDAC = MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            // A body that was parsed or built earlier is reused as is, so later MIDAC changes are
            // not encoded.
            if(MessageBody==null)
            {
                MessageBody = new ()
                {
                    FormatCode = SECSFormatCode.Bin,
                    Message = new List<byte> {MIDAC },
                };
            }

            return base.Encoding();
        }
    }
}
