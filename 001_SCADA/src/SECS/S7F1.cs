/*
 * Carries a program ID and a length as a two-item list. The list is parsed from received bytes or
 * built from the properties the first time the message is encoded.
 */
using System.Collections.Generic;
using System.Text;

namespace SCADA.SECS
{
    /// <summary>
    /// 送執行程式的長度等等資訊
    /// </summary>
    public class S7F1 : BaseSxFx
    {

        public dynamic PPID { get; set; }
        public dynamic LENGTH { get; set; }

        public S7F1()
        {

        }

        public S7F1(List<byte> bytes) : base(bytes)
        {
            this.PPID = this.MessageBody.SubMessageBody[0].Message;
            // The second item's value has to convert to int.
            this.LENGTH = (int)this.MessageBody.SubMessageBody[1].Message;
        }


        public override List<byte> Encoding()
        {
            // The body is built only once. A parsed or already encoded message keeps its body, so
            // later changes to PPID or LENGTH are not sent.
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody { SubMessageBody = new List<MessageBody>() };
                this.MessageBody.SubMessageBody.Add(SECSEx.ObjToMessage(PPID));
                this.MessageBody.SubMessageBody.Add(SECSEx.ObjToMessage(this.LENGTH));
            }
            return base.Encoding();
        }
    }
}
