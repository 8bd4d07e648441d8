/*
 * Maps a five-item list to DATAID, CARRIERACTION, CARRIERSPEC, PTN and a nested list of
 * CarrierAttr pairs. The bytes constructor reads items by position and turns each pair list into a
 * CarrierAttr. Encoding rebuilds that same shape from the properties, but only when MessageBody is
 * still null, so a parsed message keeps its original body.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace SCADA.SECS
{
    public class S3F17:BaseSxFx
    {
        public object? DATAID { get; set; }
        public string? CARRIERACTION { get; set; }
        public string? CARRIERSPEC { get; set; }
        public object? PTN { get; set; }
        public List<CarrierAttr> CarrierAttrs { get; set; }=new ();
        public S3F17()
        {
        }

        public S3F17(List<byte> bytes) : base(bytes)
        {
            DATAID = MessageBody.SubMessageBody[0].Message;
            CARRIERACTION = MessageBody.SubMessageBody[1].Message;
            CARRIERSPEC = MessageBody.SubMessageBody[2].Message;
            PTN = MessageBody.SubMessageBody[3].Message;
            // Each entry of the fifth item must itself be a list whose first two children are
            // CATTRID and CATTRDATA; an empty fifth list yields an empty CarrierAttrs.
            CarrierAttrs = MessageBody.SubMessageBody[4].SubMessageBody.Select(t => new CarrierAttr
            {
                CATTRID= t.SubMessageBody[0].Message,
                CATTRDATA = t.SubMessageBody[1].Message,
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // DATAID, CARRIERACTION, CARRIERSPEC, PTN and every attribute's CATTRID and
                // CATTRDATA must be non-null, because each format code comes from the value's
                // runtime type.
                MessageBody = new()
                {
                    SubMessageBody = new List<MessageBody>{

                        new (){FormatCode = SECSEx.TypeToFormatCode(DATAID!.GetType()),Message=DATAID},
                        new (){FormatCode = SECSEx.TypeToFormatCode(CARRIERACTION!.GetType()),Message=CARRIERACTION},
                        new (){FormatCode = SECSEx.TypeToFormatCode(CARRIERSPEC!.GetType()),Message=CARRIERSPEC},
                        new (){FormatCode = SECSEx.TypeToFormatCode(PTN!.GetType()),Message=PTN},
                        new (){
                            SubMessageBody=CarrierAttrs.Select(t=>new MessageBody
                            {
                                SubMessageBody=new ()
                                {
                                    new (){FormatCode=SECSEx.TypeToFormatCode(t.CATTRID!.GetType()),Message=t.CATTRID},
                                    new (){FormatCode=SECSEx.TypeToFormatCode(t.CATTRDATA!.GetType()),Message=t.CATTRDATA}
                                }
                            }).ToList()
                        },
                    }
                };
            }
            return base.Encoding();
        }

    }

    /// <summary>
    /// One attribute pair from the fifth item of the message; CATTRID is typed as a string while
    /// CATTRDATA may hold any value.
    /// </summary>
    public class CarrierAttr
    {
        public string? CATTRID { get; set; }
        public object? CATTRDATA { get; set; }
    }
}
