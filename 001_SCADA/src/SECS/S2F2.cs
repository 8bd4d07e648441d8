using System;
using System.Collections.Generic;
using System.Text;
namespace SCADA.SECS
{
    /// <summary>
    /// PP Load Inquire 或 PP Send Acknowledge
    /// </summary>
    public class S2F2 : BaseSxFx
    {
        /// <summary>
        /// 同意 ACK
        /// <para>0：允許</para>
        /// <para>1：不允許,沒有空間</para>
        /// <para>2：PP-ID已經有相同的配方存在(收到S7F4後做的)</para>
        /// <para>3：配方太長(設備可以下一個最大配方長度)</para>
        /// <para>4：PP_ID和_Recipe擋頭檔記錄的不相同</para>
        /// <para>5：PP_ID後面被零占用</para>
        /// </summary>
        public Byte GRANT { get; set; }

        public S2F2(List<byte> bytes) : base(bytes)
        {
            this.GRANT = this.MessageBody.Message[0];
        }

        public S2F2()
        {
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = this.GRANT.ByteToBinMessage();
            }
            return base.Encoding();
        }
    }
}
