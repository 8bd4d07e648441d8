/*
 * Carries a raw byte payload, ABS. Parsing stores the body's Message as a byte list, and Encoding,
 * only when no body exists, sends ABS as a single Bin item.
 */
using System.Collections.Generic;
using System.Text;
namespace SCADA.SECS
{
    /// <summary>
    /// 偏移量取得
    /// </summary>
    public class S2F25 : BaseSxFx
    {
        /// <summary>
        /// 資料異常
        /// </summary>
        public List<byte> ABS { get; set; }

        public S2F25(List<byte> bytes) : base(bytes)
        {
            this.ABS = this.MessageBody.Message;
        }

        public S2F25()
        {
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                // ABS is placed directly as the message list rather than copied into a new list.
                this.MessageBody = new MessageBody
                {
                    FormatCode = SECSFormatCode.Bin,
                    Message = this.ABS
                };
            }
            return base.Encoding();
        }
    }
}
