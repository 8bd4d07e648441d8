// Stand-in for a Mitsubishi FX PLC on its programming port (FX0N/FX1S/FX1N/FX2N form and the
// FX3U "E" form) and for the FX ENET modules (same frames, STX | 0x80). Not a real device: one
// byte image addressed as the frames address it; force on/off sets bits of the same image.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class FxStandIn : StandInServer
    {
        private readonly byte[] image = new byte[0x80000];

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            int etx = received.IndexOf(0x03);
            if (etx < 0 || received.Count < etx + 3) return null;
            consumed = etx + 3;
            string body = Encoding.ASCII.GetString(received.Skip(1).Take(etx - 1).ToArray());
            bool eForm = body[0] == 'E';
            if (eForm) body = body.Substring(1);
            char cmd = body[0];
            if (cmd == '7' || cmd == '8')
            {
                int a = System.Convert.ToInt32(body.Substring(1, 4), 16);
                int bit = ((a & 0xFF) << 8) | (a >> 8);            // sent low byte first
                int at = (eForm ? 0x8000 : 0) + bit / 8;
                if (cmd == '7') image[at] |= (byte)(1 << bit % 8);
                else image[at] &= (byte)~(1 << bit % 8);
                return new byte[] { 0x06 };
            }
            int w = eForm ? 5 : 4;
            int addr = System.Convert.ToInt32(body.Substring(1, w), 16);
            int count = System.Convert.ToInt32(body.Substring(1 + w, 2), 16);
            if (cmd == '1')
            {
                for (int i = 0; i < count; i++)
                    image[addr + i] = System.Convert.ToByte(body.Substring(3 + w + i * 2, 2), 16);
                return new byte[] { 0x06 };
            }
            var sb = new StringBuilder();
            for (int i = 0; i < count; i++) sb.Append(image[addr + i].ToString("X2"));
            sb.Append((char)0x03);
            int sum = sb.ToString().Sum(c => c);
            return Encoding.ASCII.GetBytes("\u0002" + sb + (sum & 0xFF).ToString("X2"));
        }
    }
}
