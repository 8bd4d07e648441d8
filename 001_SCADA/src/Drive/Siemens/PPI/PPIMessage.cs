/*
 * Checks a PPI reply frame and extracts its data. It checks the 0x68 start byte, then the sum over
 * bytes from index 5 up to the checksum byte, then the operation code at byte 19.
 */
using System.Collections.Generic;
using System.Linq;

namespace SCADA.Drive.Siemens.PPI
{
    internal class PPIMessage : BaseMessage
    {
        public PPIMessage(BaseProtocol Protocol, RegArea TagArea) : base(Protocol, TagArea)
        {
        }

        public override void Decoding(List<byte> ResponseMsg)
        {
            if (ResponseMsg[0] != 0x68)
            {
                ErrorMsg = GetType().Name + " 响应的协议头不正确";
                return;
            }

            if (ResponseMsg[ResponseMsg.Count - 2] != ScadaExtersion.CheckSum(ResponseMsg, 5, ResponseMsg.Count - 2))
            {
                ErrorMsg = GetType().Name + " 和校验错误";
                return;
            }

            // 0x04 is the read code that S7Cmd puts in its frame, and the data runs from byte 25
            // to just before the checksum. 0x05, the write code, is accepted without data.
            if (ResponseMsg[19] == 0x04)
            {
                DataBody = MsgExtersion.SubBody(ResponseMsg, 25, ResponseMsg.Count - 2);
                if (DataBody.Any())
                {
                    Data = S7200Helper.MsgDecoding(this, DataBody);
                }
                else
                {
                    ErrorMsg = "读取命令收到的数据区长度为零";
                }
            }
            else if (ResponseMsg[19] != 0x05)
            {
                ErrorMsg = GetType().Name + " 响应中没有解析到有效的操作码";
            }
        }
    }
}
