/*
 * Carries one acknowledgement byte, TIAACK. Parsing takes the first byte of the body, and
 * Encoding, when no body exists, sends that byte as a one-byte Bin item.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace SCADA.SECS
{
    /// <summary>
    /// 裝載報告組定義附帶
    /// </summary>
    public class S2F24 : BaseSxFx
    {
        /// <summary>
        /// 接受ACK
        /// </summary>
        public Byte TIAACK { get; set; }

        public S2F24(List<byte> bytes) : base(bytes)
        {
            // An empty message has no first byte, so this indexing throws.
            this.TIAACK = this.MessageBody.Message[0];
        }

        public S2F24()
        {
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    FormatCode = SECSFormatCode.Bin,
                    Message = new List<byte> { this.TIAACK }
                };
            }
            return base.Encoding();
        }
    }
}
