/*
 * Decodes a Koyo CCM reply. ACK followed by STX has everything from the third byte on turned into
 * Data for the area, and ACK without STX is accepted with no data. Any other start sets ErrorMsg.
 */
using System;
using System.Collections.Generic;


namespace SCADA.Drive.Koyo
{
    internal class CCMMessage : BaseMessage
    {
        public CCMMessage(BaseProtocol protocol, RegArea tagArea)
            : base(protocol, tagArea) { }

        public override void Decoding(List<byte> ResponseMsg)
        {
            // If the reply is too short, the indexing throws and the catch turns this into
            // ErrorMsg.
            try
            {
                if (ResponseMsg[0] == (byte)ASCII.ACK)
                {
                    if (ResponseMsg[1] == (byte)ASCII.STX)
                    {
                        this.DataBody = ResponseMsg.SubBody(2, ResponseMsg.Count - 2);//二进制数据中可能含有ETX,按位置截取
                        this.Data = MsgExtersion.Decoding(this.DataBody, this.Protocol, this.RegArea);
                    }
                    return;
                }
                this.ErrorMsg = this.GetType().Name + "消息的头部不正确";

            }
            catch (System.Exception ex)
            {
                ex.Print();
                ErrorMsg = this.GetType().Name + " " + ex.Message;
            }
        }
    }
}
