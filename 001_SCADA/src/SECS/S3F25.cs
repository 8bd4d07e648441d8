/*
 * Maps a three-item list to PORTACTION, PTN and a list of Parameter name/value pairs, the same
 * shape as S3F23 with PORTACTION and PTN in the first two places. The bytes constructor reads
 * items by position, and Encoding rebuilds them in that order when no body exists yet.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace SCADA.SECS
{
    public class S3F25:BaseSxFx
    {
        public string? PORTACTION { get; set; }
        public object? PTN { get; set; }
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();

        public S3F25()
        {
        }

        public S3F25(List<byte> bytes) : base(bytes)
        {
            PORTACTION = MessageBody.SubMessageBody[0].Message;
            PTN = MessageBody.SubMessageBody[1].Message;
            // Only the first two children of each pair list are read, as CPNAME then CPVAL.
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
                // PORTACTION, PTN and every CPNAME and CPVAL must be non-null, as each format code
                // comes from the value's runtime type.
                MessageBody = new()
                {
                    SubMessageBody = new List<MessageBody> {
                        new (){FormatCode=SECSEx.TypeToFormatCode(PORTACTION!.GetType()),Message=PORTACTION},
                        new (){FormatCode=SECSEx.TypeToFormatCode(PTN!.GetType()),Message=PTN},
                        new (){SubMessageBody=Parameters.Select(t=>new MessageBody
                        {
                            SubMessageBody=new()
                            {
                                new (){FormatCode=SECSEx.TypeToFormatCode(t.CPNAME!.GetType()),Message=t.CPNAME},
                                new (){FormatCode=SECSEx.TypeToFormatCode(t.CPVAL!.GetType()),Message=t.CPVAL}
                            }
                        }).ToList()}

                    }
                };
            }

            return base.Encoding();
        }
    }
}
