/*
 * Maps a three-item list to PGRPACTION, PORTGRPNAME and a list of Parameter name/value pairs. The
 * bytes constructor reads the first two items as single values and turns each child list of the
 * third into a Parameter. Encoding writes the same structure back only when MessageBody is still
 * null, so a parsed message keeps its original body.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace SCADA.SECS
{
    public class S3F23:BaseSxFx
    {
        public string? PGRPACTION { get; set; }
        public string? PORTGRPNAME { get; set; }
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();

        public S3F23()
        {
        }

        public S3F23(List<byte> bytes) : base(bytes)
        {
            PGRPACTION = MessageBody.SubMessageBody[0].Message;
            PORTGRPNAME = MessageBody.SubMessageBody[1].Message;
            // Each child must be a list with CPNAME first and CPVAL second; any further children
            // are ignored.
            Parameters = MessageBody.SubMessageBody[2].SubMessageBody.Select(t => new Parameter
            {
                CPNAME = t.SubMessageBody[0].Message,
                CPVAL = t.SubMessageBody[1].Message

            }).ToList();
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // PGRPACTION, PORTGRPNAME and each pair's CPNAME and CPVAL must be non-null,
                // because their runtime types decide the format codes.
                MessageBody = new()
                {
                    SubMessageBody = new List<MessageBody> 
                    {
                        new (){FormatCode=SECSEx.TypeToFormatCode(PGRPACTION!.GetType()),Message=PGRPACTION},
                        new (){FormatCode=SECSEx.TypeToFormatCode(PORTGRPNAME!.GetType()),Message=PORTGRPNAME},
                        new (){SubMessageBody=Parameters.Select(t=>new MessageBody
                        {
                            SubMessageBody=new ()
                            {
                                new(){FormatCode=SECSEx.TypeToFormatCode(t.CPNAME!.GetType()),Message=t.CPNAME},
                                new(){FormatCode=SECSEx.TypeToFormatCode(t.CPVAL!.GetType()),Message=t.CPVAL},
                            }
                        }).ToList()}
                    }
                };
            }

            return base.Encoding();
        }
    }
}
