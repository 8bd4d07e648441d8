// Stand-in for a DL/T645-2007 electricity meter: answers the read-data request
// "68 A0..A5 68 11 04 DI0..DI3(+33) CS 16" with "FE FE FE FE 68 A0..A5 68 91 L DI(+33) value(+33) CS 16",
// the value in BCD, low byte first. Not a real meter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
    public class Dlt645Meter : StandInServer
    {
        private readonly Dictionary<uint, byte[]> values = new Dictionary<uint, byte[]>();

        /// <summary>Meter address, 12 digits.</summary>
        public string Address { get; set; } = "000000000001";

        public Dlt645Meter(int port = 0) : base(port) { }

        /// <summary>Stores a quantity under its identifier DI3DI2DI1DI0 in its BCD format.</summary>
        public void Set(uint di, int byteCount, int decimals, double value)
        {
            var digits = ((long)Math.Round(value * Math.Pow(10, decimals))).ToString().PadLeft(byteCount * 2, '0');
            values[di] = Enumerable.Range(0, byteCount)
                .Select(i => Convert.ToByte(digits.Substring(digits.Length - 2 * i - 2, 2), 16)).ToArray();
        }

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = received.IndexOf(0x68);
            if (consumed < 0) { consumed = received.Count; return new byte[0]; }
            if (received.Count < consumed + 16) return null;
            var frame = received.GetRange(consumed, 16);
            consumed += 16;
            var addr = frame.Skip(1).Take(6).Reverse().Aggregate("", (s, b) => s + b.ToString("X2"));
            if (frame[8] != 0x11 || addr != Address || frame[14] != Sum(frame, 14)) return new byte[0];
            var di = frame.Skip(10).Take(4).Select(b => (byte)(b - 0x33)).ToArray();
            if (!values.TryGetValue(BitConverter.ToUInt32(di, 0), out var value)) return new byte[0];

            var reply = new List<byte> { 0x68 };
            reply.AddRange(frame.Skip(1).Take(6));
            reply.AddRange(new byte[] { 0x68, 0x91, (byte)(4 + value.Length) });
            reply.AddRange(frame.Skip(10).Take(4));
            reply.AddRange(value.Select(b => (byte)(b + 0x33)));
            reply.Add(Sum(reply, reply.Count));
            reply.Add(0x16);
            return new byte[] { 0xFE, 0xFE, 0xFE, 0xFE }.Concat(reply).ToArray();
        }

        private static byte Sum(List<byte> bytes, int count) => (byte)bytes.Take(count).Sum(b => b);
    }
}
