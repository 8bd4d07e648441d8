/*
 * Carries a single-byte CSAACK. Decoding reads the first byte of the body payload, and Encoding
 * wraps CSAACK in a one-byte Bin item when no body exists yet.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S2F8 : BaseSxFx
    {
        public byte CSAACK { get; set; }
        public S2F8() 
        { }
        public S2F8(List<byte> bytes) : base(bytes) 
        { 
            this.CSAACK = this.MessageBody.Message[0];
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null) 
            { 
                this.MessageBody = new MessageBody 
                { 
                    FormatCode = SECSFormatCode.Bin,
                    Message=new List<byte> { this.CSAACK},
                };
            }
            return base.Encoding();
        }
    }
}
