// Stand-in for a Mitsubishi PLC Ethernet module speaking MC protocol 1E frames (binary and
// ASCII; commands 01 word-unit read, 02 bit write, 03 word write). Not a real device: a word
// memory per device code; bit devices are kept 16 points to a word. End code 0x56 answers an
// address past the memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class MC1EStandIn : StandInServer
    {
        private const int Size = 1024;
        private readonly Dictionary<int, ushort[]> memory = new Dictionary<int, ushort[]>();

        private ushort[] Device(int code) =>
            memory.TryGetValue(code, out var m) ? m : memory[code] = new ushort[Size];

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            bool ascii = received[0] == '0';
            int head = ascii ? 24 : 12;
            if (received.Count < head) return null;
            byte[] f = received.ToArray();
            string s = Encoding.ASCII.GetString(f);
            int cmd = ascii ? Convert.ToInt32(s.Substring(0, 2), 16) : f[0];
            int code = ascii ? Convert.ToInt32(s.Substring(8, 4), 16) : f[8] | f[9] << 8;
            int addr = ascii ? Convert.ToInt32(s.Substring(12, 8), 16) : BitConverter.ToInt32(f, 4);
            int count = ascii ? Convert.ToInt32(s.Substring(20, 2), 16) : f[10];
            int dataLen = cmd == 3 ? count * 2 : cmd == 2 ? (count + 1) / 2 : 0;
            if (received.Count < head + dataLen * (ascii ? 2 : 1)) return null;
            consumed = head + dataLen * (ascii ? 2 : 1);
            Func<int, int> data = i => ascii ? Convert.ToByte(s.Substring(head + i * 2, 2), 16) : f[head + i];
            bool bitDevice = code >> 8 != 0x44 && code >> 8 != 0x52 && (code & 0xFF) != 0x4E; // not D, R, TN, CN
            var mem = Device(code);
            var reply = new List<byte>();
            int end = cmd == 1 && bitDevice ? addr / 16 + count : cmd == 2 ? (addr + count) / 16 : addr + count;
            if (end > Size)
                return Reply(ascii, cmd, 0x56, reply);
            // Every subheader but 01 and 03 takes the bit-write branch, so 00, the MC protocol 1E
            // batch read in bit units, writes here instead of reading.
            if (cmd == 1)
                for (int i = 0; i < count; i++)
                {
                    ushort v = mem[(bitDevice ? addr / 16 : addr) + i];
                    if (ascii) reply.AddRange(Encoding.ASCII.GetBytes(v.ToString("X4")));
                    else reply.AddRange(BitConverter.GetBytes(v));
                }
            else if (cmd == 3)
                for (int i = 0; i < count; i++)
                    mem[addr + i] = (ushort)(ascii ? data(i * 2) << 8 | data(i * 2 + 1) : data(i * 2) | data(i * 2 + 1) << 8);
            else
                for (int i = 0; i < count; i++)
                {
                    int p = addr + i, on = (data(i / 2) >> (i % 2 == 0 ? 4 : 0)) & 1;
                    mem[p / 16] = (ushort)(on == 1 ? mem[p / 16] | 1 << p % 16 : mem[p / 16] & ~(1 << p % 16));
                }
            return Reply(ascii, cmd, 0, reply);
        }

        private static byte[] Reply(bool ascii, int cmd, int end, List<byte> data)
        {
            var head = ascii ? Encoding.ASCII.GetBytes((cmd | 0x80).ToString("X2") + end.ToString("X2"))
                             : new[] { (byte)(cmd | 0x80), (byte)end };
            return head.Concat(data).ToArray();
        }
    }
}
