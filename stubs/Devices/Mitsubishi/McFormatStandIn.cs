// Stand-in for a Mitsubishi serial computer-link module (232/485-BD, QJ71C24) speaking the MC
// protocol in format 1 or format 4 (CR LF), with or without sum check; reached over TCP. Not a
// real device: one value per device point (BR/BW one char per bit, WR/WW four hex per word).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class McFormatStandIn : StandInServer
    {
        private readonly bool format4, sumCheck;
        private readonly Dictionary<string, int> memory = new Dictionary<string, int>();

        public McFormatStandIn(bool format4, bool sumCheck)
        {
            this.format4 = format4;
            this.sumCheck = sumCheck;
        }

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            if (received.Count < 15) return null;
            string s = Encoding.ASCII.GetString(received.ToArray());
            string station = s.Substring(1, 2), cmd = s.Substring(5, 2), dev = s.Substring(8, 5);
            int count = int.Parse(s.Substring(13, 2));
            bool bit = cmd[0] == 'B';
            int width = bit ? 1 : 4;
            int len = 15 + (cmd[1] == 'W' ? count * width : 0) + (sumCheck ? 2 : 0) + (format4 ? 2 : 0);
            if (received.Count < len) return null;
            consumed = len;
            int nameLen = char.IsDigit(dev[1]) ? 1 : 2;
            string name = dev.Substring(0, nameLen);
            int start = int.Parse(dev.Substring(nameLen));
            string tail = format4 ? "\r\n" : "";
            if (cmd[1] == 'W')
            {
                for (int i = 0; i < count; i++)
                    memory[name + (start + i)] = Convert.ToInt32(s.Substring(15 + i * width, width), 16);
                return Encoding.ASCII.GetBytes("\u0006" + station + "FF" + tail);
            }
            var body = station + "FF";
            for (int i = 0; i < count; i++)
            {
                memory.TryGetValue(name + (start + i), out int v);
                body += v.ToString(bit ? "X1" : "X4");
            }
            string sum = sumCheck ? (body.Sum(c => c) & 0xFF).ToString("X2") : "";
            return Encoding.ASCII.GetBytes("\u0002" + body + "\u0003" + sum + tail);
        }
    }
}
