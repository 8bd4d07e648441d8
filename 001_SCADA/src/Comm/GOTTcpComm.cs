/*
 * Wraps each outgoing payload in a fixed GOT frame before handing it to the base TCP channel, and
 * strips that frame from replies. SendBytes parses a hex template, splices the payload into it and
 * patches a two-byte length. The ReadBytes overloads send first, then receive until the DLE ETX
 * mark plus two bytes, and cut the payload back out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;

namespace SCADA.Comm
{
    [DisplayName("以太网GOT透传(TCP)")]
    public class GOTTcpComm : TcpComm
    {
        public GOTTcpComm(string iPAddr, int port) : base(iPAddr, port)
        {
            CommInfo = string.Format("GOT:{0}:{1}({2},{3})", IPAddress, Port, RespondTimeOut, MinInterval);

        }
        public override bool SendBytes(IEnumerable<byte> bytes)
        {
            int len = 0;
            string s = "10 02 5e 00 00 00 fc 00 00 00 00 00 12 12 00 00 00 ff ff 03 00 00 ff 03 00 00 2f 00 1c 09 1a 18 00 00 00 00 00 00 00 00 00 fc 00 00 12 12 04 14 00 01 13 96 c0 a8 03 12 01 02 bf 00 00 00 10 03 01 01";
            List<byte> temp = StringToBytes(s);
            // The payload goes in at offset 0x3E (62), so every template byte from there on shifts
            // right by the payload length.
            temp.InsertRange(0x3E, bytes.ToArray());

            // The length is the payload count plus 34, stored low byte at index 26 and high byte
            // at 27. For example, a 10-byte payload gives 44, written as 0x2C then 0x00.
            len = bytes.Count() + 34;
            temp[26] = (byte)(len % 256);
            temp[27] = (byte)(len / 256);

            return base.SendBytes(temp);
        }

        [Obsolete]
        public override List<byte> ReadBytes(List<byte> bytesToSend, CommEndFlag EF)
        {
            SendBytes(bytesToSend);
            return ReadBytes((ResponseInfo)null);
        }

        /// <summary>
        /// 回复都包在GOT报文里(以 DLE ETX 加2字节结束),所以按GOT结束标记接收,再去掉GOT包头包尾
        /// </summary>
        public override List<byte> ReadBytes(List<byte> bytesToSend, ResponseInfo responseInfo)
        {
            SendBytes(bytesToSend);
            return ReadBytes(responseInfo);
        }

        public override List<byte> ReadBytes(ResponseInfo responseInfo)
        {
            var temp = base.ReadBytes(new CommEndFlag { FixedEndChars = new List<ASCII>() { ASCII.DLE, ASCII.ETX }, EndBytesLength = 2 });
            byte[] buff = null;
            // Replies of 68 bytes or fewer yield null. Otherwise the first 64 and last 4 bytes are
            // dropped, so a 100-byte reply gives the 32 bytes at indices 64 to 95.
            if (temp != null && temp.Count > 68)
            {
                buff = new byte[temp.Count - 68];
                Array.ConstrainedCopy(temp.ToArray(), 64, buff, 0, buff.Length);
            }
            else
            { ScadaExtersion.PrintDebugLine("GOT TCP收到的数据为空"); }
            return buff?.ToList();
        }

        /// <summary>
        /// Removes spaces and colons, then reads each pair of characters as one hex byte. An odd
        /// character count makes the last Substring call throw.
        /// </summary>
        private List<byte> StringToBytes(string byteString)
        {
            var str = byteString.Replace(" ", "");
            str = str.Replace(":", "");
            List<byte> hex = new List<byte>();
            for (int i = 0; i < str.Length; i += 2)
            {
                hex.Add(Convert.ToByte("0x" + str.Substring(i, 2), 16));
            }
            return hex;
        }
    }
}
