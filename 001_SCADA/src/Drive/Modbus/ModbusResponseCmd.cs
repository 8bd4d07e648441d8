/*
 * Builds the reply frame that a Modbus RTU slave sends back for a request it has already parsed.
 * ModbusSlaveRtu.ExcuteCmd copies the request's fields into an instance. It then either sets
 * ErrorCode or replaces WriteParams with the values read, and Encoding turns the result into
 * bytes. A zero ErrorCode gives a normal reply and any other value gives an exception reply. In
 * both cases a CRC is appended and the frame is stored in SendByte.
 */
using SCADA.Attr;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.Drive.Modbus
{
    internal class ModbusResponseCmd : BaseModbusCmd
    {

        /// <summary>
        /// The frame starts with the device address and function code, followed by a body chosen by
        /// DataDirect and the function code, and ends with the CRC. An already-coded read returns
        /// its stored bytes unchanged.
        /// </summary>
        public override List<byte> Encoding()
        {
            List<byte> tmpSendByte;
            if (IsCoded && DataDirect == DataDirect.Read)
                return SendByte;
            else
                tmpSendByte = new List<byte> { (byte)DeviceAddress, GetModbusFuctionCode() };
            if (ErrorCode == 0)
            {
                if (DataDirect == DataDirect.Write)
                {
                    // The start address is written by reversing BitConverter's bytes, so it goes
                    // out high byte first on little-endian hosts, as Modbus requires.
                    tmpSendByte.AddRange(BitConverter.GetBytes((ushort)Address).Reverse());
                    // A single write is answered with an echo of its value, a multiple write with its quantity.
                    if (tmpSendByte[1] == (int)ModbusCmdCode.WriteSingleCoil)
                        tmpSendByte.AddRange(new byte[] { (byte)(WriteParams[0] != 0 ? 0xff : 0), 0 });
                    else if (tmpSendByte[1] == (int)ModbusCmdCode.WriteSingleRegister)
                        tmpSendByte.AddRange(BitConverter.GetBytes((ushort)WriteParams[0]).Reverse());
                    else
                        tmpSendByte.AddRange(BitConverter.GetBytes((ushort)DataLength).Reverse());
                }
                else if (DataDirect == DataDirect.Read)
                {
                    if (tmpSendByte[1] == (int)ModbusCmdCode.WriteSingleCoil)
                    {
                        if (Convert.ToBoolean(WriteParams[0]))
                            tmpSendByte.Add(0xff);
                        else
                            tmpSendByte.Add(0);
                        tmpSendByte.Add(0);
                    }
                    else if (tmpSendByte[1] == (int)ModbusCmdCode.ReadMultipleCoil || tmpSendByte[1] == (int)ModbusCmdCode.ReadInputStatus)
                    {
                        // Coil and input-status replies pack one bit per value, lowest bit first,
                        // and zero-fill the last byte. For example, values 1,0,1,1,0,0,0,0,1 give
                        // byte count 2 followed by 0x0D and 0x01.
                        BitArray param = new BitArray(WriteParams.Select(x => x != 0).ToArray());
                        byte[] bytesArray = new byte[(int)Math.Ceiling(WriteParams.Count / 8.0)];
                        for (int bytes = 0; bytes < bytesArray.Length; bytes++)
                        {
                            byte buildbyte = 0;
                            for (int bit = 0; bit < 8; bit++)
                            {
                                if (bytes * 8 + bit >= param.Length)
                                    break;
                                buildbyte |= (byte)((param[bytes * 8 + bit] ? 1 : 0) << bit);
                            }
                            bytesArray[bytes] = buildbyte;
                        }
                        tmpSendByte.Add((byte)bytesArray.Length);
                        tmpSendByte.AddRange(bytesArray);
                    }
                    else if (tmpSendByte[1] == (int)ModbusCmdCode.ReadMultipleHoldRegister || tmpSendByte[1] == (int)ModbusCmdCode.ReadInputRegister)
                    {
                        // For example, DataLength 3 gives byte count 6, then three 16-bit values.
                        // TowByteSeq.AB sends each value high byte first; any other setting keeps
                        // BitConverter's order.
                        tmpSendByte.Add((byte)(DataLength * 2));//字节个数
                        WriteParams.ForEach(t =>
                        {
                            if (RegArea.TowByteSeq == TowByteSeq.AB)
                                tmpSendByte.AddRange(BitConverter.GetBytes((ushort)t).Reverse());
                            else
                                tmpSendByte.AddRange(BitConverter.GetBytes((ushort)t));
                        });
                    }
                }
            }
            else
            {
                // An exception reply sets the top bit of the function code and appends the code.
                // For example, function 0x03 with ErrorCode 0x02 becomes 0x83 0x02 before the CRC.
                tmpSendByte[1] = (byte)(tmpSendByte[1] + 0x80);
                tmpSendByte.Add(ErrorCode);
            }
            // The CRC is computed over every byte built so far and appended in BitConverter order.
            tmpSendByte.AddRange(BitConverter.GetBytes((ushort)tmpSendByte.CheckCRC(65535, 0, int.MaxValue)));
            SendByte = tmpSendByte;
            return SendByte;
        }
        /// <summary>
        /// Modbus exception code for the reply; 0 means success. ExcuteCmd sets 0x02 when the area
        /// has no listened registers and 0x03 when there are too few write values.
        /// </summary>
        internal byte ErrorCode { get; set; }
    }
}
