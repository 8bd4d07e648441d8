// Stand-in for a Modbus ASCII slave device (a PLC on a serial line speaking Modbus ASCII, e.g. Delta
// DVP, XinJie XD, Yaskawa MEMOBUS ASCII): ':' + hex(address, function, data) + LRC + CR LF framing
// around the coil / discrete-input / holding / input register memory of a Modbus slave. Not a device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class ModbusAsciiStandIn : StandInServer
    {
        private const int Size = 0xF000;
        public readonly bool[] Coils = new bool[Size];
        public readonly bool[] Inputs = new bool[Size];
        public readonly ushort[] Holding = new ushort[Size];
        public readonly ushort[] InputRegs = new ushort[Size];
        public int Station { get; }

        public ModbusAsciiStandIn(int station = 1) { Station = station; }

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            int start = received.IndexOf((byte)':');
            if (start < 0) { consumed = received.Count; return new byte[0]; }
            int end = received.IndexOf((byte)'\n', start);
            if (end < 0) return null;
            consumed = end + 1;
            var hex = Encoding.ASCII.GetString(received.Skip(start + 1).Take(end - start - 2).ToArray());
            var b = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToList();
            // Address 0, a Modbus broadcast that slaves carry out without replying, is ignored
            // here unless Station is 0.
            if (b.Count < 3 || (byte)b.Sum(x => x) != 0 || b[0] != Station) return new byte[0];
            b.RemoveAt(b.Count - 1);
            return Frame(Execute(b));
        }

        private List<byte> Execute(List<byte> b)
        {
            byte fc = b[1];
            int addr = b[2] << 8 | b[3], n = b[4] << 8 | b[5];
            var reply = new List<byte> { b[0], fc };
            // Modbus quantity limits (such as 1 to 125 registers), answered with exception 3, go
            // unchecked here; only the memory end is checked.
            if (addr + (fc == 5 || fc == 6 ? 1 : n) > Size) { reply[1] |= 0x80; reply.Add(2); return reply; }
            switch (fc)
            {
                case 1:
                case 2:
                    var bits = fc == 1 ? Coils : Inputs;
                    var bytes = new byte[(n + 7) / 8];
                    for (int i = 0; i < n; i++) if (bits[addr + i]) bytes[i / 8] |= (byte)(1 << (i % 8));
                    reply.Add((byte)bytes.Length); reply.AddRange(bytes);
                    break;
                case 3:
                case 4:
                    var regs = fc == 3 ? Holding : InputRegs;
                    reply.Add((byte)(n * 2));
                    for (int i = 0; i < n; i++) { reply.Add((byte)(regs[addr + i] >> 8)); reply.Add((byte)regs[addr + i]); }
                    break;
                // Values other than FF00 or 0000 clear the coil here, where Modbus gives exception
                // 3.
                case 5: Coils[addr] = n == 0xFF00; reply.AddRange(b.Skip(2).Take(4)); break;
                case 6: Holding[addr] = (ushort)n; reply.AddRange(b.Skip(2).Take(4)); break;
                case 15:
                    for (int i = 0; i < n; i++) Coils[addr + i] = (b[7 + i / 8] >> (i % 8) & 1) == 1;
                    reply.AddRange(b.Skip(2).Take(4));
                    break;
                case 16:
                    for (int i = 0; i < n; i++) Holding[addr + i] = (ushort)(b[7 + i * 2] << 8 | b[8 + i * 2]);
                    reply.AddRange(b.Skip(2).Take(4));
                    break;
                default: reply[1] |= 0x80; reply.Add(1); break;
            }
            return reply;
        }

        private static byte[] Frame(List<byte> body)
        {
            body.Add((byte)-body.Sum(x => x));
            return Encoding.ASCII.GetBytes(":" + string.Concat(body.Select(x => x.ToString("X2"))) + "\r\n");
        }
    }
}
