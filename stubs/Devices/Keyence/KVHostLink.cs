// Stands in for a Keyence KV-5000 PLC on its host link (upper link) TCP port: ASCII commands
// ended by CR LF. RDS/WRS read and write devices (bits of R/MR/LR/CR as word + two-digit bit,
// words in decimal); MBS registers timer/counter devices and MBR reads their current values,
// which are the TC/CC words. A write to a device in WriteProtected is refused with E4.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace StandIns
{
    public class KVHostLink : StandInServer
    {
        public readonly Dictionary<string, int> Memory = new Dictionary<string, int>();
        public readonly HashSet<string> WriteProtected = new HashSet<string>();
        private List<string> monitored = new List<string>();

        static readonly string[] BitAreas = { "R", "MR", "LR", "CR" };

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            string text = Encoding.ASCII.GetString(received.ToArray());
            int end = text.IndexOf("\r\n");
            if (end < 0) return null;
            consumed = end + 2;
            var parts = text.Substring(0, end).Split(' ');
            string reply;
            switch (parts[0])
            {
                case "RDS":
                    reply = string.Join(" ", Devices(parts[1], int.Parse(parts[2])).Select(k => Get(k)));
                    break;
                case "WRS":
                    var keys = Devices(parts[1], int.Parse(parts[2]));
                    if (keys.Any(WriteProtected.Contains)) { reply = "E4"; break; }
                    for (int i = 0; i < keys.Count; i++) Memory[keys[i]] = int.Parse(parts[3 + i]);
                    reply = "OK";
                    break;
                case "MBS":
                    monitored = parts.Skip(1).Select(p => Devices(p, 1)[0]).ToList();
                    reply = "OK";
                    break;
                case "MBR":
                    reply = string.Join(" ", monitored.Select(k => Get(k).ToString("D5")));
                    break;
                default:
                    reply = "E1";
                    break;
            }
            return Encoding.ASCII.GetBytes(reply + "\r\n");
        }

        int Get(string key) => Memory.TryGetValue(key, out int v) ? v : 0;

        /// <summary>Keys of n devices from a name; T/C share memory with TC/CC.</summary>
        static List<string> Devices(string name, int n)
        {
            var m = Regex.Match(name, "^([A-Z]+)(\\d+)$");
            string area = m.Groups[1].Value;
            int no = int.Parse(m.Groups[2].Value);
            if (area == "T" || area == "C") area += "C";
            bool bit = BitAreas.Contains(area);
            int start = bit ? no / 100 * 16 + no % 100 : no;
            return Enumerable.Range(start, n).Select(a => area + a).ToList();
        }
    }
}
