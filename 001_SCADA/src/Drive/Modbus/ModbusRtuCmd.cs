/*
 * Represents one Modbus RTU request in both directions. The parameterless constructor plus
 * property setters describe a request, and Encoding turns it into bytes. The List<byte>
 * constructor parses a received frame into the same properties so a slave can answer it. Parsing
 * marks the command IsCoded and keeps a copy of the frame, so Encoding returns that copy for reads
 * but rebuilds writes from WriteParams. Addresses and quantities are read and written high byte
 * first, and every encoded frame ends with a CRC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.Drive.Modbus
{
    public class ModbusRtuCmd : BaseModbusCmd
    {
        public ModbusRtuCmd()
        {
        }

        /// <summary>
        /// Expects a whole frame: address, function code, two-byte start address and two-byte
        /// quantity or value. For multiple writes, a byte count follows at index 6 and data starts
        /// at index 7. A frame shorter than six bytes makes the index access or
        /// BitConverter.ToUInt16 throw.
        /// </summary>
        public ModbusRtuCmd(List<byte> bytes)
        {
            IsCoded = true;
            SendByte = new List<byte>(bytes);
            DeviceAddress = bytes[0];

            // Function codes 1 to 4 are treated as reads; every higher code, vendor codes
            // included, is treated as a write.
            if (bytes[1] > 4)
                DataDirect = DataDirect.Write;
            else
                DataDirect = DataDirect.Read;
            ModbusCmdCode = (ModbusCmdCode)(bytes[1]);
            // The two bytes are reversed before BitConverter reads them, so 0x00 0x0A gives 10.
            Address = BitConverter.ToUInt16(bytes.Skip(2).Take(2).Reverse().ToArray(), 0);
            DataLength = BitConverter.ToUInt16(bytes.Skip(4).Take(2).Reverse().ToArray(), 0);
            switch (ModbusCmdCode)
            {
                case ModbusCmdCode.ReadMultipleCoil:
                case ModbusCmdCode.WriteSingleCoil:
                case ModbusCmdCode.WriteMultipleCoil:
                    // AreaName uses the same leading digit as numeric register names: "0" for coil
                    // codes, "1" for input status, "4" for holding-register codes and "3" for
                    // input registers.
                    RegArea = new RegArea()
                    {
                        AreaName = "0",
                    };
                    if (ModbusCmdCode == ModbusCmdCode.WriteMultipleCoil || ModbusCmdCode == ModbusCmdCode.WriteSingleCoil)
                    {
                        byte[] txt;
                        if (ModbusCmdCode == ModbusCmdCode.WriteMultipleCoil)
                        {
                            // The byte count at index 6 decides how many data bytes are taken; for
                            // example, 10 coils arrive as 2 data bytes.
                            txt = bytes.Skip(7).Take(bytes[6]).ToArray();

                        }
                        else
                        {
                            // A single-coil write carries 0xFF00 or 0x0000 in place of a quantity,
                            // so DataLength is forced to 1 and those two bytes become the data.
                            DataLength = 1;
                            txt = bytes.Skip(4).Take(2).ToArray();
                        }
                        WriteParams = new List<int>();
                        // Each data byte expands into eight entries, lowest bit first, so
                        // WriteParams grows in steps of 8 and can be longer than DataLength. For
                        // example, 0x0D gives 1,0,1,1,0,0,0,0, and a single-coil 0xFF00 gives
                        // WriteParams[0] = 1.
                        foreach (var item in txt)
                        {
                            for (int i = 0; i < 8; i++)
                            {
                                WriteParams.Add((item >> i) & 1);
                            }
                        }
                    }
                    break;
                case ModbusCmdCode.ReadInputStatus:
                    RegArea = new RegArea()
                    {
                        AreaName = "1",
                    };
                    break;
                case ModbusCmdCode.ReadMultipleHoldRegister:
                case ModbusCmdCode.WriteSingleRegister:
                case ModbusCmdCode.WriteMultipleRegister:
                    RegArea = new RegArea()
                    {
                        AreaName = "4",
                    };
                    if (ModbusCmdCode == ModbusCmdCode.WriteMultipleRegister || ModbusCmdCode == ModbusCmdCode.WriteSingleRegister)
                    {
                        byte[] txt;

                        if (ModbusCmdCode == ModbusCmdCode.WriteMultipleRegister)
                        {
                            txt = bytes.Skip(7).Take(bytes[6]).ToArray();
                        }
                        else
                        {
                            DataLength = 1;
                            txt = bytes.Skip(4).Take(2).ToArray();
                        }
                        WriteParams = new List<int>();
                        // Register data is read as high-byte-first pairs; for example, 0x01 0x2C
                        // gives 300.
                        for (int i = 0; i < txt.Length; i += 2)
                        {
                            WriteParams.Add(BitConverter.ToUInt16(txt.Skip(i).Take(2).Reverse().ToArray(), 0));
                        }
                    }
                    break;
                case ModbusCmdCode.ReadInputRegister:
                    RegArea = new RegArea()
                    {
                        AreaName = "3",
                    };
                    break;
                // Ws2812Control sets no RegArea here, so the property keeps whatever value it
                // already had.
                case ModbusCmdCode.Ws2812Control:
                    break;
            }
        }

        /// <summary>
        /// Encodes the command as address, function code and start address. A read adds the
        /// quantity; a write adds a body that depends on the function code. The CRC goes last, and
        /// the result is stored in SendByte.
        /// </summary>
        public override List<byte> Encoding()
        {
            List<byte> tmpSendByte;
            // Only parsed reads reuse the stored frame; parsed writes are re-encoded from the
            // decoded WriteParams.
            if (IsCoded && DataDirect == DataDirect.Read)
                return SendByte;
            else
                tmpSendByte = new List<byte> { (byte)DeviceAddress, GetModbusFuctionCode() };

            tmpSendByte.AddRange(BitConverter.GetBytes((ushort)Address).Reverse());
            if (DataDirect == DataDirect.Read)
            {
                tmpSendByte.AddRange(BitConverter.GetBytes((ushort)DataLength).Reverse());

            }
            else if (DataDirect == DataDirect.Write)
            {
                // A single-coil write sends 0xFF00 for any non-zero first value and 0x0000
                // otherwise.
                if (tmpSendByte[1] == (int)ModbusCmdCode.WriteSingleCoil)
                {
                    if (Convert.ToBoolean(WriteParams[0]))
                        tmpSendByte.Add(0xff);
                    else
                        tmpSendByte.Add(0);
                    tmpSendByte.Add(0);
                }
                else if (tmpSendByte[1] == (int)ModbusCmdCode.WriteMultipleCoil)
                {
                    tmpSendByte.AddRange(BitConverter.GetBytes((ushort)DataLength).Reverse());
                    //wireParam 位数组转字节数组 并添加至tmpSendByte
                    BitArray param = new BitArray(WriteParams.Select(x => x != 0).ToArray());

                    // The byte count is Ceiling(Count / 8.0); for example, 9 values need 2 bytes.
                    // Bits are packed lowest first and unused high bits stay 0.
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
                    // For a multiple-coil write, the byte count follows the quantity and precedes
                    // the packed bytes.
                    tmpSendByte.Add((byte)bytesArray.Length);
                    tmpSendByte.AddRange(bytesArray);
                }
                else if (tmpSendByte[1] == (int)ModbusCmdCode.WriteSingleRegister || tmpSendByte[1] == (int)ModbusCmdCode.WriteMultipleRegister || tmpSendByte[1] == (int)ModbusCmdCode.Ws2812Control
                    || tmpSendByte[1] == (int)ModbusCmdCode.InovanceSMWriteMul || tmpSendByte[1] == (int)ModbusCmdCode.InovanceSDWriteMul)
                {
                    // A single-register write has no quantity or byte count, so its value follows
                    // the address directly. The vendor codes in this branch use the
                    // multiple-register layout.
                    if (tmpSendByte[1] != (int)ModbusCmdCode.WriteSingleRegister)
                    {
                        tmpSendByte.AddRange(BitConverter.GetBytes((ushort)DataLength).Reverse());
                        // The byte count comes from DataLength, not from WriteParams.Count; for
                        // example, DataLength 3 gives 6.
                        tmpSendByte.Add((byte)(DataLength * 2));//字节个数
                    }
                    WriteParams.ForEach(t =>
                    {
                        // AB sends each value high byte first; any other sequence keeps
                        // BitConverter's byte order.
                        if (RegArea.TowByteSeq == TowByteSeq.AB)
                            tmpSendByte.AddRange(BitConverter.GetBytes((ushort)t).Reverse());
                        else
                            tmpSendByte.AddRange(BitConverter.GetBytes((ushort)t));
                    });
                }
            }
            // The CRC covers every preceding byte and is appended in BitConverter order.
            tmpSendByte.AddRange(BitConverter.GetBytes((ushort)tmpSendByte.CheckCRC(65535, 0, int.MaxValue)));
            SendByte = tmpSendByte;
            return SendByte;
        }
    }
}
