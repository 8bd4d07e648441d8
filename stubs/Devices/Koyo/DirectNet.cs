// Stands in for a Koyo PLC answering DirectNET/CCM as a slave: EOT resets, "N" + (station+0x20)
// + ENQ is acknowledged, and a 17-byte header (SOH, station, '0' read / '8' write, data type,
// 4 hex address, 4 hex byte count, master, ETB, LRC) is answered with ACK, STX, the binary data,
// ETX and LRC. Data type '1' is word-addressed V memory, '2'/'3' byte-addressed input and
// output/relay memory; all of it lives in Memory, keyed by data type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class DirectNet : StandInServer
    {
        public readonly Dictionary<char, byte[]> Memory = new Dictionary<char, byte[]>();

        public byte[] Area(char type) => Memory.TryGetValue(type, out var m) ? m : Memory[type] = new byte[0x20000];

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 1;
            switch (received[0])
            {
                case 0x04: return new byte[0];
                case (byte)'N':
                    if (received.Count < 3) return null;
                    consumed = 3;
                    return new byte[] { (byte)'N', received[1], 0x06 };
                case 0x01:
                    if (received.Count < 17) return null;
                    consumed = 17;
                    var h = Encoding.ASCII.GetString(received.ToArray(), 0, 17);
                    char type = h[4];
                    int addr = Convert.ToInt32(h.Substring(5, 4), 16) - 1, n = Convert.ToInt32(h.Substring(9, 4), 16);
                    int at = type == '1' ? addr * 2 : addr;
                    var data = Area(type).Skip(at).Take(n).ToArray();
                    var reply = new List<byte> { 0x06, 0x02 };
                    reply.AddRange(data);
                    reply.Add(0x03);
                    reply.Add(data.Aggregate((byte)0, (x, b) => (byte)(x ^ b)));
                    return reply.ToArray();
                default: return new byte[0];
            }
        }
    }
}
