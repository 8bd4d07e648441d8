/*
 * Carries a command request with a four-item list body: DATAID, OBJSPEC, RCMD and a list of
 * name/value pairs. The byte constructor reads these by position from the MessageBody the base has
 * parsed. Encoding builds the same four-item tree from the properties only if MessageBody is still
 * null, then lets the base serialize it.
 */
using System.Collections.Generic;
using System.Linq;

namespace SCADA.SECS
{
    public class S2F49 : BaseSxFx
    {
        public object DATAID { get; set; }
        public string OBJSPEC { get; set; }
        public string RCMD { get; set; }
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
        public S2F49()
        { }
        public S2F49(List<byte> bytes) : base(bytes)
        {
            // DATAID is declared as object and keeps whatever the first item's Message holds.
            this.DATAID = this.MessageBody.SubMessageBody[0].Message;
            this.OBJSPEC = this.MessageBody.SubMessageBody[1].Message;
            this.RCMD = this.MessageBody.SubMessageBody[2].Message;
            this.Parameters = MessageBody.SubMessageBody[3].SubMessageBody.Select(t => new Parameter 
            { 
                CPNAME = t.SubMessageBody[0].Message,
                CPVAL = t.SubMessageBody[1].Message
            }).ToList();
        }
        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                // Every scalar here gets its format code from its runtime type through GetType. So
                // DATAID, OBJSPEC, RCMD and each CPNAME and CPVAL must be non-null, or Encoding
                // throws.
                this.MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody> 
                    {
                        new MessageBody
                        {
                            FormatCode = DATAID.GetType().TypeToFormatCode(),
                            Message = DATAID
                        },
                        new MessageBody
                        {
                            FormatCode = OBJSPEC.GetType().TypeToFormatCode(),
                            Message = OBJSPEC,
                        },
                        new MessageBody
                        {
                            FormatCode = RCMD.GetType().TypeToFormatCode(),
                            Message = RCMD,
                        },
                        new MessageBody
                        {
                            SubMessageBody = Parameters.Select(t => new MessageBody 
                            { 
                                SubMessageBody = new List<MessageBody>
                                {
                                    new MessageBody
                                    {
                                        FormatCode = t.CPNAME.GetType().TypeToFormatCode(),
                                        Message = t.CPNAME,
                                    },
                                    new MessageBody
                                    {
                                        FormatCode = t.CPVAL.GetType().TypeToFormatCode(),
                                        Message = t.CPVAL,
                                    },

                                }
                            }).ToList(),
                        }
                        
                    },
                };
            }
            
            return base.Encoding();
        }
    }
}
