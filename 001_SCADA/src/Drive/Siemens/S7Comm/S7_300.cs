/*
 * Connects to S7-300/400 controllers through the S7_1200 driver, changing only the lowest allowed
 * device address and the connection parameters used in the handshake.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SCADA.Attr;
using SCADA.Comm;

namespace SCADA.Drive.Siemens.S7Comm
{
    [Company("西门子(Siemens)")]
    [DisplayName("西门子S7-300/400")]
    [Description("此协议支持西门子S7-300/400  系列PLC 以太网默认端口102")]
    [DefaultCommWay(typeof(TcpComm), Port = 102)]
    public class S7_300 : S7_1200
    {
        public S7_300(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        public S7_300(IComm commWay, int id) : base(commWay, id)
        {
            // Addresses below 2 are raised to 2.
            if (id < 2)
            {
                DeviceAddress = 2;
            }
        }

        protected override bool Handshake()
        {
            // The second destination byte carries the device address.
            return Handshake(new List<byte> { 0x4B, 0x54 }, new List<byte> { 0x03, (byte)DeviceAddress });
        }
    }
}
