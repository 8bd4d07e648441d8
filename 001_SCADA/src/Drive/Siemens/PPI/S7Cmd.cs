/*
 * Builds a PPI frame that reads or writes S7-200 registers over a serial link. Encoding fills a
 * fixed template with the device address, transport size, count, area code and a three-byte bit
 * offset. When writing it then appends the data. It closes the frame with the length bytes, a
 * checksum and the end byte. The result is kept in SendByte, and reads that were already coded
 * reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SCADA.Drive.Siemens.S7Comm;

namespace SCADA.Drive.Siemens.PPI
{
    public class S7Cmd : BaseCmd
    {
        internal S7Type S7Type { get; set; }

        public override List<byte> Encoding()
        {
            // Writes are rebuilt every time because their values change between calls.
            if (IsCoded && DataDirect == DataDirect.Read)
            {
                return SendByte;
            }

            var frame = new List<byte>
            {
                0x68, 0x1B, 0x1B, 0x68, 0x02, 0x00, 0x6C, 0x32, 0x01, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x0E, 0x00, 0x00, 0x04, 0x01, 0x12, 0x0A, 0x10
            };
            // Byte 4 holds the target station address.
            frame[4] = (byte)DeviceAddress;
            if (DataDirect == DataDirect.Write)
            {
                frame[6] = 0x7C;
                frame[17] = 0x05;
            }

            bool isTimerOrCounter = RegArea.AreaName == "T" || RegArea.AreaName == "C";
            if (isTimerOrCounter)
            {
                frame.Add(AreaCode(RegArea.AreaName));
            }
            else
            {
                // Reads use the parent area's width because bit reads fetch whole bytes; writes
                // use the area itself.
                RegArea sizeArea = DataDirect == DataDirect.Read ? RegArea.ParentRegArea : RegArea;
                switch (sizeArea.AddressWidth)
                {
                    case AddressWidth.AddressLayoutBit:
                        frame.Add(0x01);
                        break;
                    case AddressWidth.AddressLayoutByte:
                        frame.Add(0x02);
                        break;
                    case AddressWidth.AddressLayoutInt16:
                        frame.Add(0x04);
                        break;
                    case AddressWidth.AddressLayoutInt32:
                        frame.Add(0x06);
                        break;
                }
            }

            frame.Add(0x00);
            // The count is cast to one byte, so only its low eight bits are sent.
            frame.Add((byte)DataLength);
            frame.Add(0x00);
            frame.Add((byte)(RegArea.ParentRegArea.AreaName.StartsWith("V") ? 0x01 : 0x00));
            frame.Add(AreaCode(DataDirect == DataDirect.Read ? RegArea.ParentRegArea.AreaName : RegArea.AreaName));

            // Bit writes, timers and counters give the address directly. Everything else is a byte
            // address turned into bits, so Address 10 gives 80.
            int offset = (RegArea.AddressWidth == AddressWidth.AddressLayoutBit && DataDirect == DataDirect.Write) || isTimerOrCounter
                ? Address
                : Address * 8;
            // Keeps the low three bytes in big-endian order, so 80 becomes 00 00 50.
            List<byte> offsetBytes = BitConverter.GetBytes(offset).ToList();
            offsetBytes.Reverse();
            offsetBytes.RemoveAt(0);
            frame.AddRange(offsetBytes);

            if (DataDirect == DataDirect.Write)
            {
                frame.Add(0x00);
                frame.Add((byte)(RegArea.AddressWidth == AddressWidth.AddressLayoutBit ? 0x03 : 0x04));
                // The width's enum value is used as a bit count, so three 16-bit values give 48.
                int bitLength = (byte)RegArea.AddressWidth * DataLength;
                frame.Add((byte)(bitLength >> 8));
                frame.Add((byte)bitLength);

                var data = new List<byte>();
                foreach (int value in WriteParams)
                {
                    if (isTimerOrCounter)
                    {
                        // Timer values go out as four big-endian bytes and counter values as two,
                        // each after a leading 0x00.
                        List<byte> bytes = RegArea.AreaName == "T"
                            ? BitConverter.GetBytes(value).Reverse().ToList()
                            : BitConverter.GetBytes((short)value).Reverse().ToList();
                        bytes.Insert(0, 0x00);
                        data.AddRange(bytes);
                        continue;
                    }

                    switch (RegArea.AddressWidth)
                    {
                        case AddressWidth.AddressLayoutBit:
                            frame[16] = 0x05;
                            data.Add((byte)value);
                            break;
                        case AddressWidth.AddressLayoutByte:
                            // Byte 16 becomes 4 plus the number of data bytes, so 3 bytes give 7;
                            // bit writes always use 5.
                            frame[16] = (byte)(4 + DataLength);
                            data.Add((byte)value);
                            break;
                        case AddressWidth.AddressLayoutInt16:
                            frame[16] = (byte)(4 + DataLength * 2);
                            data.AddRange(BitConverter.GetBytes((short)value).Reverse());
                            break;
                        case AddressWidth.AddressLayoutInt32:
                            frame[16] = (byte)(4 + DataLength * 4);
                            data.AddRange(BitConverter.GetBytes(value).Reverse());
                            break;
                    }
                }
                frame.AddRange(data);
            }

            // Bytes 1 and 2 both hold the frame length after the four-byte header. The checksum
            // covers the bytes from index 4 onward, and 0x16 ends the frame.
            frame[1] = (byte)(frame.Count - 4);
            frame[2] = frame[1];
            frame.Add(ScadaExtersion.CheckSum(frame, 4, int.MaxValue));
            frame.Add(0x16);
            SendByte = frame;
            return SendByte;
        }

        private static byte AreaCode(string areaName)
        {
            // Looks up the area code by enum name, ignoring case. A name that is not a member
            // makes Enum.Parse throw.
            return (byte)(S7AddressType)Enum.Parse(typeof(S7AddressType), areaName, true);
        }
    }
}
