// Stand-in for an Omron PLC on Host Link C-mode (serial, here over loopback TCP): answers word read
// (RR/RL/RH/RJ/RD/RC) and write (WR/WL/WH/WJ/WD/WC) frames "@" + unit + header + data + FCS + "*\r"
// from a word memory per area. Not a real device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class HostLinkCDevice : StandInServer
    {
        readonly Dictionary<char, ushort[]> memory = new Dictionary<char, ushort[]>();

        public HostLinkCDevice(int port = 0) : base(port) { }

        static string Fcs(string s) => s.Aggregate(0, (f, c) => f ^ c).ToString("X2");

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = received.IndexOf(0x0D) + 1;
            if (consumed == 0) return null;
            var req = Encoding.ASCII.GetString(received.Take(consumed).ToArray());
            if (req.Length < 11 || req[0] != '@' || !req.EndsWith("*\r")) return new byte[0];
            var head = req.Substring(0, 5);
            string end = "00", data = "";
            if (Fcs(req.Substring(0, req.Length - 4)) != req.Substring(req.Length - 4, 2))
                end = "13";
            else
            {
                if (!memory.TryGetValue(req[4], out var words)) memory[req[4]] = words = new ushort[10000];
                int addr = int.Parse(req.Substring(5, 4));
                if (req[3] == 'R')
                    data = string.Concat(words.Skip(addr).Take(int.Parse(req.Substring(9, 4))).Select(w => w.ToString("X4")));
                else if (req[3] == 'W')
                    for (int i = 9; i + 4 <= req.Length - 4; i += 4)
                        words[addr++] = Convert.ToUInt16(req.Substring(i, 4), 16);
                else end = "16"; // command not supported
            }
            var reply = head + end + data;
            return Encoding.ASCII.GetBytes(reply + Fcs(reply) + "*\r");
        }
    }
}
