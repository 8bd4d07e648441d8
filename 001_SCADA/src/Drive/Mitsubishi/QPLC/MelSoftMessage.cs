/*
 * Checks the reply held in MessageBody and, on success, decodes into Data the body that SubBody
 * cuts from responseMsg at 41, using the protocol and RegArea; any other outcome leaves a message
 * in ErrorMsg.
 */
using System;
using System.Collections.Generic;

namespace SCADA.Drive.Mitsubishi.QPLC
{
    public class MelSoftMessage:BaseMessage
    {
        public MelSoftMessage(BaseProtocol protocol, RegArea tagArea)
            :base(protocol,tagArea)
        {
        }

        public override void Decoding( List<byte> responseMsg)
        {
            try
            {
                if (MessageBody?.Count > 0)
                {
                    // Success needs 0xD1 in the first byte and bytes 39 and 40 summing to zero. A
                    // reply shorter than 41 bytes makes the indexer throw, and the catch below
                    // turns that into ErrorMsg.
                    if (MessageBody[0] == 0xD1 && MessageBody[39] + MessageBody[40] == 0x0)
                    {
                        DataBody = responseMsg.SubBody(41);
                        Data = DataBody.Decoding(Protocol, RegArea);
                    }
                    else
                    {
                        ErrorMsg = $"响应结果中有错误";
                    }
                }
                else
                {
                    ErrorMsg = $"数据长度小于0";
                }
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
                ScadaExtersion.PrintDebugLine(ex.Message);
            }
        }

    }
}
