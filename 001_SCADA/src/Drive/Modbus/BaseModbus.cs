/*
 * Implements the Modbus master behaviour that the concrete variants share. The constructor
 * registers the address areas a user may name: zero-based letter prefixes such as HR1, one-based
 * numeric forms such as 400001, and dotted bit-in-word forms such as HR0.15. The read and write
 * methods turn those names into commands built by the subclass's CreateCmd and send them through
 * SendCmd or SendWriteCmd. Range reads keep their command in CmdBuffer and store the decoded
 * register map on the returned message as ChildRegs, so a repeated poll can reuse both. A
 * single-bit write inside a word register reads the whole word, changes one bit and writes the
 * word back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SCADA;
using SCADA.Attr;
using SCADA.Comm;

namespace SCADA.Drive.Modbus
{
    public abstract class BaseModbus : BaseProtocol
    {
        /// <summary>
        ///     ModbusASCII读取长度一次,读取一个1000字节会发生丢包状况
        /// </summary>
        private const int BaseReadLength = 50;

        /// <summary>
        /// Subclasses build the frame-specific command here; the callers below then set
        /// ModbusCmdCode, WriteParams, RegArea and RegRange on the returned object.
        /// </summary>
        internal abstract BaseModbusCmd CreateCmd(string regName, DataDirect dataDirect = DataDirect.Read,
            int dataLength = 1);

        /// <summary>
        /// A null or empty address string means device address 0; any other text must parse as an
        /// integer, otherwise int.Parse throws before any area is registered.
        /// </summary>
        protected BaseModbus(IComm comm, string address)
            : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }


        /// <summary>
        /// When true, even a single register value is sent as a multiple-register write; when
        /// false, one value uses the single-register code, and two or more values still use the
        /// multiple-register code.
        /// </summary>
        public bool PriorityMulWrite { get; set; } = true;//多个参数时优先使用多字节写入 

        protected BaseModbus(IComm comm, int address)
            : base(comm, address)
        {
            DeviceAddress = address;
            // Each area pairs a name prefix with either a bit or a 16-bit word layout and a
            // per-request count; ASCII instances get half the count of the other variants (800
            // bits or 50 words, against 1600 bits or 100 words).
            RegAreas.Add(new RegArea
            {
                AreaName = "C",
                AreaDescription = "01 Read Coils (0x) 地址从0开始",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = this is ModbusASCII ? 800 : 1600,
                RegSample = "C1",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            DeviceAddress = address;
            RegAreas.Add(new RegArea
            {
                AreaName = "0",
                AreaDescription = "01 Read Coils (0x) 地址从1开始",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = this is ModbusASCII ? 800 : 1600,
                RegSample = "000001",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "DI",
                AreaDescription = "02 Discrete Inputs (1x) 地址从0开始",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = this is ModbusASCII ? 800 : 1600,
                FourByteSeq = FourByteSeq.ABCD,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegSample = "DI1",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "1",
                AreaDescription = "02 Discrete Inputs (1x) 地址从1开始",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = this is ModbusASCII ? 800 : 1600,
                FourByteSeq = FourByteSeq.ABCD,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegSample = "100001",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x) 地址从0开始",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = this is ModbusASCII ? BaseReadLength : 100,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegSample = "HR1",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            // HR is registered a second time as a MixHex bit area for dotted names like HR0.15,
            // where each word supplies 16 addressable bits.
            RegAreas.Add(new RegArea
            {
                AreaName = "HR",
                AreaDescription = "03 Read Holding Register(4x) 位",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.MixHex,
                OnceReadCnt = this is ModbusASCII ? 800 : 1600,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegSample = "HR0.0~0.15",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            // Numeric names put the table digit first; the read methods build keys from the
            // zero-based index plus 1, so index 0 becomes "4" + "00001" = 400001.
            RegAreas.Add(new RegArea
            {
                AreaName = "4",
                AreaDescription = "03 数据寄存器,地址(400001~465536或40001~4FFFF) 地址从1开始",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = this is ModbusASCII ? BaseReadLength : 100,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegSample = "400001",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "4",
                AreaDescription = "03 数据寄存器,地址(400001.0~465536.15或40001.0~4FFFF.15)位",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.MixHex,
                OnceReadCnt = this is ModbusASCII ? 800 : 1600,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegSample = "400001.0~400001.15",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "IR",
                AreaDescription = "04 Read Discrete Register(3x) 地址从0开始",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = this is ModbusASCII ? BaseReadLength : 100,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegSample = "IR1",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "IR",
                AreaDescription = "04 Read Discrete Register(3x) 位 地址从0开始",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.MixHex,
                OnceReadCnt = this is ModbusASCII ? 800 : 1600,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegSample = "IR0.0~IR0.15",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "3",
                AreaDescription = "04输入寄存器,地址(300001~365536或30001~3FFFF) 地址从1开始",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = this is ModbusASCII ? BaseReadLength : 100,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegSample = "300001",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
            RegAreas.Add(new RegArea
            {
                AreaName = "3",
                AreaDescription = "04输入寄存器,地址(300001.0~365536.15或30001.0~3FFFF.15) 位",
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                AddressType = AddressType.MixHex,
                OnceReadCnt = this is ModbusASCII ? 800 : 1600,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                OCTByteSeq = OCTByteSeq.ABCDEFGH,
                RegSample = "300001.0~300001.15",
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });

            // The LED area has no RegSample and is the one area WriteReg gives its own command
            // code instead of a coil or register write.
            RegAreas.Add(new RegArea
            {
                AreaName = "LED",
                AreaDescription = "WS2812控制",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegDataType = RegDataType.Word,
                OnceReadCnt = this is ModbusASCII ? BaseReadLength : 100,
                TowByteSeq = TowByteSeq.AB,
                FourByteSeq = FourByteSeq.ABCD,
                RegRanges = new List<RegRange>
                {
                    new RegRange(0, 65535)
                }
            });
        }

        /// <summary>
        /// Area and range parsing are delegated to the Modbus string extensions; GetRegRange
        /// ignores addressType, and the MixHex callers below use MobdusDataRegBitParse themselves.
        /// </summary>
        internal override string AreaParse(string regNameRange)
        {
            return regNameRange.Trim().ModbusAreaParse();
        }

        internal override RegRange GetRegRange(string regNameRange, AddressType addressType = AddressType.DEC)
        {
            return regNameRange.ModbusRangeParse();
        }

        #region Write

        /// <summary>
        ///     写寄存器
        /// </summary>
        /// <param name="regName">寄存器名称</param>
        /// <param name="params">可变参数int[]</param>
        /// <returns>true成功，false失败</returns>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // The command length is the number of values, so for coil areas each value is one bit
            // and for word areas one 16-bit register.
            var baseModbusCmd = CreateCmd(regName, DataDirect.Write, @params.Length);
            var regArea = GetRegArea(regName);
            if (regArea.AreaName == "LED")
            {
                baseModbusCmd.ModbusCmdCode = ModbusCmdCode.Ws2812Control;
            }
            else
            {
                // A single value sent to a bit-in-word name goes to WriteBit, which rewrites the
                // whole containing word; several values fall through to the register branch below.
                if (regArea.AddressType == AddressType.MixHex && @params.Length == 1)
                    return WriteBit(regName, @params[0] == 1);
                // Bit areas always use the multiple-coil code, even for one value.
                if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
                    baseModbusCmd.ModbusCmdCode = ModbusCmdCode.WriteMultipleCoil;
                else
                    baseModbusCmd.ModbusCmdCode = PriorityMulWrite || @params.Length > 1
                        ? ModbusCmdCode.WriteMultipleRegister
                        : ModbusCmdCode.WriteSingleRegister;
            }
            baseModbusCmd.WriteParams = @params.ToList();
            return SendWriteCmd(baseModbusCmd);
        }

        protected override ExecuteResult<bool> WriteBit(string regName, bool value)
        {
            // This is a read-modify-write of the containing word: if the parse yields word 3, bit
            // 5, then StartAddress is 3 * 16 + 5 = 53, 53 % 16 = 5, and setting that bit in 0x0001
            // writes back 0x0021.
            if (GetRegArea(regName).AddressType == AddressType.MixHex)
            {
                var modbusDataBitReg = regName.ModbusDataBitRegParse();
                // The hex class also accepts bit numbers A to F, so both HR3.5 and HR3.F reduce to
                // the word name HR3.
                var readRegName = Regex.Replace(regName, @"\.[A-Fa-f0-9]{1,}", "");
                var readReg = (int?)ReadReg(readRegName);
                // A failed read returns false before any write, so the other 15 bits are never
                // overwritten.
                if (!readReg.HasValue) return false;
                var newValue = value
                    ? BitHelper.SetBit(readReg.Value, modbusDataBitReg.StartAddress % 16)
                    : BitHelper.ReSetBit(readReg.Value, modbusDataBitReg.StartAddress % 16);
                return WriteReg(readRegName, newValue);
            }
            // Plain bit areas are written directly as 1 or 0.
            return WriteReg(regName, value ? 1 : 0);
        }

        public override ExecuteResult<bool> SetBit(string regName)
        {
            return WriteBit(regName, true);
        }

        public override ExecuteResult<bool> ResetBit(string regName)
        {
            return WriteBit(regName, false);
        }

        #endregion 写

        #region Read

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            // The key combines DeviceID, the read direction and the exact range text, so a
            // different spelling of the same range builds and caches a second command.
            var cacheName = $"{DeviceID}.{DataDirect.Read}_{regNameRange}";
            var bufferCmd = GetBufferCmd(cacheName);
            if (bufferCmd == null)
            {
                //modbus最后两位是范围
                var wordRangeName= Regex.Replace(regNameRange, @"\.\d{1,2}", "");

                // The dotted one- or two-digit suffixes are stripped first, so HR0.0~HR0.15
                // becomes the word range HR0~HR0 and the command asks for whole words.
                var regRange = wordRangeName.ModbusRangeParse();
                var regArea = GetRegArea(regNameRange);
                // The bit area is linked to the area of its containing word through ParentRegArea;
                // this changes the area object that GetRegArea returned.
                if (regArea.AddressType == AddressType.MixHex) regArea.ParentRegArea = GetRegArea(wordRangeName);
                // The request length is the word count of the range, not the bit count.
                bufferCmd = CreateCmd(wordRangeName, DataDirect.Read, regRange.RangeLength);
                (bufferCmd as BaseModbusCmd).IsFiveBitAddress = regNameRange.IsFivBitAddress();
                bufferCmd.RegArea = regArea;
                bufferCmd.RegRange = regRange;
                // TryAdd leaves an entry added earlier in place; this call still sends the command
                // it just built.
                CmdBuffer.TryAdd(cacheName, bufferCmd);
            }
            // When a send helper hands back the command's earlier ResponseMessage because the
            // reply bytes are unchanged, that message still carries its ChildRegs and they are
            // returned without rebuilding; any error yields an empty map.
            var message = SendCmd(bufferCmd);
            if (message.ChildRegs != null) return message.ChildRegs;
            if (message.ErrorMsg != null) return new Dictionary<string, RegInfo>();

            var regs = new Dictionary<string, RegInfo>();
            var isFiveBitAddress = ((BaseModbusCmd)bufferCmd).IsFiveBitAddress;
            var area = bufferCmd.RegArea;
            var range = bufferCmd.RegRange;
            if (area.AddressType == AddressType.MixHex)
            {
                // Each word expands to 16 keys and reads message.Data at (word - Min) * 16 + bit,
                // so Data must hold 16 entries per word; with Min 5, word 6 bit 3 reads index 19
                // under key HR6.3, or 400007.3 for a numeric name.
                var isNumAddress = IsNumAddress(regNameRange);
                for (var i = range.Min; i <= range.Max; i++)
                {
                    //16位一个地址
                    for (var bit = 0; bit < 16; bit++)
                    {
                        string addr;
                        if (isNumAddress)
                            addr = isFiveBitAddress ? (i + 1).ToString("X4") : (i + 1).ToString("D5");
                        else
                            addr = i.ToString();
                        var key = $"{area.AreaName}{addr}.{bit}";
                        var index = (i - range.Min) * 16 + bit;
                        regs.Add(key, new RegInfo(this, key, area, index)
                        {
                            Value = message.Data[index]
                        });
                    }
                }
            }
            else
            {
                // Taking the smaller of the reply count and the requested length keeps a short
                // reply from indexing past Data; registers missing from the reply are simply left
                // out of the map.
                var count = Math.Min(message.Data.Count, range.RangeLength);
                for (var i = 0; i < count; i++)
                {
                    string key;
                    // With Min 9 and i 0, a numeric name gives "4" + "00010" = 400010, or "4000A"
                    // in the hex form, while a letter name gives HR9.
                    if (IsNumAddress(regNameRange))
                    {
                        if (isFiveBitAddress)
                        {
                            key = area.AreaName + (range.Min + i + 1).ToString("X4");
                        }
                        else
                        {
                            key = area.AreaName + (range.Min + i + 1).ToString("D5");
                        }
                    }
                    else
                    {
                        key = area.AreaName + (range.Min + i);
                    }
                    // Bit areas carry only Value; word areas also copy Short, Int32 and Int64 at
                    // the same index, so the decoder must have filled those lists at least as far
                    // as Data.
                    if (area.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        regs.Add(key, new RegInfo(this, key, area, range.Min + i)
                        {
                            Value = message.Data[i]
                        });
                    }
                    else
                    {
                        regs.Add(key, new RegInfo(this, key, area, range.Min + i)
                        {
                            Value = message.Data[i],
                            Short = message.Short[i],
                            Int32 = message.Int32[i],
                            Int64 = message.Int64[i]
                        });
                    }
                }
            }
            // The map is stored on the message so that a reused message returns it directly
            // through the ChildRegs check above.
            message.ChildRegs = regs;
            return regs;
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            // The key is the name plus the length, with no device ID; the range name is worked out
            // once, then looked up on later calls.
            var cacheName = $"{regName}_{length}";
            if (!RegLenRegRangeName.TryGetValue(cacheName, out var regRangeName))
            {
                var isFiveAddress = regName.IsFivBitAddress();
                if (IsNumAddress(regName))
                {
                    var regArea = GetRegArea(regName);
                    if (regArea.AddressType == AddressType.MixHex)
                    {
                        // Bit index Min plus length - 1 gives the last bit: with Min 3 and length
                        // 20, endAddr is 22, the word is (22 >> 4) + 1 = 2 and the bit is 6,
                        // giving 400002.6 in the decimal form.
                        var endAddr = regName.MobdusDataRegBitParse().Min + length - 1;
                        if (isFiveAddress)
                            regRangeName = regName +
                                           $"~{regArea.AreaName}{(endAddr >> 4) + 1:X4}.{endAddr % 16}";
                        else
                            regRangeName = regName +
                                           $"~{regArea.AreaName}{(endAddr >> 4) + 1:D5}.{endAddr % 16}";
                    }
                    else
                    {
                        // Keys use Min + i + 1, so Min + length is the display name of the last of
                        // length registers: with Min 0 and length 3, 400001 becomes 400001~400003.
                        if (isFiveAddress)
                        {
                            var regRange = regName.ModbusRangeParse();
                            regRangeName = regName + "~" + regArea.AreaName +
                                           $"{regRange.Min + length:X4}";
                        }
                        else
                        {
                            var regRange = regName.ModbusRangeParse();
                            regRangeName = regName + "~" + regArea.AreaName +
                                           $"{regRange.Min + length:D5}";
                        }
                    }
                }
                else
                {
                    if (GetRegArea(regName).AddressType == AddressType.MixHex)
                    {
                        var endAddr = regName.MobdusDataRegBitParse().Min + length - 1;
                        // Letter names stay zero-based: with Min 3 and length 20, endAddr 22 gives
                        // HR0.3~1.6.
                        regRangeName = regName + $"~{endAddr >> 4}.{endAddr % 16}";
                    }
                    else
                    {
                        // For example, HR10 with length 3 becomes HR10~12.
                        regRangeName = regName + "~" + $"{regName.AddrParse() + length - 1}";
                    }
                }
                // Both paths end in the range overload, which does the caching and decoding.
                RegLenRegRangeName.TryAdd(cacheName, regRangeName);
                return ReadNReg(regRangeName);
            }
            return ReadNReg(regRangeName);
        }

        /// <summary>
        /// Builds the name-to-RegInfo map for a range without any I/O, using the same key formats
        /// as ReadNReg; the name is upper-cased first so that lowercase input finds the same area.
        /// </summary>
        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange)) return new Dictionary<string, RegInfo>();
            regNameRange = regNameRange.ToUpper();
            var reg = new Dictionary<string, RegInfo>();
            var regArea = GetRegArea(regNameRange);
            var isFivBitAddress = regNameRange.IsFivBitAddress();
            if (regArea.AddressType == AddressType.MixHex)
            {
                var regRange = regNameRange.MobdusDataRegBitParse();
                // Here the suffix pattern allows zero digits after the dot, so a bare trailing dot
                // is removed as well.
                regArea.ParentRegArea = GetRegArea(Regex.Replace(regNameRange, @"\.\d{0,2}", ""));
                for (var i = regRange.Min; i <= regRange.Max; i++)
                {//16位一个地址
                    // Bit i belongs to word i / 16: bit 35 gives word 2 and bit 3, so the key is
                    // HR2.3, or 400003.3 after the numeric branch adds 1.
                    var index = (i - i % 16) / 16;
                    string key;
                    if (IsNumAddress(regNameRange))
                    {
                        index++;
                        if (isFivBitAddress)
                        {
                            key = regArea.AreaName + index.ToString("X4");
                        }
                        else
                        {
                            key = regArea.AreaName + index.ToString("D5");
                        }
                    }
                    else
                    {
                        key = regArea.AreaName + index;
                    }
                    key += $".{i % 16}";
                    // Indexer assignment overwrites duplicate keys instead of throwing, unlike the
                    // Add calls in ReadNReg; ParentReg describes the whole word under the part of
                    // the key before the dot.
                    reg[key] = new RegInfo(this, key, regArea, i)
                    {
                        ParentReg = new RegInfo(this, key.Split('.')[0], regArea.ParentRegArea, (i - i % 16) / 16)
                    };
                }
            }
            else
            {
                var regRange = GetRegRange(regNameRange);
                for (var i = regRange.Min; i <= regRange.Max; i++)
                {
                    string key;
                    if (IsNumAddress(regNameRange))
                    {
                        if (isFivBitAddress)
                        {
                            // Numeric names get one-based keys: index 0 becomes 400001 in the
                            // decimal form.
                            key = regArea.AreaName + (i + 1).ToString("X4");
                        }
                        else
                        {
                            key = regArea.AreaName + (i + 1).ToString("D5");
                        }
                    }
                    else
                    {
                        key = regArea.AreaName + i;
                    }
                    reg[key] = new RegInfo(this, key, regArea, i);
                }
            }

            return reg;
        }

        /// <summary>
        /// Only a leading digit selects the one-based numeric key formats, as in 400001 against
        /// HR1; an empty name throws on the first-character access.
        /// </summary>
        private bool IsNumAddress(string regName)
        {
            var key = regName[0];
            //48-57 数字0-9
            return (key >= 48 && key <= 57);
        }

        #endregion 读
    }
}
