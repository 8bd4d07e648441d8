// Stand-in for a Mitsubishi PLC (iQ-R/iQ-F/Q/L) answering SLMP / MC protocol 3E frames, binary
// and ASCII: batch read 0401 and batch write 1401, subcommand 0000 (words) or 0001 (bits).
// Not a real device: one value per device point. X, Y, B, W, SB, SW, DX, DY, ZR count in hex.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class SlmpStandIn : StandInServer
    {
        private readonly Dictionary<string, int> memory = new Dictionary<string, int>();
        private static readonly string[] HexDevices = { "X", "Y", "B", "W", "SB", "SW", "DX", "DY", "ZR" };

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            bool ascii = received[0] == '5';
            int head = ascii ? 18 : 9;
            if (received.Count < head) return null;
            string s = Encoding.ASCII.GetString(received.ToArray());
            int len = ascii ? Convert.ToInt32(s.Substring(14, 4), 16) : received[7] | received[8] << 8;
            if (received.Count < head + len) return null;
            consumed = head + len;
            byte[] f = received.ToArray();
            bool write, bits;
            string dev;
            int addr, count, data;
            // In both forms any command but 1401 is served here as a batch read, where SLMP
            // returns an error end code.
            if (ascii)
            {
                write = s.Substring(22, 4) == "1401";
                bits = s.Substring(26, 4) == "0001";
                dev = s.Substring(30, 2).TrimEnd('*');
                addr = Convert.ToInt32(s.Substring(32, 6), HexDevices.Contains(dev) ? 16 : 10);
                count = Convert.ToInt32(s.Substring(38, 4), 16);
                data = 42;
            }
            else
            {
                write = f[12] == 0x14;
                bits = f[13] == 0x01;
                dev = f[18].ToString("X2");
                addr = f[15] | f[16] << 8 | f[17] << 16;
                count = f[19] | f[20] << 8;
                data = 21;
            }
            var reply = new List<byte>();
            for (int i = 0; i < count; i++)
            {
                string key = dev + (addr + i);
                if (write)
                    memory[key] = ascii ? Convert.ToInt32(s.Substring(data + i * (bits ? 1 : 4), bits ? 1 : 4), 16)
                                : bits ? f[data + i / 2] >> (i % 2 == 0 ? 4 : 0) & 1 : f[data + i * 2] | f[data + i * 2 + 1] << 8;
                else
                {
                    memory.TryGetValue(key, out int v);
                    if (ascii) reply.AddRange(Encoding.ASCII.GetBytes(v.ToString(bits ? "X1" : "X4")));
                    else if (!bits) reply.AddRange(new[] { (byte)v, (byte)(v >> 8) });
                    else if (i % 2 == 0) reply.Add((byte)(v << 4));
                    else reply[reply.Count - 1] |= (byte)v;
                }
            }
            // The reply fixes network 00, PC FF, module 03FF, station 00 and end code 0000,
            // instead of echoing the request's routing fields as SLMP does.
            if (ascii)
                return Encoding.ASCII.GetBytes("D00000FF03FF00" + (reply.Count + 4).ToString("X4") + "0000").Concat(reply).ToArray();
            int n = reply.Count + 2;
            return new byte[] { 0xD0, 0, 0, 0xFF, 0xFF, 0x03, 0, (byte)n, (byte)(n >> 8), 0, 0 }.Concat(reply).ToArray();
        }
    }
}
