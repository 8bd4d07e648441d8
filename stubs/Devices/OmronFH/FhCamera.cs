// Stand-in for an Omron FH vision sensor on its no-protocol TCP link: a measure command "M\r\n"
// is answered with "OK\r" and then one CSV result line (status word, then the values). Not a
// real device.
using System.Collections.Generic;
using System.Text;

namespace StandIns
{
    public class FhCamera : StandInServer
    {
        public FhCamera(int port = 0) : base(port) { }

        /// <summary>The result line sent after OK, without the trailing CR.</summary>
        public string Result { get; set; } = "normal,0.000";

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = received.IndexOf(0x0A) + 1;
            if (consumed == 0) return null;
            var cmd = Encoding.ASCII.GetString(received.ToArray(), 0, consumed).Trim();
            return Encoding.ASCII.GetBytes(cmd == "M" ? "OK\r" + Result + "\r" : "ER\r");
        }
    }
}
