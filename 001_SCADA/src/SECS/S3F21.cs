/*
 * Maps a three-item list to PORTGRPNAME, PORTACCESS and a flat list of PTN values, reading items
 * by position and, when no body exists yet, encoding them in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace SCADA.SECS
{
    public class S3F21:BaseSxFx
    {
        public string PORTGRPNAME { get; set; }
        public object? PORTACCESS { get; set; }
        public List<object> PTNs { get; set; } = new List<object>();
        public S3F21()
        {

        }

        public S3F21(List<byte> bytes) : base(bytes)
        {
            PORTGRPNAME = MessageBody.SubMessageBody[0].Message;
            PORTACCESS = MessageBody.SubMessageBody[1].Message;
            // Each child of the third item contributes its payload as one PTNs entry; an empty
            // list yields no entries.
            PTNs = MessageBody.SubMessageBody[2].SubMessageBody.Select(t => t.Message).ToList();
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // PORTGRPNAME, PORTACCESS and every PTNs entry must be non-null, since each format
                // code comes from the value's runtime type.
                MessageBody = new()
                {
                    SubMessageBody = new List<MessageBody> { 
                        new (){FormatCode=SECSEx.TypeToFormatCode(PORTGRPNAME.GetType()),Message=PORTGRPNAME},
                        new (){FormatCode=SECSEx.TypeToFormatCode(PORTACCESS.GetType()),Message=PORTACCESS},
                        new (){SubMessageBody=PTNs.Select(t=>new MessageBody
                        {
                            FormatCode=SECSEx.TypeToFormatCode(t.GetType()),Message=t
                        }).ToList()}
                    }
                };
            }

            return base.Encoding();
        }
    }
}
