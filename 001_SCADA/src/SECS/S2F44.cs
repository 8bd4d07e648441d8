/*
 * Handles a message whose body is a two-item list: a binary RSPACK byte, then a list of three-item
 * lists holding STRID, STRACK and a nested FCNIDs list. The byte constructor relies on the base to
 * parse MessageBody and then reads those items by position. Encoding rebuilds the same tree from
 * RSPACK and RSAs before the base serializes it.
 */
using System.Collections.Generic;
using System.Linq;

namespace SCADA.SECS
{
    public class S2F44 : BaseSxFx
    {
        public byte RSPACK { get; set; }
        public List<RSA> RSAs { get; set; } = new List<RSA>();
        public S2F44()
        { }
        public S2F44(List<byte> bytes) : base(bytes)
        {
            // RSPACK comes from the first byte of the first item's payload; the second item holds
            // one sub-list per RSA.
            this.RSPACK = this.MessageBody.SubMessageBody[0].Message[0];
            this.RSAs = this.MessageBody.SubMessageBody[1].SubMessageBody.Select(t => new RSA 
            { 
                STRID = t.SubMessageBody[0].Message,
                STRACK = t.SubMessageBody[1].Message,
                FCNIDs = t.SubMessageBody[2].SubMessageBody.Select(p => (byte)p.Message).ToList(),
            }).ToList();
        }
        public override List<byte> Encoding()
        {
            // Construction is skipped when a tree already exists, so edits to RSPACK or RSAs made
            // after parsing or after a first encode are not sent.
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>
                    {
                        new MessageBody
                        { 
                            FormatCode = SECSFormatCode.Bin,
                            Message = new List<byte>{ RSPACK},
                       },
                        new MessageBody
                        {
                            SubMessageBody = this.RSAs.Select(t => new MessageBody 
                            { 
                                SubMessageBody = new List<MessageBody> 
                                {
                                    new MessageBody
                                    {
                                        // STRID and STRACK are bytes, so they take whatever format
                                        // code TypeToFormatCode gives for byte, while RSPACK is
                                        // fixed to Bin.
                                        FormatCode = t.STRID.GetType().TypeToFormatCode(),
                                        Message = t.STRID,
                                    },
                                     new MessageBody
                                    {
                                        FormatCode = t.STRACK.GetType().TypeToFormatCode(),
                                        Message = t.STRACK,
                                    },
                                    new MessageBody
                                    {
                                        SubMessageBody = t.FCNIDs.Select(p => new MessageBody 
                                        {
                                            FormatCode = p.GetType().TypeToFormatCode(),
                                            Message =p,
                                        }).ToList(),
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
    public class RSA
    {
        public byte STRID { get; set; }
        public byte STRACK { get; set; }
        public List<byte> FCNIDs { get; set; } = new List<byte>();
    }
}
