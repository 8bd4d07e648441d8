/*
 * Carries a byte list of selected status IDs: the byte-list constructor copies the body the base
 * class parsed into SPD, and Encoding builds a body from SPD before the base class serializes it.
 */
using System.Collections.Generic;

namespace SCADA.SECS
{
    /// <summary>
    /// 选择设备状态请求(设备状态ID)
    /// </summary>
    public class S2F3 : BaseSxFx
    {
        /// <summary>
        /// 选择设备状态ID
        /// </summary>
        public List<byte> SPD { get; set; }
        /// <summary>
        /// 空构造函数
        /// </summary>
        public S2F3() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F3(List<byte> bytes) : base(bytes)
        {
            SPD = MessageBody.Message;
        }

        public override List<byte> Encoding()
        {
            // A body that was already parsed or built is reused, so changing SPD afterwards does
            // not change the encoded bytes. When no body exists, SPD must be non-null because
            // GetType is called on it.
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    FormatCode = SECSEx.TypeToFormatCode(SPD.GetType()),
                    Message = SPD,
                };
            }
            return base.Encoding();
        }
    }
}
