/*
 * Encodes one SLMP binary read or write into SendByte. The frame is an eleven-byte header whose
 * bytes 7 and 8 receive the length, then the command, two subcommand bytes, a three-byte start,
 * the device code, a two-byte count and, for writes, the packed values. Every field comes from
 * RegArea.ParentRegArea and RegRange.ParentRegRang, so both must be set before Encoding runs.
 * Multi-byte numbers go low byte first.
 */
using System;
using System.Collections.Generic;

namespace SCADA.Drive.Mitsubishi.SLMP
{
    internal class SLMPBinCmd : BaseCmd
    {
 
        ///组报文
        public override List<byte> Encoding()
        {
            // Only reads are served from SendByte; a write is rebuilt every time.
            if (IsCoded && DataDirect == DataDirect.Read)
                return SendByte;
            var sendBody = new List<byte>();
            sendBody.AddRange(new List<byte>()
            {
                0x50, 0x00, 0x00, 0xFF, 0xFF, 0x03, 0x00, 0x0C,
                0x00, 0x00, 0x00
            });
            var sendData = new List<byte>();
            //批量读取
            sendData.Add(0x01);
            // The second byte is 0x04 for a read and 0x14 for a write; the byte before it is the
            // same for both.
            sendData.Add((byte)(DataDirect == DataDirect.Read ? 0x04 : 0x14));

            // Each path emits exactly two subcommand bytes. Half-byte areas give 0x01, 0x00. Int16
            // areas add 0x00 and jump on to give 0x00, 0x00. Bit, Byte and Int32 areas add both
            // zeros in the shared case. Any other width throws.
            switch (RegArea.ParentRegArea.AddressWidth)
            {
                case AddressWidth.AddressLayoutHalfByte:
                    sendData.Add(0x01);//子命令
                    goto case AddressWidth.AddressLayoutBit;
                case AddressWidth.AddressLayoutInt16:
                    sendData.Add(0x00);//子命令
                    goto case AddressWidth.AddressLayoutBit;
                case AddressWidth.AddressLayoutBit:
                case AddressWidth.AddressLayoutByte:
                case AddressWidth.AddressLayoutInt32:
                    if (RegArea.ParentRegArea.AddressWidth != AddressWidth.AddressLayoutHalfByte && RegArea.ParentRegArea.AddressWidth != AddressWidth.AddressLayoutInt16)
                        sendData.Add(0x00);//子命令
                    sendData.Add(0x00);//子命令
                    // The start comes from the whole-word range, not from the requested bits.
                    var tempAdd = RegRange.ParentRegRang.Min;
                    if (RegArea.ParentRegArea.RegDataType == RegDataType.Bit && DataDirect == DataDirect.Read)
                    {
                        tempAdd -= tempAdd % 16;//补对齐一个字的
                        // With ParentRegRang.Min 20 and RegRange.Max 40 the start becomes 16 and
                        // DataLength becomes ceil(25 / 16) * 16 = 32. DataLength is overwritten on
                        // the command itself.
                        DataLength =(int)(Math.Ceiling((RegRange.Max - tempAdd + 1) * 1D / 16D) * 16D);
                    }
                    // The start goes out as three bytes, low first: 0x012345 gives 0x45, 0x23,
                    // 0x01, and any higher bits are dropped.
                    for (int i = 0; i < 3; i++)
                    {
                        sendData.Add((byte)((tempAdd >> 8 * i) & 0xFF));
                    }
                    // The indexer throws KeyNotFoundException when the parent area's name has no
                    // device code.
                    sendData.Add(SoftCodeDic[RegArea.ParentRegArea.AreaName]);
                    // The count goes out as two bytes, low first, so only the low 16 bits of
                    // DataLength are sent.
                    for (byte i = 0; i < 2; i++)
                    {
                        sendData.Add((byte)((DataLength >> 8 * i) & 0xFF));
                    }
                    if (DataDirect == DataDirect.Write)
                    {
                        // A write whose WriteParams is null or empty throws instead of sending.
                        if (WriteParams?.Count > 0)
                        {
                            switch (RegArea.ParentRegArea.RegDataType)
                            {
                                case RegDataType.Byte:
                                    foreach (var param in WriteParams)
                                        sendData.Add((byte)(param & 0xFF));
                                    break;
                                case RegDataType.DoubleWord:
                                    foreach (var param in WriteParams)
                                    {
                                        for (byte i = 0; i < 4; i++)
                                            sendData.Add((byte)((param >> 8 * i) & 0xFF));
                                    }
                                    break;
                                case RegDataType.Bit:
                                    // Bit values are packed two per byte with the first of each
                                    // pair in the high nibble, so 1, 0 gives 0x10.
                                    for (var i = 0; i < WriteParams.Count; i += 2)
                                    {
                                        if (i + 2 > WriteParams.Count)
                                        {
                                            sendData.Add((byte)((WriteParams[i] << 4) | 1));
                                        }
                                        else
                                        {
                                            sendData.Add((byte)((WriteParams[i] << 4) | WriteParams[i + 1]));
                                        }
                                    }
                                    break;
                                // Each word sends its low 16 bits, low first, so 0x1234 gives
                                // 0x34, 0x12. Byte keeps only the low byte, and DoubleWord sends
                                // four bytes.
                                case RegDataType.Word:
                                    foreach (var param in WriteParams)
                                    {
                                        for (byte i = 0; i < 2; i++)
                                            sendData.Add((byte)((param >> 8 * i) & 0xFF));
                                    }
                                    break;
                                // Other data types add no values, so the frame carries the count
                                // alone.
                                default:
                                    break;
                            }
                        }
                        else
                            throw new Exception($"写指令没有要写入的数据");
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // The length covers sendData plus the two bytes at indices 9 and 10. A word read has
            // ten bytes of sendData, which gives 12, equal to the 0x0C already in place.
            sendBody[7] = (byte)((sendData.Count + 2) & 0xFF);//字节长度低位
            sendBody[8] = (byte)(((sendData.Count + 2) >> 8) & 0xFF);//字节长度高位
            sendBody.AddRange(sendData);
            SendByte = sendBody;
            return SendByte;
        }

        protected readonly Dictionary<string, byte> SoftCodeDic = new Dictionary<string, byte>
        {
            {"SM", 0x91 },
            {"SD", 0xA9 },
            {"X", 0x9C },
            {"Y", 0x9D },
            {"M", 0x90 },
            { "L", 0x92 },
            { "F", 0x93 },
            { "V", 0x94 },
            { "B", 0xA0 },
            { "D", 0xA8 },
            { "W", 0xB4 },
            { "TS", 0xC1 },
            { "TC", 0xC0},
            { "TN", 0xC2},
            { "SS", 0xC7},
            { "SC", 0xC6 },
            { "SN", 0xC8},
            { "CS", 0xC4},
            { "CC", 0xC3},
            { "CN", 0xC5},
            { "SB", 0xA1 },
            { "SW", 0xB5 },
            { "S", 0x98 },
            { "DX", 0xA2 },
            { "DY", 0xA3 },
            { "Z",0xCC },
            { "R", 0xAF },
            { "ZR",0xB0 }
        };
    }
}
