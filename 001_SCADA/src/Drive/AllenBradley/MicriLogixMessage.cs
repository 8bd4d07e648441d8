/*
 * Decodes a controller reply. A reply of at least 37 bytes whose byte at offset 34 is zero has its
 * bytes from offset 37 onward decoded with this message's protocol and register area; any other
 * reply sets ErrorMsg.
 */
using System.Collections.Generic;
using SCADA.Drive.CIP;

namespace SCADA.Drive.AllenBradley
{
    internal class MicriLogixMessage : BaseMessage
    {

        public MicriLogixMessage(BaseProtocol protocol, RegArea regArea)
            : base(protocol, regArea)
        {

        }





        public override void Decoding(List<byte> responseMsg)
        {
            if (responseMsg.Count >= 37)
            {
                if (responseMsg[34] == 0) //0000 0000 发送成功 
                {
                    DataBody = MsgExtersion.SubBody(responseMsg, 37, int.MaxValue);
                    Data = MsgExtersion.Decoding(DataBody, Protocol, RegArea);
                }
                else
                {
                    this.ErrorMsg = $"{GetType()}操作失败";
                }
            }
            else
            {
                this.ErrorMsg = $"{GetType()} 消息主体长度不能小于37个字节";
            }
        }
    }
}
