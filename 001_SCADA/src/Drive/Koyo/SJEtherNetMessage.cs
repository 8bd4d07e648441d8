/*
 * Decodes a Koyo Ethernet reply by passing the whole byte list, with no header or checksum checks,
 * to MsgExtersion.Decoding for the register area.
 */
using System.Collections.Generic;

namespace SCADA.Drive.Koyo
{
    internal class SJEtherNetMessage : BaseMessage
    {
        public SJEtherNetMessage(BaseProtocol protocol, RegArea regArea)
            : base(protocol, regArea) { }

        /// <summary>
        /// 以太网驱动尚未编写,整段报文按区域解码
        /// </summary>
        public override void Decoding(List<byte> responseMsg)
        {
            Data = MsgExtersion.Decoding(responseMsg, Protocol, RegArea);
        }
    }
}
