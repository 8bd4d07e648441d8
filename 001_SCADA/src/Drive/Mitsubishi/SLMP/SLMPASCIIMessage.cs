/*
 * Decodes an ASCII SLMP response. It requires the text to start with D and the four hex characters
 * at offset 18 to be zero, then decodes the data from offset 22 using the parent area's format.
 * For MixHex areas it spreads each word into 16 bit values, which is the layout
 * BaseMitsubishi.LoadRegs indexes. Every failure is reported through ErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.Drive.Mitsubishi.SLMP
{
    internal class SLMPASCIIMessage : BaseMessage
    {
        public SLMPASCIIMessage(BaseProtocol Protocol, RegArea TagArea) : base(Protocol, TagArea)
        {
        }

        public override void Decoding(List<byte> ResponseMsg)
        {
            try
            {
                if (MessageBody?.Count > 0)
                {
                    if (MessageStr[0] == 'D' && Convert.ToInt32(MessageStr.Substring(18, 4), 16) == 0)
                    {
                        DataBody = MsgExtersion.SubBody(ResponseMsg, 22, int.MaxValue);
                        Data = MsgExtersion.Decoding(DataBody, Protocol, RegArea.ParentRegArea);
                        // Bits are emitted least significant first, so the word 5 becomes 1, 0, 1,
                        // then thirteen zeros.
                        if (RegArea.AddressType == AddressType.MixHex)
                            Data = Data.SelectMany(t => Enumerable.Range(0, 16).Select(i => (t >> i) & 0b1)).ToList();
                    }
                    else
                        ErrorMsg = $"{GetType()}响应结果中有错误";
                }
                else
                    ErrorMsg = $"{GetType()}数据长度小于0";
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
                ex.Print();
            }
        }
    }
}
