/*
 * Maps a two-item list message to PTN and MID, reading them by position from the parsed body and
 * writing them back in the same order from Encoding.
 */
using System.Collections.Generic;
using System.Text;


namespace SCADA.SECS
{
    public class S3F13:BaseSxFx
    {
        public object? PTN { get; set; }
        public object? MID { get; set; }

        public S3F13()
        {
        }

        public S3F13(List<byte> bytes) : base(bytes)
        {
            PTN = MessageBody.SubMessageBody[0].Message;
            MID = MessageBody.SubMessageBody[1].Message;
        }

        /// <summary>
        /// PTN and MID must both be non-null here, since each item's format code comes from the
        /// runtime type of its value.
        /// </summary>
        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                MessageBody = new ()
                {
                    SubMessageBody = new List<MessageBody> {
                        new (){FormatCode = SECSEx.TypeToFormatCode(PTN!.GetType()),Message=PTN},
                        new (){FormatCode = SECSEx.TypeToFormatCode(MID!.GetType()),Message=MID},
                    }
                };
            }

            return base.Encoding();
        }
    }
}
