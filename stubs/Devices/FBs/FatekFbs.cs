// Stands in for a FATEK FBs PLC on its TCP port: ASCII frames STX, station (2), command (2),
// count (2 hex), area letter, address (R: 5 digits, others 4), data, checksum (2 hex), ETX.
// 44/45 read/write discretes (one '0'/'1' per point), 46/47 read/write registers (4 hex each).
// The reply is STX, station, command, error '0', data, checksum, ETX.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class FatekFbs : StandInServer
    {
        public readonly Dictionary<string, int> Memory = new Dictionary<string, int>();

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = received.IndexOf(0x03) + 1;
            if (consumed == 0) return null;
            string f = Encoding.ASCII.GetString(received.ToArray(), 0, consumed - 3);
            string cmd = f.Substring(3, 2);
            int n = Convert.ToInt32(f.Substring(5, 2), 16);
            string area = f.Substring(7, 1);
            int digits = area == "R" ? 5 : 4, addr = int.Parse(f.Substring(8, digits));
            string data = f.Substring(8 + digits);
            bool word = cmd == "46" || cmd == "47";
            var reply = new StringBuilder("\x02" + f.Substring(1, 4) + "0");
            for (int i = 0; i < n; i++)
            {
                string key = area + (addr + i);
                if (cmd == "45") Memory[key] = data[i] - '0';
                else if (cmd == "47") Memory[key] = Convert.ToInt32(data.Substring(i * 4, 4), 16);
                else
                {
                    Memory.TryGetValue(key, out int v);
                    reply.Append(word ? v.ToString("X4") : v.ToString());
                }
            }
            string s = reply.ToString();
            s += ((byte)Encoding.ASCII.GetBytes(s).Sum(b => b)).ToString("X2") + "\x03";
            return Encoding.ASCII.GetBytes(s);
        }
    }
}
