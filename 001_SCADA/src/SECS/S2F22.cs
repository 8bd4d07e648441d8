/*
 * Carries one untyped acknowledgement CMDA, taken from the parsed body's Message. When MessageBody
 * is null, Encoding wraps CMDA with a format code derived from its runtime type.
 */
using System.Collections.Generic;
using System.Text;
namespace SCADA.SECS
{
    /// <summary>
    /// 遠程控制確認
    /// </summary>
    public class S2F22 : BaseSxFx
    {
        /// <summary>
        /// 遠程命令確認
        /// </summary>
        public object CMDA { get; set; }

        public S2F22(List<byte> bytes) : base(bytes)
        {
            this.CMDA = this.MessageBody.Message;
        }

        public S2F22()
        {
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                // CMDA must be non-null here, because GetType() on null throws
                // NullReferenceException. An existing body skips this step.
                this.MessageBody = new MessageBody
                {
                    FormatCode = CMDA.GetType().TypeToFormatCode(),
                    Message = this.CMDA
                };
            }
            return base.Encoding();
        }
    }
}
