/*
 * Maps a reply of a CAACK value followed by a list of ERRCODE/ERRTEXT pairs into an Error list and
 * back. S3F20, S3F22, S3F24 and S3F26 inherit it, adding only constructors that forward to it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace SCADA.SECS
{
    public class S3F18:BaseSxFx
    {
        public byte CAACK { get; set; }
        public List<Error> ERRs { get; set; }=new List<Error>();

        public S3F18()
        {
        }

        public S3F18(List<byte> bytes) : base(bytes)
        {
            CAACK = MessageBody.SubMessageBody[0].Message;
            // An empty second item gives an empty ERRs list; every entry must be a list holding
            // the code first and the text second.
            ERRs = MessageBody.SubMessageBody[1].SubMessageBody.Select(t => new Error
            {
                ERRCODE = t.SubMessageBody[0].Message,
                ERRTEXT = t.SubMessageBody[1].Message
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // CAACK's format code comes from its byte type, and each error's ERRCODE and
                // ERRTEXT must be non-null, since their format codes come from their runtime
                // types.
                MessageBody = new()
                {
                    SubMessageBody = new List<MessageBody>
                    {
                        new (){FormatCode = SECSEx.TypeToFormatCode(CAACK.GetType()),Message=CAACK},
                        new (){
                            SubMessageBody=ERRs.Select(t=>new MessageBody{
                                SubMessageBody=new List<MessageBody>{
                                    new (){FormatCode=SECSEx.TypeToFormatCode(t.ERRCODE!.GetType()),Message=t.ERRCODE},
                                    new (){FormatCode=SECSEx.TypeToFormatCode(t.ERRTEXT!.GetType()),Message=t.ERRTEXT},
                                }
                            }).ToList()
                        }
                    }
                };
            }

            return base.Encoding();
        }
    }
}
