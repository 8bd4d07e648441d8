// Stand-in for an EtherNet/IP controller (Allen-Bradley Logix / MicroLogix 1400, Omron NJ/NX):
// RegisterSession, SendRRData (Identity Get_Attributes_All, Forward Open, Unconnected Send) and
// SendUnitData, answering CIP Read Tag / Write Tag / Multiple Service from a tag memory and PCCC
// typed read (0xA2) / masked write (0xAB) from a file memory. Not a real device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    public class EtherNetIpDevice : StandInServer
    {
        static readonly Dictionary<byte, int> TypeSizes = new Dictionary<byte, int>
        {
            { 0xC1, 1 }, { 0xC2, 1 }, { 0xC3, 2 }, { 0xC4, 4 }, { 0xC5, 8 }, { 0xC6, 1 },
            { 0xC7, 2 }, { 0xC8, 4 }, { 0xC9, 8 }, { 0xCA, 4 }, { 0xCB, 8 }
        };
        // PCCC file type -> element size in bytes (T, C, R elements hold 3 words)
        static readonly Dictionary<byte, int> FileElementSizes = new Dictionary<byte, int>
        {
            { 0x84, 2 }, { 0x85, 2 }, { 0x86, 6 }, { 0x87, 6 }, { 0x88, 6 }, { 0x89, 2 }, { 0x8A, 4 }, { 0x8B, 2 }, { 0x8C, 2 }
        };

        readonly Dictionary<string, Tuple<byte, byte[]>> tags = new Dictionary<string, Tuple<byte, byte[]>>();
        readonly Dictionary<int, byte[]> files = new Dictionary<int, byte[]>();
        /// <summary>
        /// One fixed session handle goes back in every reply, whereas a real device hands out a
        /// handle at each RegisterSession and checks it on later requests.
        /// </summary>
        uint session = 0x1234;

        public EtherNetIpDevice(int port = 0) : base(port) { }

        /// <summary>Sets a tag of CIP type <paramref name="type"/> to the raw little-endian bytes of its elements.</summary>
        public void SetTag(string name, byte type, byte[] data) { lock (this) tags[name] = Tuple.Create(type, data); }

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = 0;
            if (received.Count < 24) return null;
            var frame = received.ToArray();
            int len = BitConverter.ToUInt16(frame, 2);
            if (frame.Length < 24 + len) return null;
            consumed = 24 + len;
            ushort cmd = BitConverter.ToUInt16(frame, 0);
            byte[] data;
            // RegisterSession is accepted whatever protocol version is sent, and the reply always
            // claims version 1. A real device rejects versions it does not support.
            if (cmd == 0x65)
                data = new byte[] { 1, 0, 0, 0 };
            else
            {
                // items after interface handle(4) + timeout(2) + count(2): address item, data item
                int p = 24 + 8;
                var addrItem = frame.Skip(p + 4).Take(BitConverter.ToUInt16(frame, p + 2)).ToArray();
                p += 4 + addrItem.Length;
                ushort dataType = BitConverter.ToUInt16(frame, p);
                var cip = frame.Skip(p + 4).Take(BitConverter.ToUInt16(frame, p + 2)).ToArray();
                var items = new List<byte> { 0, 0, 0, 0, 0, 0, 2, 0 };
                if (cmd == 0x70)
                {
                    items.AddRange(new byte[] { 0xA1, 0, 4, 0 });
                    items.AddRange(addrItem);
                    var reply = Service(cip.Skip(2).ToArray());
                    items.AddRange(BitConverter.GetBytes(dataType));
                    items.AddRange(BitConverter.GetBytes((ushort)(reply.Length + 2)));
                    items.AddRange(cip.Take(2));
                    items.AddRange(reply);
                }
                else
                {
                    var reply = Service(cip);
                    items.AddRange(new byte[] { 0, 0, 0, 0, 0xB2, 0 });
                    items.AddRange(BitConverter.GetBytes((ushort)reply.Length));
                    items.AddRange(reply);
                }
                data = items.ToArray();
            }
            var header = frame.Take(24).ToArray();
            Array.Copy(BitConverter.GetBytes((ushort)data.Length), 0, header, 2, 2);
            Array.Copy(BitConverter.GetBytes(session), 0, header, 4, 4);
            return header.Concat(data).ToArray();
        }

        byte[] Service(byte[] req)
        {
            byte service = req[0];
            int pathEnd = 2 + req[1] * 2;
            var reply = new List<byte> { (byte)(service | 0x80), 0, 0, 0 };
            switch (service)
            {
                case 0x01: // Identity Get_Attributes_All
                    reply.AddRange(new byte[] { 0x01, 0, 0x0E, 0, 0x36, 0, 0x15, 0x01, 0, 0, 0x78, 0x56, 0x34, 0x12 });
                    reply.Add(8);
                    reply.AddRange(Encoding.ASCII.GetBytes("STAND-IN"));
                    return reply.ToArray();
                case 0x54: // Forward Open
                    // The connection IDs are fixed values rather than ones allocated per
                    // connection as a real target does.
                    reply.AddRange(new byte[] { 0x11, 0x22, 0x33, 0x44 });
                    reply.AddRange(req.Skip(pathEnd + 6).Take(4));
                    reply.AddRange(req.Skip(pathEnd + 10).Take(8));
                    reply.AddRange(new byte[] { 0x80, 0x84, 0x1E, 0, 0x80, 0x84, 0x1E, 0, 0, 0 });
                    return reply.ToArray();
                case 0x52: // Unconnected Send: the embedded request is answered directly
                    return Service(req.Skip(pathEnd + 4).Take(BitConverter.ToUInt16(req, pathEnd + 2)).ToArray());
                case 0x4C:
                case 0x4D:
                    return TagService(req, pathEnd);
                case 0x0A: // Multiple Service Packet
                    int count = BitConverter.ToUInt16(req, pathEnd);
                    var replies = Enumerable.Range(0, count).Select(i =>
                    {
                        int start = pathEnd + BitConverter.ToUInt16(req, pathEnd + 2 + i * 2);
                        int end = i == count - 1 ? req.Length : pathEnd + BitConverter.ToUInt16(req, pathEnd + 4 + i * 2);
                        return Service(req.Skip(start).Take(end - start).ToArray());
                    }).ToList();
                    reply.AddRange(BitConverter.GetBytes((ushort)count));
                    int offset = 2 + count * 2;
                    foreach (var r in replies) { reply.AddRange(BitConverter.GetBytes((ushort)offset)); offset += r.Length; }
                    replies.ForEach(reply.AddRange);
                    return reply.ToArray();
                case 0x4B: // Execute PCCC
                    return Pccc(req, pathEnd, reply);
                default:
                    reply[2] = 0x08; // service not supported
                    return reply.ToArray();
            }
        }

        // path: 0x91 len name [pad] then 0x28 idx8 | 0x29 0 idx16; one index is used (first dimension)
        byte[] TagService(byte[] req, int pathEnd)
        {
            int p = 2, index = 0;
            string name = Encoding.ASCII.GetString(req, p + 2, req[p + 1]);
            p += 2 + req[p + 1] + req[p + 1] % 2;
            if (p < pathEnd && req[p] == 0x28) index = req[p + 1];
            if (p < pathEnd && req[p] == 0x29) index = BitConverter.ToUInt16(req, p + 2);
            var reply = new List<byte> { (byte)(req[0] | 0x80), 0, 0, 0 };
            if (!tags.TryGetValue(name, out var tag)) { reply[2] = 0x04; return reply.ToArray(); }
            int size = TypeSizes.TryGetValue(tag.Item1, out var s) ? s : 1;
            if (req[0] == 0x4C)
            {
                int n = BitConverter.ToUInt16(req, pathEnd);
                if ((index + n) * size > tag.Item2.Length) { reply[2] = 0x05; return reply.ToArray(); }
                reply.AddRange(new byte[] { tag.Item1, 0 });
                reply.AddRange(tag.Item2.Skip(index * size).Take(n * size));
            }
            else
            {
                int n = BitConverter.ToUInt16(req, pathEnd + 2);
                // A write here checks neither the requested data type against the tag's type nor
                // the element range. A real controller answers both with an error status.
                Array.Copy(req, pathEnd + 4, tag.Item2, index * size, n * size);
            }
            return reply.ToArray();
        }

        // request id(7) then cmd, sts, tns(2), fnc, bytes, file no, file type, element, sub-element [, mask(2), data]
        byte[] Pccc(byte[] req, int pathEnd, List<byte> reply)
        {
            int p = pathEnd + req[pathEnd];
            reply.AddRange(req.Skip(pathEnd).Take(req[pathEnd]));
            byte fnc = req[p + 4], size = req[p + 5], fileNo = req[p + 6], fileType = req[p + 7];
            int key = fileType << 8 | fileNo;
            // A file that was never written is created on first access as 1024 zero bytes. A real
            // PLC reports an error for a file that does not exist.
            if (!files.TryGetValue(key, out var file)) files[key] = file = new byte[1024];
            int at = req[p + 8] * FileElementSizes[fileType] + req[p + 9] * 2;
            reply.AddRange(new byte[] { (byte)(req[p] | 0x40), 0, req[p + 2], req[p + 3] });
            if (fnc == 0xA2)
                reply.AddRange(file.Skip(at).Take(size));
            else if (fnc == 0xAB)
            {
                ushort mask = BitConverter.ToUInt16(req, p + 10);
                for (int i = 0; i < size; i += 2)
                {
                    int old = BitConverter.ToUInt16(file, at + i), val = BitConverter.ToUInt16(req, p + 12 + i);
                    Array.Copy(BitConverter.GetBytes((ushort)(old & ~mask | val & mask)), 0, file, at + i, 2);
                }
            }
            else reply[reply.Count - 3] = 0x10; // illegal command
            return reply.ToArray();
        }
    }
}
