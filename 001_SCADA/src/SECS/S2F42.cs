/*
 * Maps a message with a fixed two-item list body to and from typed properties. The byte
 * constructor lets the base parse the body, then lifts HCACK and the HCA list out of it. Encoding
 * builds the same tree from the properties and hands it to the base to serialize. Both directions
 * share the MessageBody property.
 */
using System.Collections.Generic;
using System.Linq;

namespace SCADA.SECS
{
    public class S2F42 : BaseSxFx
    {
        public byte HCACK { get; set; }
        public List<HCA> HCAs { get; set; } = new List<HCA>();
        public S2F42()
        { }

        public S2F42(List<byte> bytes) : base(bytes)
        {
            this.HCACK = this.MessageBody.SubMessageBody[0].Message[0];
            // Each inner item is a two-item list, taken in order as CPNAME then CPACK. For
            // example, a list of three pairs yields three HCA objects.
            this.HCAs = this.MessageBody.SubMessageBody[1].SubMessageBody.Select(t => new HCA
            {
                CPNAME = t.SubMessageBody[0].Message,
                CPACK = t.SubMessageBody[1].Message[0],
            }).ToList();
        }
        public override List<byte> Encoding()
        {
            // The tree is built only while MessageBody is null, so a message parsed from bytes, or
            // already encoded once, re-sends its existing tree and ignores later changes to HCACK
            // or HCAs.
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                { 
                    SubMessageBody = new List<MessageBody> 
                    {
                        new MessageBody
                        {
                            FormatCode = SECSFormatCode.Bin,
                            Message = new List<byte> { HCACK },
                        },
                        new MessageBody 
                        { 
                            SubMessageBody = HCAs.Select(t => new MessageBody 
                            { 
                                SubMessageBody = new List<MessageBody>
                                {
                                     new MessageBody
                                    {
                                        // The format code follows CPNAME's runtime type through
                                        // GetType, so CPNAME must be non-null before encoding, or
                                        // GetType throws.
                                        FormatCode = t.CPNAME.GetType().TypeToFormatCode(),
                                        Message = t.CPNAME,
                                    },
                                     new MessageBody
                                    {
                                        FormatCode = SECSFormatCode.Bin,
                                        Message = new List<byte> { t.CPACK },
                                    },
                                },
                            }).ToList(),
                        }
                    } 
                };
            }
            

            return base.Encoding();
        }
        
    }
    public class HCA
    {
        public object CPNAME { get; set; }
        public byte CPACK { get; set; }
    }
}
