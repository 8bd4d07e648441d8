/*
 * Maps a three-item list message to PTN, MIDRA and MID and back. The bytes constructor reads the
 * items by position after the base constructor has run, and Encoding builds the same list only
 * when MessageBody is still null.
 */
using System.Collections.Generic;
using System.Text;


namespace SCADA.SECS
{
    public class S3F12:BaseSxFx
    {
        public object? PTN { get; set; }
        public byte MIDRA { get; set; }
        public object? MID { get; set; }

        public S3F12()
        {
        }

        public S3F12(List<byte> bytes) : base(bytes)
        {
            PTN = MessageBody.SubMessageBody[0].Message;
            // Only the first element of the second item's payload is kept, so MIDRA holds one byte
            // and is written back as a one-element binary item.
            MIDRA = MessageBody.SubMessageBody[1].Message[0];
            MID = MessageBody.SubMessageBody[2].Message;
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = new ()
                {
                    SubMessageBody = new List<MessageBody> {
                        new (){FormatCode = SECSEx.TypeToFormatCode(PTN!.GetType()),Message=PTN},
                        new (){FormatCode = SECSFormatCode.Bin,Message=new List<byte> {MIDRA }},
                        new (){FormatCode = SECSEx.TypeToFormatCode(MID!.GetType()),Message=MID}
                    }
                };
            }

            return base.Encoding();
        }
    }
}
