// Stand-in for a Mitsubishi Q PLC behind a QJ71E71 module answering the MELSOFT (GX Works)
// connection, as the QJ71E71 driver frames it: batch read 0401 and batch write 1402 of words.
// Not a real device: one word per device point.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
    public class MelsoftStandIn : StandInServer
    {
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
            if (write)
                for (int i = 0; at + 10 + i * 2 < b.Length; i++)
                    memory[dev + ":" + (addr + i)] = BitConverter.ToUInt16(b, at + 10 + i * 2);
            else
                for (int i = 0; i < BitConverter.ToInt16(b, at + 6); i++)
                {
                    memory.TryGetValue(dev + ":" + (addr + i), out int v);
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
