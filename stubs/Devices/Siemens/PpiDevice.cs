// Stands in for a Siemens S7-200 on its PPI link (run over TCP here): a command frame
// 68 LL LL 68 DA SA FC <S7 PDU> FCS 16 is acknowledged with E5, and the next fetch frame
// 10 DA SA 5C FCS 16 gets the reply frame built around S7Memory's answer. Not a real device.
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
    public class PpiDevice : StandInServer
    {
        public S7Memory Memory { get; } = new S7Memory();

        private byte[] pending = new byte[0];

        public PpiDevice(int port = 0) : base(port) { }

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 1;
            if (received[0] == 0x10)
            {
                if (received.Count < 6) return null;
                consumed = 6;
                return pending;
            }
            if (received[0] != 0x68) return new byte[0];
            if (received.Count < 4 || received.Count < received[1] + 6) return null;
            byte[] f = received.GetRange(0, consumed = received[1] + 6).ToArray();
            var frame = new List<byte> { 0x68, 0, 0, 0x68, f[5], f[4], 0x08 };
            frame.AddRange(Memory.Process(f, 7));
            frame[1] = frame[2] = (byte)(frame.Count - 4);
            frame.Add((byte)frame.Skip(4).Sum(b => b));
            frame.Add(0x16);
            pending = frame.ToArray();
            return new byte[] { 0xE5 };
        }
    }
}
