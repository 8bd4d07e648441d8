/*
 * Carries only a program ID, which is sent as a single item rather than inside a list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace SCADA.SECS
{
    [Description("Process Program Request (PPR) ")]
    public class S7F5 : BaseSxFx
    {

        public S7F5()
        {

        }

        public S7F5(List<byte> bytes) : base(bytes)
        {
            // The whole item value becomes PPID.
            PPID = MessageBody.Message;
        }

        /// <summary>
        /// 用來要求哪一個程式名稱
        /// </summary>
        public dynamic PPID { get; set; }



        public override List<byte> Encoding()
        {
            // PPID is wrapped only when no body exists yet, so a received request is sent again
            // unchanged.
            if (this.MessageBody == null)
            {
                this.MessageBody = SECSEx.ObjToMessage(this.PPID);
            }
            return base.Encoding();
        }
    }
}
