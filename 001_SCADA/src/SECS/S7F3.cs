/*
 * Carries a program ID and a program body as a two-item list. The list is read from received bytes
 * or built from PPID and PPIBODY the first time the message is encoded.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("Process Program Send (PPS) ")]
    public class S7F3 : BaseSxFx
    {

        public S7F3()
        {

        }

        public S7F3(List<byte> bytes) : base(bytes)
        {
            // Expects a list body with at least two items: the first is the ID and the second is
            // the program.
            this.PPID = this.MessageBody.SubMessageBody[0].Message;
            this.PPIBODY = this.MessageBody.SubMessageBody[1].Message;
        }

        public dynamic PPID { get; set; }

        public dynamic PPIBODY { get; set; }


        public override List<byte> Encoding()
        {
            // Once a body exists, whether from parsing or from an earlier call, PPID and PPIBODY
            // are no longer read.
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody { SubMessageBody = new List<MessageBody>() };
                this.MessageBody.SubMessageBody.Add(SECSEx.ObjToMessage(this.PPID));
                this.MessageBody.SubMessageBody.Add(SECSEx.ObjToMessage(this.PPIBODY));
            }
            return base.Encoding();
        }
    }
}
