// Stands in for a Yaskawa MP-series controller answering Extended MEMOBUS over TCP (218 header of
// 12 bytes, then MFC 0x43 with SFC 0x49/0x4B register read/write and 0x41/0x4F bit read/write).
// Register types G/I/M/O/S each hold 65536 words; bit n of a type is bit n%16 of word n/16.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
    public class ExtendedMemobus : StandInServer
    {
        public readonly Dictionary<byte, ushort[]> Words = new Dictionary<byte, ushort[]>();

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            if (received.Count < 12) return null;
            int total = received[6] | received[7] << 8;
            if (received.Count < total) return null;
            consumed = total;
            var q = received.Take(total).ToArray();
            byte sfc = q[15], type = q[18];
            int addr = BitConverter.ToInt32(q, 20);
            if (!Words.TryGetValue(type, out var mem)) Words[type] = mem = new ushort[65536];
            var body = new List<byte> { 0x43, sfc, q[16], 0, type, 0 };
            switch (sfc)
            {
                case 0x49: // read registers
                    int n = BitConverter.ToUInt16(q, 24);
                    body.AddRange(BitConverter.GetBytes((ushort)n));
                    for (int i = 0; i < n; i++) body.AddRange(BitConverter.GetBytes(mem[addr + i]));
                    break;
                case 0x4B: // write registers
                    for (int i = 0; i < BitConverter.ToUInt16(q, 24); i++) mem[addr + i] = BitConverter.ToUInt16(q, 26 + i * 2);
                    break;
                case 0x41: // read bits, packed low bit first
                    int bits = BitConverter.ToInt32(q, 24);
                    var packed = new byte[(bits + 7) / 8];
                    for (int i = 0; i < bits; i++)
                        if ((mem[(addr + i) / 16] >> ((addr + i) % 16) & 1) == 1) packed[i / 8] |= (byte)(1 << i % 8);
                    body.AddRange(packed);
                    break;
                case 0x4F: // write bits
                    for (int i = 0; i < BitConverter.ToInt32(q, 24); i++)
                    {
                        int a = addr + i;
                        bool on = (q[28 + i / 8] >> i % 8 & 1) == 1;
                        mem[a / 16] = (ushort)(on ? mem[a / 16] | 1 << a % 16 : mem[a / 16] & ~(1 << a % 16));
                    }
                    break;
            }
            body.InsertRange(0, BitConverter.GetBytes((ushort)body.Count));
            var reply = q.Take(12).ToArray();
            reply[6] = (byte)(body.Count + 12);
            reply[7] = (byte)(body.Count + 12 >> 8);
            return reply.Concat(body).ToArray();
        }
    }
}
