/*
 * Builds the binary request frame for one read or write and stores it in SendByte. The frame is a
 * fixed header carrying NetID and the device address, then a body with command bytes, the device
 * code from softCodeDic, the start address, and either a count or the values to write. The body's
 * length is written just ahead of the body. A read with IsCoded set returns the stored frame
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace SCADA.Drive.Mitsubishi.QPLC
{
    public class QCmd : BaseCmd
    {
        internal QModel Model { get; set; }
        internal QModelType QModelType;
        internal static int flagIndex = 102;
        public int NetID { get; set; } = 2;
        public override List<byte> Encoding()
        {
            if (IsCoded && DataDirect == DataDirect.Read)
                return SendByte;
            var sendByte = new List<byte>()
            {
                0x51, //副标题
                0x01, //网络编号
            };
            //MC协议
            if (QModelType == QModelType.IO)
            {
                // An IO model repeats the two bytes 0x51, 0x01 here. A QModelType that is neither
                // IO nor CPU adds neither pair, so its header is two bytes shorter.
                sendByte.Add(0x51);
                sendByte.Add(0x01);
            }
            else if (QModelType == QModelType.CPU)
            {
                sendByte.Add(0x57); //57-标准二进制   58-ASCII扩展模式
                sendByte.Add(0x00); //0:有和校验 01:无和校验
            }
            sendByte.Add(0x67); //监视定时器

            // NetID and DeviceAddress are cast to byte, so only their low eight bits are sent.
            sendByte.AddRange(new List<byte>()
            {
                0x00, 0x00, 0x11, 0x11, 0x07, 0x00, (byte)NetID, (byte)DeviceAddress, 0xFF, 0x03,
                (byte)NetID, 0x40, 0xFE,
                0x03, 0x00, 0x00
            });
            var sendBody = new List<byte>
            {
                0x1C,
                0x08,
                0x0A,
                0x08,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x04,
            };
            //批量读取
            if (DataDirect == DataDirect.Read)
            {
                sendBody.AddRange(new List<byte>()
                {
                    0x04, 0x01
                });
            }
            //批量写入
            else
            {
                sendBody.AddRange(new List<byte>()
                {
                    0x14, 0x02
                });
            }
            sendBody.Add(0x00);
            if (DataDirect == DataDirect.Write)
            {
                sendBody.AddRange(new List<byte>()
                {
                    0x00, 0x00, 0x00,
                });
                // In a write, bit-width areas get 0x00, 0x01 here and every other width gets 0x01,
                // 0x00.
                sendBody.AddRange((RegArea.AddressWidth != AddressWidth.AddressLayoutBit) ? new List<byte>() { 0x01, 0x00 }:new List<byte>() { 0x00, 0x01 });
            }
            else
                sendBody.Add(0x00);
            // The dictionary indexer throws KeyNotFoundException for an area name that is not a
            // key, such as "S" or "DX", which this table lacks.
            sendBody.AddRange(new List<byte>()
            {
                0x00, 0x00, softCodeDic[RegArea.AreaName], 0x00
            });


            bool bitRead = DataDirect == DataDirect.Read && RegArea.ParentRegArea.RegDataType == RegDataType.Bit;//位软元件按字读取,从对齐的字开始
            // Example: Address 37 in a bit read sends start 32. BitConverter yields the four bytes
            // of the int in the machine's byte order.
            sendBody.AddRange(BitConverter.GetBytes(bitRead ? Address - Address % 16 : Address));
            if (DataDirect == DataDirect.Read)
            {
                // With Address 37 and DataLength 20 the count is (5 + 20 + 15) / 16 = 2 words,
                // covering bits 32 to 63 and so bits 37 to 56. Other reads send DataLength as a
                // short.
                sendBody.AddRange(BitConverter.GetBytes((short)(bitRead ? (Address % 16 + DataLength + 15) / 16 : DataLength)));
            }
            else
            {
                sendBody.AddRange(new List<byte>() { 0, 0, 0, 0 });
                // Each write value is truncated to a short and sent as two bytes, after the four
                // zero bytes above.
                WriteParams.ForEach(t =>
                {
                    sendBody.AddRange(BitConverter.GetBytes((short)t));
                });
            }
            // The length is taken from sendBody only after the body is complete, so anything added
            // to sendBody must be added before this line.
            sendByte.AddRange(BitConverter.GetBytes((short)sendBody.Count));//表示请求数据长度
            sendByte.AddRange(sendBody);
            SendByte = sendByte;
            return SendByte;
        }
        private readonly Dictionary<string, byte> softCodeDic = new Dictionary<string, byte>
        {
            {"SM",0x91 },
            {"SD", 0xA9 },
            {"X",0x9C },
            {"Y",0x9D },
            {"M", 0x90 },
            { "L", 0x92 },
            { "F",0x93 },
            { "V",0x94 },
            { "B",0xA0 },
            { "D", 0xA8 },
            { "W",0xB4 },
            { "TS", 0xC1 },
            { "TC",0xC0},
            { "TN",0xC2},
            { "SS",0xC7},
            { "SC", 0xC6 },
            { "SN",0xC8},
            { "CS",0xC4},
            { "CC",0xC3},
            { "CN",0xC5},
            { "SB",0xA1 },
            { "SW",0xB5 },
        };
    }
}
