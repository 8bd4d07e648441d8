// Stand-in for a Mitsubishi Q PLC behind a QJ71E71 module answering the MELSOFT (GX Works)
// connection, as the QJ71E71 driver frames it: batch read 0401 in word units and batch write
// 1402 of one 16-bit value per point. Not a real device: one value per device point; a read of a
// bit device (all but D, SD, W, SW, TN, SN, CN) packs 16 points to a word, the first in bit 0.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
    public class MelsoftStandIn : StandInServer
    {
        private static readonly byte[] WordDevices = { 0xA8, 0xA9, 0xB4, 0xB5, 0xC2, 0xC8, 0xC5 };
        private readonly Dictionary<string, int> memory = new Dictionary<string, int>();

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            if (received.Count < 23) return null;
            int len = received[21] | received[22] << 8;
            if (received.Count < 23 + len) return null;
            consumed = 23 + len;
            byte[] b = received.Skip(23).Take(len).ToArray();
            bool write = b[12] == 0x14;
            int at = write ? 22 : 18;
            byte dev = b[at];
            int addr = BitConverter.ToInt32(b, at + 2);
            var data = new List<byte>();
            Func<int, int> point = a => memory.TryGetValue(dev + ":" + a, out int v) ? v : 0;
            bool bits = !WordDevices.Contains(dev);
            if (write)
                for (int i = 0; at + 10 + i * 2 < b.Length; i++)
                    memory[dev + ":" + (addr + i)] = BitConverter.ToUInt16(b, at + 10 + i * 2);
            else
                for (int i = 0; i < BitConverter.ToInt16(b, at + 6); i++)
                {
                    int v = bits ? Enumerable.Range(0, 16).Sum(j => (point(addr + i * 16 + j) & 1) << j) : point(addr + i);
                    data.AddRange(BitConverter.GetBytes((ushort)v));
                }
            var reply = new byte[41].Concat(data).ToArray();
            reply[0] = 0xD1;
            reply[19] = (byte)(reply.Length - 21);
            reply[20] = (byte)((reply.Length - 21) >> 8);
            return reply;
        }
    }
}
