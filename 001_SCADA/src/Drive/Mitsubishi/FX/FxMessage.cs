/*
 * Decodes a Mitsubishi FX reply by its first byte. ACK means a write succeeded and nothing more is
 * done. STX means read data, which is accepted only when the last two characters match the
 * checksum from index 1; the body is then cut out by SubBody and decoded. A checksum mismatch or a
 * NAK sets ErrorMsg.
 */
using System.Collections.Generic;


namespace SCADA.Drive.Mitsubishi.FX
{
    internal class FxMessage : BaseMessage
    {
        public FxMessage(BaseProtocol Protocol, RegArea TagArea)
            : base(Protocol, TagArea) { }

        public override void Decoding(List<byte> ResponseMsg)
        {
            if (ResponseMsg[0] == (byte)ASCII.ACK)//写入成功
            {
                return;
            }

            if (ResponseMsg[0] == (byte)ASCII.STX)//读入成功
            {
                if (MessageStr.Substring(MessageStr.Length - 2) == MessageStr.CheckSum(1, MessageStr.Length - 2))
                {
                    this.DataBody = ResponseMsg.SubBody(ASCII.ETX, 1);
                    if (this.RegArea.AddressType == AddressType.MixHex)
                    {
                        // MixHex areas are decoded as words of the parent area. Each word is split
                        // into as many bits as AddressLayoutInt16's value, lowest bit first; with
                        // a value of 16, 0x0005 gives 1, 0, 1 and then thirteen zeros.
                        MsgExtersion.Decoding(this.DataBody, this.Protocol, this.RegArea.ParentRegArea).ForEach(//需要将数据翻转过来
                            t =>
                            {
                                for (int i = 0;
                            i < (ushort)AddressWidth.AddressLayoutInt16; i++)
                                {
                                    this.Data.Add(((t >> i) & 0x01));
                                }
                            });
                    }
                    else
                    {
                        this.Data = MsgExtersion.Decoding(this.DataBody, this.Protocol, this.RegArea);
                    }
                }
                else
                {
                    ErrorMsg = "Fx PLC 响应和校验错误";
                }
            }

            if (ResponseMsg[0] == (byte)ASCII.NAK)
            {
                ErrorMsg = "Fx PLC响应错误";
            }
        }

    }
}
