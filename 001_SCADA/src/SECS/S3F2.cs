/*
 * Maps a reply holding an MF byte and a list of MSD entries, each with LOC, QUA and MID. The bytes
 * constructor appends parsed entries to the MSD list; Encoding, when no body exists yet, builds
 * the body in two steps, the binary MF item first and then the entry list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace SCADA.SECS
{
    public class S3F2:BaseSxFx
    {
       public byte MF { get; set; }
        public List<MSD> MSD { get; set; }=new List<MSD>();

        public S3F2()
        {
        }

        public S3F2(List<byte> bytes) : base(bytes)
        {
            // MF keeps only the first element of the first item's payload.
            MF = MessageBody.SubMessageBody[0].Message[0];
            // Entries are appended to the list created by the property initializer, so the parsed
            // order is kept.
            MessageBody.SubMessageBody[1].SubMessageBody.ForEach(t =>
            {
                MSD.Add(new MSD
                {
                    LOC = t.SubMessageBody[0].Message,
                    QUA = t.SubMessageBody[1].Message,
                    MID = t.SubMessageBody[2].Message,
                });
            });
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // The constructor reads MF at index 0 and the entry list at index 1, so the items
                // must be added in this order; LOC, QUA and MID of each entry must be non-null for
                // their format codes.
                MessageBody=new () { SubMessageBody=new ()};

                MessageBody.SubMessageBody.Add(new ()
                {
                    FormatCode = SECSFormatCode.Bin,
                    Message = new List<byte> { MF }
                }) ;

                MessageBody.SubMessageBody.Add(new()
                {
                    SubMessageBody = this.MSD.Select(t => new MessageBody
                    {
                        SubMessageBody = new List<MessageBody> { 
                            new (){FormatCode=SECSEx.TypeToFormatCode(t.LOC!.GetType()),Message=t.LOC},
                            new (){FormatCode=SECSEx.TypeToFormatCode(t.QUA!.GetType()),Message=t.QUA},
                            new (){FormatCode=SECSEx.TypeToFormatCode(t.MID!.GetType()),Message=t.MID}
                        }
                    }).ToList()
                });
            }

            return base.Encoding();
        }
    }
    public class MSD
    {
        public object? LOC { get; set; }
        public object? QUA { get; set; }
        public object? MID { get; set; }
    }
}
