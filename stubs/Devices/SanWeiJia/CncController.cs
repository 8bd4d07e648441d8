// Stand-in for a SanWeiJia CNC controller: a read "%%{group}{type},{addr}%%" is answered with
// "%%{value}%%" from its memory (empty when the item is unknown). Not a real controller.
using System.Collections.Generic;
using System.Text;

namespace StandIns
{
    public class CncController : StandInServer
    {
        /// <summary>Values keyed by "{group}{type},{addr}", e.g. "50,3" for input X3.</summary>
        public Dictionary<string, string> Items { get; } = new Dictionary<string, string>();

        public CncController(int port = 0) : base(port) { }

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            var text = Encoding.ASCII.GetString(received.ToArray());
            int start = text.IndexOf("%%"), end = start < 0 ? -1 : text.IndexOf("%%", start + 2);
            consumed = end + 2;
            if (end < 0) return null;
            Items.TryGetValue(text.Substring(start + 2, end - start - 2), out var value);
            return Encoding.ASCII.GetBytes("%%" + value + "%%");
        }
    }
}
