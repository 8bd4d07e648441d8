/*
 * Converts a message whose body is a list of entries, each a two-item list of STRID and a nested
 * list of FCNIDs, between raw bytes and RSSF objects. The base constructor parses the bytes, and
 * Encoding builds the tree only when MessageBody is still null.
 */
using System.Collections.Generic;
using System.Linq;

namespace SCADA.SECS
{
    public class S2F43 : BaseSxFx
    {
        public List<RSSF> RSSFs { get; set; } = new List<RSSF>();
        public S2F43()
        { }
        public S2F43(List<byte> bytes) : base(bytes)
        {
            // An entry whose inner list has two items becomes one RSSF whose FCNIDs hold two
            // bytes, each cast from an inner item's Message.
            RSSFs = MessageBody.SubMessageBody.Select(t => new RSSF 
            {
                STRID = t.SubMessageBody[0].Message,
                FCNIDs = t.SubMessageBody[1].SubMessageBody.Select(p => (byte)p.Message).ToList()
            }).ToList();
        }
        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    SubMessageBody = RSSFs.Select(t => new MessageBody
                    {
                        SubMessageBody = new List<MessageBody>
                        {
                            new MessageBody
                            {
                                FormatCode = t.STRID.GetType().TypeToFormatCode(),
                                Message = t.STRID,
                            },
                            new MessageBody
                            {
                               SubMessageBody = t.FCNIDs.Select(p => new MessageBody 
                               { 
                                    FormatCode = p.GetType().TypeToFormatCode(),
                                    Message = p,
                               }).ToList(),
                            }
                        }
                    }).ToList()
                };
            }
            
            return base.Encoding();
        }

        
    }
    public class RSSF
    {
        public byte STRID { get; set; }
        public List<byte> FCNIDs { get; set;
        }
    }
}
