/*
 * Decodes a serial text reply. An STX reply has its checksum and station number checked before its
 * data is decoded, a NAK reply becomes an error and empty input is reported as an empty message.
 */
using System.Collections.Generic;

namespace SCADA.Drive.Mitsubishi.MC
{
    internal class MCMessage : BaseMessage
    {
        public MCMessage(BaseProtocol Protocol, RegArea TagArea) : base(Protocol, TagArea)
        {
        }

        public override void Decoding(List<byte> responseMsg)
        {
            if (responseMsg?.Count > 0)
            {
                if (responseMsg[0] == (byte)ASCII.STX)
                {
                    string str = this.MessageStr.Substring(1, 2);
                    // The protocol must be an MCF1 or a subclass, or the cast throws
                    // InvalidCastException.
                    MCF1 mC = (MCF1)this.Protocol;
                    // The trailer is 3 characters (ETX plus two checksum digits) when MCType's
                    // value is 1, otherwise 5; for a 20-character reply the checksum is then read
                    // at 18-19 or 16-17.
                    int msgLen = 1 + ((int)mC.MCType == 1 ? 2 : 4);
                    if (mC.IsIncluedCheckSum && this.MessageStr.CheckSum(1, this.MessageStr.Length - msgLen) != this.MessageStr.Substring(this.MessageStr.Length - msgLen + 1, 2))
                    {
                        this.ErrorMsg = $"{this.GetType()} 和校验错误";
                        return;
                    }

                    if (str != this.Protocol.DeviceAddress.ToString("X2"))
                    {
                        this.ErrorMsg = $"{this.GetType()} 消息中设备地址不正确";
                        return;
                    }
                    // SubBody gets ETX and offset 5, which lies past STX, the two station digits
                    // and two more characters.
                    this.DataBody = MsgExtersion.SubBody(responseMsg, ASCII.ETX, 5);
                    this.Data = MsgExtersion.Decoding(this.DataBody, this.Protocol, this.RegArea);
                }
                else if (responseMsg[0] == (byte)ASCII.NAK)
                {
                    this.ErrorMsg = $"{this.GetType()} 返回错误,PLC拒绝接收数据";
                }
            }
            else
            {
                this.ErrorMsg = $"{this.GetType()} 返回的消息为空";
            }
        }
    }
}
