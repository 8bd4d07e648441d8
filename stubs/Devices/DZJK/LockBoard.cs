// Stand-in for a DZJK smart-cabinet lock board with 24 locks. Frames are
// "DZKJ" cmd addr p1 p2 XOR "OVER" (the header as the driver sends it): A1 opens (p2 0x11) or closes lock p1, B1 returns the lock
// states as three bytes (locks 17-24, 9-16, 1-8). Not a real board.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class LockBoard : StandInServer
    {
        private static readonly byte[] Head = Encoding.ASCII.GetBytes("DZKJ"), Over = Encoding.ASCII.GetBytes("OVER");

        public int Address { get; set; } = 1;

        /// <summary>Bit n-1 set: lock n is open.</summary>
        public int Locks { get; set; }

        public LockBoard(int port = 0) : base(port) { }

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            if (received.Count < 13) return null;
            consumed = 13;
            var code = received.GetRange(4, 4);
            if (!received.Take(4).SequenceEqual(Head) || code[1] != Address
                || received[8] != code.Aggregate((byte)0, (x, b) => (byte)(x ^ b))) return new byte[0];
            if (code[0] == 0xA1)
            {
                var bit = 1 << (code[2] - 1);
                Locks = code[3] == 0x11 ? Locks | bit : Locks & ~bit;
            }
            else if (code[0] == 0xB1)
                code = new List<byte> { 0xB1, code[1], (byte)(Locks >> 16), (byte)(Locks >> 8), (byte)Locks };
            else return new byte[0];
            var reply = Head.Concat(code).ToList();
            reply.Add(code.Aggregate((byte)0, (x, b) => (byte)(x ^ b)));
            return reply.Concat(Over).ToArray();
        }
    }
}
