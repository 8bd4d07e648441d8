// Stand-in for an Inovance AC800 controller on Modbus TCP, for its SM/SD system areas only: the
// custom function codes 0x64 (read SM bits, reply packed as for code 1), 0x65 (write SM), 0x66
// (read SD words, as code 3) and 0x67 (write SD), the writes laid out as code 16 (one word per
// point). Any other code gets exception 1. Not a device.
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
    public class Ac800StandIn : StandInServer
    {
        public readonly bool[] SM = new bool[8192];
        public readonly ushort[] SD = new ushort[8192];

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            if (received.Count < 6 || received.Count < 6 + (received[4] << 8 | received[5])) return null;
            consumed = 6 + (received[4] << 8 | received[5]);
            var b = received.Skip(6).Take(consumed - 6).ToList();
            int fc = b[1], addr = b[2] << 8 | b[3], n = b[4] << 8 | b[5];
            var pdu = new List<byte> { b[0], b[1] };
            if (fc == 0x64)
            {
                var bytes = new byte[(n + 7) / 8];
                for (int i = 0; i < n; i++) if (SM[addr + i]) bytes[i / 8] |= (byte)(1 << (i % 8));
                pdu.Add((byte)bytes.Length); pdu.AddRange(bytes);
            }
            else if (fc == 0x66)
            {
                pdu.Add((byte)(n * 2));
                for (int i = 0; i < n; i++) { pdu.Add((byte)(SD[addr + i] >> 8)); pdu.Add((byte)SD[addr + i]); }
            }
            else if (fc == 0x65 || fc == 0x67)
            {
                for (int i = 0; i < n; i++)
                {
                    var word = (ushort)(b[7 + i * 2] << 8 | b[8 + i * 2]);
                    if (fc == 0x65) SM[addr + i] = word != 0; else SD[addr + i] = word;
                }
                pdu.AddRange(b.Skip(2).Take(4));
            }
            else { pdu[1] |= 0x80; pdu.Add(1); }
            return received.Take(4).Concat(new[] { (byte)(pdu.Count >> 8), (byte)pdu.Count }).Concat(pdu).ToArray();
        }
    }
}
