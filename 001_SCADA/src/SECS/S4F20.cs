/*
 * Maps one message body to typed fields and back. The byte constructor reads a nested list of
 * three items: a job id, a list of atomic ids, and an acknowledge pair made of a flag and an error
 * list. Encoding rebuilds the same tree from the properties, but only when no tree exists yet.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    public class S4F20 : BaseSxFx
    {
        public List<byte> TRJOBID { get; set; }

        public List<object> TRATOMICID { get; set; } = new List<object>();

        public bool TRACK { get; set; }

        public List<Error> ERRs { get; set; } = new List<Error>();

        public S4F20() { }

        public S4F20(List<byte> bytes) : base(bytes)
        {
            // Items are read at fixed positions, so a body with fewer items throws instead of
            // leaving fields at their defaults.
            TRJOBID = MessageBody.SubMessageBody[0].Message;
            TRATOMICID = MessageBody.SubMessageBody[1].SubMessageBody.Select(t =>
            {
                return t.Message;
            }).ToList();
            TRACK = MessageBody.SubMessageBody[2].SubMessageBody[0].Message;
            // Each error entry must hold at least two items, code first and text second; an empty
            // list yields no errors.
            ERRs = MessageBody.SubMessageBody[2].SubMessageBody[1].SubMessageBody.Select(t =>
            {
                return new Error() { ERRCODE = t.SubMessageBody[0].Message, ERRTEXT = t.SubMessageBody[1].Message };
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            // A decoded instance keeps its received tree, so property edits made after decoding
            // are not reflected when it is encoded again.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        SECSEx.ObjToMessage(TRJOBID),
                        new MessageBody(){ SubMessageBody = TRATOMICID.Select(t =>SECSEx.ObjToMessage(t)).ToList() },
                        new MessageBody()
                        {
                            SubMessageBody = new List<MessageBody>()
                            {
                                SECSEx.ObjToMessage(TRACK),
                                new MessageBody(){ SubMessageBody = ERRs.Select(t => new MessageBody()
                                    { SubMessageBody = new List<MessageBody>() { SECSEx.ObjToMessage(t.ERRCODE), SECSEx.ObjToMessage(t.ERRTEXT) } }).ToList() }
                            }
                        }
                    }
                };
            }
            return base.Encoding();
        }
    }
}
