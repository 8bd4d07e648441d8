/*
 * Carries one untyped item RAC. Parsing copies the body's Message, and Encoding, only when
 * MessageBody is null, builds a body whose format code comes from RAC's runtime type.
 */
using System.Collections.Generic;
using System.Text;
namespace SCADA.SECS
{
    /// <summary>
    /// 報警處理
    /// </summary>
    public class S2F20 : BaseSxFx
    {
        /// <summary>
        /// (未指明)
        /// </summary>
        public object RAC { get; set; }

        public S2F20(List<byte> bytes) : base(bytes)
        {
            this.RAC = this.MessageBody.Message;
        }

        public S2F20()
        {
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                // Set RAC before encoding, because calling GetType() on a null RAC throws
                // NullReferenceException.
                this.MessageBody = new MessageBody
                {
                    FormatCode = RAC.GetType().TypeToFormatCode(),
                    Message = this.RAC
                };
            }
            return base.Encoding();
        }
    }
}
