/*
 * Converts between a message body and a job id, a command name and a list of name/value
 * parameters, in that fixed order, with Encoding building the tree only when none exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    public class S4F21 : BaseSxFx
    {
        public List<byte> TRJOBID { get; set; }

        public string TRCMDNAME { get; set; }

        public List<Parameter> Parameters { get; set; } = new List<Parameter>();

        public S4F21() { }

        public S4F21(List<byte> bytes) : base(bytes)
        {
            TRJOBID = MessageBody.SubMessageBody[0].Message;
            TRCMDNAME = MessageBody.SubMessageBody[1].Message;
            // Each parameter entry is read as a two-item list, with the name at index 0 and the
            // value at index 1; for example, three pairs produce three Parameter objects.
            Parameters = MessageBody.SubMessageBody[2].SubMessageBody.Select(t =>
            {
                return new Parameter() { CPNAME = t.SubMessageBody[0].Message, CPVAL = t.SubMessageBody[1].Message};
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            // Once MessageBody is set, whether by decoding or by an earlier call, property changes
            // no longer affect the encoded output.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        SECSEx.ObjToMessage(TRJOBID),
                        SECSEx.ObjToMessage(TRCMDNAME),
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
