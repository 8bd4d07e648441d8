/*
 * Holds SPD as raw bytes. Decoding takes the body payload as SPD, and Encoding builds a one-item
 * Bin body from SPD only when MessageBody is still null.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    public class S2F6 : BaseSxFx
    {
        public List<byte> SPD { get; set; }
        public S2F6() 
        { }
        public S2F6(List<byte> bytes) : base(bytes) 
        {
            this.SPD = this.MessageBody.Message;
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null) 
            { 
                this.MessageBody = new MessageBody 
                { 
                    FormatCode = SECSFormatCode.Bin,
                    Message = this.SPD,
                };
            }
            return base.Encoding();
        }
    }
}
