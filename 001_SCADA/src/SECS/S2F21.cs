/*
 * Carries one untyped remote command RCMD, copied from the parsed body's Message. Encoding builds
 * a body only when none exists, choosing the format code from RCMD's runtime type.
 */
using System.Collections.Generic;
using System.Text;
namespace SCADA.SECS
{
    /// <summary>
    /// 遠程控制
    /// </summary>
    public class S2F21 : BaseSxFx
    {
        /// <summary>
        /// 遠程命令
        /// </summary>
        public object RCMD { get; set; }

        public S2F21(List<byte> bytes) : base(bytes)
        {
            this.RCMD = this.MessageBody.Message;
        }

        public S2F21()
        {
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                // A null RCMD makes GetType() throw NullReferenceException, so set it before
                // encoding.
                this.MessageBody = new MessageBody
                {
                    FormatCode = RCMD.GetType().TypeToFormatCode(),
                    Message = this.RCMD
                };
            }
            return base.Encoding();
        }
    }
}
