/*
 * Converts a body of link, index, command name and parameter list, read by fixed position in the
 * constructor and written in the same order by Encoding.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    public class S4F29 : BaseSxFx
    {
        /// <summary>
        /// Typed as object, so whatever the first item decodes to is kept as is and handed to
        /// ObjToMessage when encoding from properties.
        /// </summary>
        public object TRLINK { get; set; }

        public object MCINDEX { get; set; }

        public string HOCMDNAME { get; set; }

        public List<Parameter> Parameters { get; set; } = new List<Parameter>();

        public S4F29() { }

        public S4F29(List<byte> bytes) : base(bytes)
        {
            TRLINK = MessageBody.SubMessageBody[0].Message;
            MCINDEX = MessageBody.SubMessageBody[1].Message;
            HOCMDNAME = MessageBody.SubMessageBody[2].Message;
            // Index 3 holds the name/value pairs; each pair needs two items, and an empty list
            // gives no parameters.
            Parameters = MessageBody.SubMessageBody[3].SubMessageBody.Select(t =>
            {
                return new Parameter() { CPNAME = t.SubMessageBody[0].Message, CPVAL = t.SubMessageBody[1].Message };
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            // A decoded instance keeps its received tree, so edits to these properties after
            // decoding are not sent.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        SECSEx.ObjToMessage(TRLINK),
                        SECSEx.ObjToMessage(MCINDEX),
                        SECSEx.ObjToMessage(HOCMDNAME),
                        new MessageBody()
                        {
                            SubMessageBody = Parameters.Select(t => new MessageBody()
                            {
                                SubMessageBody = new List<MessageBody>(){ SECSEx.ObjToMessage(t.CPNAME), SECSEx.ObjToMessage(t.CPVAL)}
                            }).ToList()
                        }
                    }
                };
            }
            return base.Encoding();
        }
    }
}
