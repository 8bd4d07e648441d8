// Stands in for a Yaskawa MP2000/MP3000 controller answering the MPE720 engineering messages over
// UDP on loopback: the MP2000 frame (byte 1 = 0x7F, 20-byte header, length big-endian in the
// reply), the MP3000 handshake (0x68 0x7F) and MP3000 frame (byte 1 = 0x7B, 52-byte header).
// Commands 0x14 read, 0x15 write words, 0x16 write bits by mask. Register types (G/I/M/O/S, the
// MP3000 sending 0x40 + type) each hold 65536 words.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIns
{
    public class MpeUdp : IDisposable
    {
        private readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        public readonly Dictionary<int, ushort[]> Words = new Dictionary<int, ushort[]>();
        public int Port => ((IPEndPoint)udp.Client.LocalEndPoint).Port;

        public MpeUdp()
        {
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        var q = udp.Receive(ref from);
                        var reply = Answer(q);
                        udp.Send(reply, reply.Length, from);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        byte[] Answer(byte[] q)
        {
            if (q[0] == 0x68 && q[1] == 0x7F && q.Length == 20) // MP3000 handshake: 16-byte device code
                return new byte[20].Concat(Enumerable.Range(0x30, 16).Select(b => (byte)b)).ToArray();
            bool mp3000 = q[1] == 0x7B;
            int head = mp3000 ? 52 : 20, cmd = q[mp3000 ? 26 : 4];
            var data = Execute(cmd, q, head);
            if (mp3000)
            {
                var r = q.Take(52).Concat(new byte[12]).Concat(data).ToArray();
                BitConverter.GetBytes(r.Length - 26).CopyTo(r, 22);
                return r;
            }
            var reply = q.Take(20).Concat(new byte[10]).Concat(data).ToArray();
            reply[2] = (byte)(reply.Length - 4 >> 8);
            reply[3] = (byte)(reply.Length - 4);
            return reply;
        }

        /// <summary>Body: type, 0x10, word address (4), zeros, count (2) or mask+value (2+2), data.</summary>
        List<byte> Execute(int cmd, byte[] q, int at)
        {
            int type = q[at] & 0x3F, addr = BitConverter.ToInt32(q, at + 2);
            int p = at + (at == 52 ? 10 : 8); // count, or mask for bits
            if (!Words.TryGetValue(type, out var mem)) Words[type] = mem = new ushort[65536];
            var data = new List<byte>();
            int n = BitConverter.ToUInt16(q, p);
            if (cmd == 0x14)
                for (int i = 0; i < n; i++) data.AddRange(BitConverter.GetBytes(mem[addr + i]));
            else if (cmd == 0x15)
                for (int i = 0; i < n; i++) mem[addr + i] = BitConverter.ToUInt16(q, p + 2 + i * 2);
            else if (cmd == 0x16)
                mem[addr] = (ushort)(mem[addr] & n | BitConverter.ToUInt16(q, p + 2) & ~n);
            return data;
        }

        public void Dispose() => udp.Close();
    }
}
