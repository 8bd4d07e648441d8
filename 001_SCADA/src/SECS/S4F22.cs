/*
 * Handles a two-item body, an acknowledge flag followed by a list of code/text error pairs, which
 * the byte constructor reads and Encoding writes back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SECS
{
    public class S4F22 : BaseSxFx
    {
        public bool TRACK { get; set; }

        public List<Error> ERRs { get; set; } = new List<Error>();

        public S4F22() { }

        public S4F22(List<byte> bytes) : base(bytes)
        {
            TRACK = MessageBody.SubMessageBody[0].Message;
            // An empty error list decodes to an empty ERRs, and each entry that is present needs
            // both its code and its text items.
            ERRs = MessageBody.SubMessageBody[1].SubMessageBody.Select(t =>
            {
                return new Error() { ERRCODE = t.SubMessageBody[0].Message, ERRTEXT = t.SubMessageBody[1].Message };
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            if (MessageBody == null)
            {
                // Errors are emitted in list order, each as a two-item list, so two errors give a
                // list of two pairs; the tree is only built while MessageBody is null.
                MessageBody = new MessageBody()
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
                };
            }
            return base.Encoding();
        }
    }
}
