/*
 * Extends the acknowledge layout with job identity. The body holds a job id, a job name, a
 * one-byte value, then a nested pair of acknowledge flag and error list. The constructor reads
 * these by fixed index, and Encoding writes them in the same order, building the tree only when
 * MessageBody is still null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    public class S4F23 : BaseSxFx
    {
        public List<byte> TRJOBID { get; set; }

        public string TRJOBNAME { get; set; }

        public byte TRJOBMS { get; set; }

        public bool TRACK { get; set; }

        public List<Error> ERRs { get; set; } = new List<Error>();

        public S4F23() { }

        public S4F23(List<byte> bytes) : base(bytes)
        {
            TRJOBID = MessageBody.SubMessageBody[0].Message;
            TRJOBNAME = MessageBody.SubMessageBody[1].Message;
            TRJOBMS = MessageBody.SubMessageBody[2].Message;
            // Index 3 is itself a list, with the flag at position 0 and the error list at position
            // 1, the same shape S4F20 uses for its third item.
            TRACK = MessageBody.SubMessageBody[3].SubMessageBody[0].Message;
            // Each error entry needs two items, code then text; an empty inner list leaves ERRs
            // empty.
            ERRs = MessageBody.SubMessageBody[3].SubMessageBody[1].SubMessageBody.Select(t =>
            {
                return new Error() { ERRCODE = t.SubMessageBody[0].Message, ERRTEXT = t.SubMessageBody[1].Message };
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            // Skipping the rebuild when a tree exists means a decoded message is re-encoded
            // exactly as received, not from its current properties.
            if (MessageBody == null)
            {
                MessageBody = new MessageBody()
                {
                    SubMessageBody = new List<MessageBody>()
                    {
                        SECSEx.ObjToMessage(TRJOBID),
                        SECSEx.ObjToMessage(TRJOBNAME),
                        SECSEx.ObjToMessage(TRJOBMS),
                        new MessageBody()
                        {
                            SubMessageBody = new List<MessageBody>()
                            {
                                SECSEx.ObjToMessage(TRACK),
                                new MessageBody()
                                {
                                    SubMessageBody = ERRs.Select(t => new MessageBody()
                                    { SubMessageBody = new List<MessageBody>() { SECSEx.ObjToMessage(t.ERRCODE), SECSEx.ObjToMessage(t.ERRTEXT) } }).ToList()
                                }
                            }
                        }
                    }
                };
            }
            return base.Encoding();
        }
    }
}
