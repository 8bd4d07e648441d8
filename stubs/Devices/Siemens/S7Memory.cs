// Stands in for the S7 protocol engine of a Siemens PLC / 840D sl NCK (not a real device): it takes
// one S7 PDU (0x32 ...), answers setup communication, ReadVar and WriteVar of S7ANY items over a
// byte memory per area (and per DB for area 0x84), and ReadVar of NCK items (syntax 0x82) from
// the Nck memory. A PDU longer than MaxPdu is refused with error class 0x85. S7CommDevice
// (ISO-on-TCP) and PpiDevice (PPI) carry these PDUs.
using System;
using System.Collections.Generic;

namespace StandIns
{
    public class S7Memory
    {
        /// <summary>Largest PDU the device accepts in setup communication.</summary>
        public int MaxPdu { get; set; } = 240;

        /// <summary>NCK variables, keyed "area.unit.column.line.module" (module in hex).</summary>
        public Dictionary<string, byte[]> Nck { get; } = new Dictionary<string, byte[]>();

        private readonly Dictionary<int, byte[]> areas = new Dictionary<int, byte[]>();

        private byte[] Area(int area, int db)
        {
            int key = area << 16 | (area == 0x84 ? db : 0);
            if (!areas.TryGetValue(key, out var m)) areas[key] = m = new byte[65536];
            return m;
        }

        // Bytes per element of a transport size; timers (0x1F) and counters (0x1E) of the 200
        // family carry a status byte before their value.
        private static int Size(int ts) => ts == 0x1F ? 5 : ts == 0x1E ? 3 : ts == 4 ? 2 : ts == 6 || ts == 7 ? 4 : 1;

        private static int U16(byte[] f, int i) => f[i] << 8 | f[i + 1];

        /// <summary>Answers the PDU that starts at <paramref name="at"/>; returns the reply PDU.</summary>
        public byte[] Process(byte[] f, int at)
        {
            int parLen = U16(f, at + 6), p = at + 10, fn = f[p];
            if (fn != 0xF0 && 10 + parLen + U16(f, at + 8) > MaxPdu) return new byte[] { 0x32, 0x03, 0, 0, f[at + 4], f[at + 5], 0, 0, 0, 0, 0x85, 0 };
            var par = new List<byte> { f[p], f[p + 1] };
            var data = new List<byte>();
            if (fn == 0xF0)
            {
                int pdu = Math.Min(U16(f, p + 6), MaxPdu);
                par = new List<byte> { 0xF0, 0, 0, 1, 0, 1, (byte)(pdu >> 8), (byte)pdu };
            }
            else
            {
                int count = f[p + 1], item = p + 2, d = p + parLen;
                for (int n = 0; n < count; n++, item += 2 + f[item + 1])
                {
                    bool last = n == count - 1;
                    if (f[item + 2] == 0x82)
                    {
                        string key = $"{f[item + 3] >> 5}.{f[item + 3] & 0x1F}.{U16(f, item + 4)}.{U16(f, item + 6)}.{f[item + 8]:X2}";
                        if (Nck.TryGetValue(key, out var v)) AddItem(data, 0x09, v.Length, v, last);
                        else data.AddRange(new byte[] { 0x0A, 0, 0, 0 });
                        continue;
                    }
                    int ts = f[item + 3], cnt = U16(f, item + 4), area = f[item + 8];
                    int addr = f[item + 9] << 16 | U16(f, item + 10);
                    byte[] mem = Area(area, U16(f, item + 6));
                    bool bit = ts == 1, timer = ts == 0x1E || ts == 0x1F;
                    int start = bit || timer ? addr * (timer ? Size(ts) : 1) : addr >> 3;
                    int len = bit ? 1 : cnt * Size(ts);
                    if (fn == 0x04)
                    {
                        var v = new byte[len];
                        if (bit) v[0] = (byte)(mem[addr >> 3] >> (addr & 7) & 1);
                        else Array.Copy(mem, start, v, 0, len);
                        AddItem(data, (byte)(bit ? 3 : timer ? 9 : 4), bit ? 1 : timer ? len : len * 8, v, last);
                    }
                    else
                    {
                        d += 4;
                        if (bit) mem[addr >> 3] = (byte)(f[d] != 0 ? mem[addr >> 3] | 1 << (addr & 7) : mem[addr >> 3] & ~(1 << (addr & 7)));
                        else Array.Copy(f, d, mem, start, len);
                        d += len + (len % 2 == 1 && !last ? 1 : 0);
                        data.Add(0xFF);
                    }
                }
            }
            var reply = new List<byte> { 0x32, 0x03, 0, 0, f[at + 4], f[at + 5], 0, (byte)par.Count, (byte)(data.Count >> 8), (byte)data.Count, 0, 0 };
            reply.AddRange(par);
            reply.AddRange(data);
            return reply.ToArray();
        }

        private static void AddItem(List<byte> data, byte ts, int length, byte[] v, bool last)
        {
            data.AddRange(new byte[] { 0xFF, ts, (byte)(length >> 8), (byte)length });
            data.AddRange(v);
            if (v.Length % 2 == 1 && !last) data.Add(0);
        }
    }
}
