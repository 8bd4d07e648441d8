/*
 * Carries one item, PTN, of any type. Decoding keeps the body payload as PTN, and Encoding picks
 * the format code from PTN's runtime type, so PTN must be non-null.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S3F11 : BaseSxFx
    {
        public object PTN { get; set; }
        public S3F11()
        { }
        public S3F11(List<byte> bytes) : base(bytes)
        {
            this.PTN = this.MessageBody.Message;
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            { 
                this.MessageBody = new MessageBody 
                { 
                    FormatCode = this.PTN.GetType().TypeToFormatCode(),
                    Message = this.PTN
                };
            }
            return base.Encoding();
        }
    }
}
