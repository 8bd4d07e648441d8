/*
 * Holds a single item RIC, taken as is from the parsed body's Message. Encoding wraps RIC through
 * ObjToMessage only when no MessageBody exists yet, so edits made after parsing are not sent.
 */
using System.Collections.Generic;
using System.Text;
namespace SCADA.SECS
{
    /// <summary>
    /// 配方操作
    /// </summary>
    public class S2F19 : BaseSxFx
    {
        /// <summary>
        /// 配方
        /// </summary>
        public object RIC { get; set; }

        public S2F19(List<byte> bytes) : base(bytes)
        {
            this.RIC = this.MessageBody.Message;
        }

        public S2F19()
        {
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = this.RIC.ObjToMessage();
            }
            return base.Encoding();
        }
    }
}
