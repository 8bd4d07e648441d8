// Stands in for a Siemens S7 PLC (S7-200 SMART, S7-300/400, S7-1200/1500) or an 840D sl NCK on
// ISO-on-TCP (RFC 1006, port 102): TPKT/COTP connection request, then S7 PDUs answered by
// S7Memory. Not a real device.
using System.Collections.Generic;

namespace StandIns
{
    public class S7CommDevice : StandInServer
    {
        public S7Memory Memory { get; } = new S7Memory();

        public S7CommDevice(int port = 0) : base(port) { }

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            if (received.Count < 7 || received.Count < (received[2] << 8 | received[3])) return null;
            byte[] f = received.GetRange(0, consumed = received[2] << 8 | received[3]).ToArray();
            var reply = new List<byte> { 0x03, 0x00, 0, 0 };
            if (f[5] == 0xE0)
            {
                // Connection confirm: destination reference = the request's source, class 0.
                reply.AddRange(new byte[] { 0x06, 0xD0, f[8], f[9], 0x00, 0x01, 0x00 });
            }
            else
            {
                reply.AddRange(new byte[] { 0x02, 0xF0, 0x80 });
                reply.AddRange(Memory.Process(f, 7));
            }
            reply[2] = (byte)(reply.Count >> 8);
            reply[3] = (byte)reply.Count;
            return reply.ToArray();
        }
    }
}
