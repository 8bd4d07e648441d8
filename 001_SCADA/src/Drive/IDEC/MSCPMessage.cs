/*
 * Validates an IDEC reply step by step and records the first failure in ErrorMsg. The reply must
 * be non-empty, start with byte 6, pass the XOR checksum and carry a status byte of 48 before its
 * data is decoded.
 */
using System.Collections.Generic;

namespace SCADA.Drive.IDEC
{
    internal class MSCPMessage : BaseMessage
    {
        public MSCPMessage(BaseProtocol device, RegArea regArea) : base(device, regArea)
        {
        }

        public override void Decoding(List<byte> responseMsg)
        {
            if (responseMsg.Count > 0)
            {
                if (responseMsg[0] == 6)
                {
                    // The XOR is recomputed over the text before the last three characters and
                    // compared with the two characters just before the terminator.
                    if (MessageStr.CheckXOR(0, MessageStr.Length - 3) == MessageStr.Substring(MessageStr.Length - 3, 2))
                    {
                        if (responseMsg[3] == 48)
                        {
                            // The data starts at offset 4, just after the status byte, with Count
                            // - 3 as the bound.
                            DataBody = responseMsg.SubBody(4, responseMsg.Count - 3);
                            Data = MsgExtersion.Decoding(DataBody, Protocol, RegArea);
                        }
                        else
                        {
                            ErrorMsg = "响应状态错误";
                        }
                    }
                    else
                    {
                        ErrorMsg = "校验错误";
                    }
                }
                else
                {
                    ErrorMsg = "响应头不正确";
                }
            }
            else
            {
                ErrorMsg = "收到的数据为空";
            }
        }
    }
}
