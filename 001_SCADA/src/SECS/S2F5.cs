/*
 * Wraps a single string item, SPID. Decoding takes the whole body payload, and Encoding builds a
 * one-item String body when none exists, using a fixed format code rather than one taken from
 * SPID's type.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S2F5 : BaseSxFx
    {
        public string SPID { get; set; }
        public S2F5() 
        { }
        public S2F5(List<byte> bytes) : base(bytes)
        {
            this.SPID = this.MessageBody.Message;
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null) 
            {
                this.MessageBody = new MessageBody 
                { 
                    FormatCode = SECSFormatCode.String,
                    Message = this.SPID,
                };
            }
            return base.Encoding();
        }

    }
}
