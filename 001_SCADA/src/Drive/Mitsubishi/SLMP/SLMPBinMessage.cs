/*
 * Checks a binary reply held in MessageBody and decodes the body of ResponseMsg from byte 11 into
 * Data. For dotted bit areas it unpacks each word into single bits. Failures end up in ErrorMsg.
 */
using System;
using System.Collections.Generic;
using static System.String;

namespace SCADA.Drive.Mitsubishi.SLMP
{
    internal class SLMPBinMessage : BaseMessage
    {
        public SLMPBinMessage(BaseProtocol Protocol, RegArea TagArea)
            : base(Protocol, TagArea)
        {
        }

        public override void Decoding(List<byte> ResponseMsg)
        {
            try
            {
                if (MessageBody?.Count > 0)
                {
                    // Success needs 0xD0 in the first byte and bytes 9 and 10 summing to zero. A
                    // reply shorter than 11 bytes throws and is caught below.
                    if (MessageBody[0] == 0xD0 && MessageBody[9] + MessageBody[10] == 0x0)
                    {
                        DataBody = MsgExtersion.SubBody(ResponseMsg, 11);
                        if (RegArea.AddressType == AddressType.MixHex)
                        {
                            // Dotted areas are decoded as words of the parent area, then split
                            // into bits.
                            MsgExtersion.Decoding(DataBody, Protocol,RegArea.ParentRegArea).ForEach(t =>
                            {
                                for (var i = 0; i < 16; i++)
                                {
                                    // Each word adds 16 entries, lowest bit first: 0x0005 adds 1,
                                    // 0, 1 and then thirteen zeros.
                                    Data.Add((t >> i) & 0b1);
                                }
                            });
                        }
                        else
                        {
                            Data = MsgExtersion.Decoding(DataBody, Protocol,RegArea);
                        }
                    }
                    else
                    {
                        ErrorMsg = $"{GetType()}响应结果中有错误";
                    }
                }
                else
                {
                    ErrorMsg = $"{GetType()}数据长度小于0";
                }
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
                ScadaExtersion.Print(ex);
            }
        }

    }
}
