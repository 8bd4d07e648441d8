// Stands in for an IDEC MicroSmart CPU answering the maintenance protocol (ASCII): ENQ, station
// (2 hex), '0', 'R'/'W', operand letter, 4-digit address (bit operands: decimal byte and octal
// bit digit), then for reads and word writes a byte count (2 hex) and 4-hex words, for bit
// writes one digit; XOR (2 hex) and CR. Upper-case bit operands are read as packed bytes, low
// bit first. The reply is ACK, station, '0', data, XOR, CR.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class MicroSmart : StandInServer
    {
        public readonly Dictionary<string, int> Memory = new Dictionary<string, int>();

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = received.IndexOf(0x0D) + 1;
            if (consumed == 0) return null;
            string f = Encoding.ASCII.GetString(received.ToArray(), 0, consumed - 3);
            bool write = f[4] == 'W';
            char op = char.ToUpper(f[5]);
            int addr = int.Parse(f.Substring(6, 4));
            bool bits = "XYMR".IndexOf(op) >= 0;
            if (bits) addr = addr / 10 * 8 + addr % 10;
            string data = "";
            if (write && bits) Memory[op + "" + addr] = f[10] - '0';
            else
            {
                int bytes = Convert.ToInt32(f.Substring(10, 2), 16);
                for (int i = 0; i < (bits ? bytes : bytes / 2); i++)
                {
                    if (bits)
                    {
                        int b = 0;
                        for (int j = 0; j < 8; j++) b |= Get(op, addr + i * 8 + j) << j;
                        data += b.ToString("X2");
                    }
                    else if (write) Memory[op + "" + (addr + i)] = Convert.ToInt32(f.Substring(12 + i * 4, 4), 16);
                    else data += Get(op, addr + i).ToString("X4");
                }
            }
            string s = "\x06" + f.Substring(1, 2) + "0" + (write ? "" : data);
            s += s.Aggregate(0, (x, c) => x ^ c).ToString("X2") + "\r";
            return Encoding.ASCII.GetBytes(s);
        }

        int Get(char op, int addr) => Memory.TryGetValue(op + "" + addr, out int v) ? v : 0;
    }
}
