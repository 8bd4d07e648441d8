/*
 * Carries a single grant status byte, read from a received body or written through
 * SECSEx.ObjToMessage.
 */
using System.Collections.Generic;
using System.Text;

namespace SCADA.SECS
{
    /// <summary>
    /// 送允許S7F1的狀態
    /// </summary>
    public class S7F2 : BaseSxFx
    {
        public GrantStatus PPGNT { get; set; }

        public S7F2()
        {

        }

        public S7F2(List<byte> bytes) : base(bytes)
        {
            // The body's Message has to be a List<byte>, and its first byte is cast to
            // GrantStatus.
            this.PPGNT = (GrantStatus)((List<byte>)this.MessageBody.Message)[0];
        }


        public override List<byte> Encoding()
        {
            // The body is built only while MessageBody is null, so a received status is sent again
            // as it was parsed.
            if (this.MessageBody == null)
            {
                this.MessageBody = SECSEx.ObjToMessage(new List<byte> { (byte)this.PPGNT });
            }
            return base.Encoding();
        }
    }
}
