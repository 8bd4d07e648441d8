/*
 * Maps AC800 register names (IX and QX bits, MW words and MW word.bit, SM, SD) onto Modbus
 * function codes, and turns range strings into read and write commands. The constructor replaces
 * the inherited area table. CreateCmd copies an area and picks the function code from the area
 * name and the direction. ReadNReg(range) builds a command once, caches it in CmdBuffer under the
 * device ID and range text, and expands the reply into RegInfo entries keyed by register name.
 * ReadNReg(name, length) turns a start name and a count into a range string, caches that string in
 * RegLenRegRangeName and passes it to ReadNReg(range).
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using SCADA.Attr;
using SCADA.Drive.Siemens;
using System.Text.RegularExpressions;

namespace SCADA.Drive.Inovance
{
    [Company("汇川(Inovance)")]
    [DisplayName("汇川 AC800(ModbusTcp)")]
    [Description("此协议 支持汇川AC800系列 使用PLC上自带的以太网口")]
    [DefaultCommWay(typeof(TcpComm), Port = 502)]
    public class AC8000ModbusTcp : ModbusTcp
    {
        /// <summary>
        /// An empty or null address becomes device address 0. Any other text goes through
        /// int.Parse, which throws if the text is not a whole number.
        /// </summary>
        public AC8000ModbusTcp(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address)) { }
        Dictionary<string, string> ModbusToAc800 = new Dictionary<string, string>()
        {
            {"HR","MW" },
            {"DI","IX" },
            {"C","QX" },
        };
        Dictionary<string, string> Ac800ToModbus = new Dictionary<string, string>()
        {
            {"MW","HR"},
            {"IX","DI" },
            {"QX","C" },
        };

        public AC8000ModbusTcp(IComm CommWay, int Address) : base(CommWay, Address)
        {
            this.TargetDevice = "AC800";
            this.CodeType = CodeType.Bin;

            // Empties the list so it holds only the six areas added below, not any set up by the
            // base constructor.
            this.RegAreas.Clear();

            // IX and QX use MixOct names of the form byte.bit with bits 0–7. ReadNReg and
            // GetRegistersByRangeName turn a name into the flat bit index byte*8+bit, so IX2.4
            // becomes 20.
            this.RegAreas.Add(new RegArea() { AreaName = "IX", AreaDescription = "IX", AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, TowByteSeq = TowByteSeq.AB, FourByteSeq = FourByteSeq.CDAB, ASCIITowByteSeq = TowByteSeq.AB, ASCIIFourByteSeq = FourByteSeq.CDAB, AddressType = AddressType.MixOct,OnceReadCnt = 1600, RegSample = "IX0.0~1.0", RegRanges = new List<RegRange> { new RegRange(0, 32767) } });
            this.RegAreas.Add(new RegArea() { AreaName = "QX", AreaDescription = "QX", AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, TowByteSeq = TowByteSeq.AB, FourByteSeq = FourByteSeq.CDAB, ASCIITowByteSeq = TowByteSeq.AB, ASCIIFourByteSeq = FourByteSeq.CDAB, AddressType = AddressType.MixOct,OnceReadCnt = 1600, RegSample = "QX0.0~1.0", RegRanges = new List<RegRange> { new RegRange(0, 32767) } });
            // Two entries share the name MW. This one is the word view ("MW1~10"). The next one is
            // a bit view written as word.bit with bits 0–15, which CreateCmd gives an MW word
            // parent area.
            this.RegAreas.Add(new RegArea() { AreaName = "MW", AreaDescription = "MW寄存器", AddressWidth = AddressWidth.AddressLayoutInt16, RegDataType = RegDataType.Word, TowByteSeq = TowByteSeq.AB, FourByteSeq = FourByteSeq.CDAB, ASCIITowByteSeq = TowByteSeq.AB, ASCIIFourByteSeq = FourByteSeq.CDAB, OnceReadCnt = 120, RegSample = "MW1~10", RegRanges = new List<RegRange> { new RegRange(0, 32767) } });
            this.RegAreas.Add(new RegArea() { AreaName = "MW", AreaDescription = "MW寄存器位", AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, TowByteSeq = TowByteSeq.AB, AddressType = AddressType.MixHex, FourByteSeq = FourByteSeq.CDAB, ASCIITowByteSeq = TowByteSeq.AB, ASCIIFourByteSeq = FourByteSeq.CDAB, OnceReadCnt = 1600, RegSample = "MW0.0~MW0.15", RegRanges = new List<RegRange> { new RegRange(0, 32767) } });
            // SM and SD accept addresses 0–8000 only, and CreateCmd gives them their own Inovance
            // read and write codes instead of the standard Modbus ones.
            this.RegAreas.Add(new RegArea() { AreaName = "SM", AreaDescription = "SM寄存", AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, TowByteSeq = TowByteSeq.AB, FourByteSeq = FourByteSeq.CDAB, ASCIITowByteSeq = TowByteSeq.AB, ASCIIFourByteSeq = FourByteSeq.CDAB, OnceReadCnt = 120, RegSample = "SM1~10", RegRanges = new List<RegRange>() { new RegRange(0, 8000) } });
            this.RegAreas.Add(new RegArea() { AreaName = "SD", AreaDescription = "SD寄存", AddressWidth = AddressWidth.AddressLayoutInt16, RegDataType = RegDataType.Word, TowByteSeq = TowByteSeq.AB, FourByteSeq = FourByteSeq.CDAB, ASCIITowByteSeq = TowByteSeq.AB, ASCIIFourByteSeq = FourByteSeq.CDAB, OnceReadCnt = 120, RegSample = "SD1~10", RegRanges = new List<RegRange>() { new RegRange(0, 8000) } });
        }

        /// <summary>
        /// Builds a fresh copy of the area for each command, so settings attached to the command,
        /// such as ParentRegArea, do not land on the shared RegAreas entry. The copy does not carry
        /// over the ASCII byte orders, the sample text or the ranges.
        /// </summary>
        internal BaseModbusCmd CreateCmd(string regName, RegArea regArea, DataDirect dataDirect = DataDirect.Read, int dataLength = 1)
        {
            var cArea = new RegArea()
            {
                AreaName = regArea.AreaName,
                AreaDescription = regArea.AreaDescription,
                AddressWidth = regArea.AddressWidth,
                RegDataType = regArea.RegDataType,
                OnceReadCnt = regArea.OnceReadCnt,
                TowByteSeq = regArea.TowByteSeq,
                FourByteSeq = regArea.FourByteSeq,
                OCTByteSeq = regArea.OCTByteSeq,
                AddressType = regArea.AddressType
            };
            // Only the MW bit view is MixHex. Giving it a word parent tells the command that the
            // bits are read through MW holding registers, 120 words at a time.
            if (regArea.AddressType == AddressType.MixHex)
            {
                cArea.ParentRegArea = new RegArea()
                {
                    AreaName = "MW",
                    AreaDescription = "MW寄存器",
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    TowByteSeq = TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    ASCIITowByteSeq = TowByteSeq.AB,
                    ASCIIFourByteSeq = FourByteSeq.CDAB,
                    OnceReadCnt = 120
                };
            }

            var cmd = new ModbusRtuCmd()
            {
                DeviceAddress = this.DeviceAddress,
                RegArea = cArea,
                DataDirect = dataDirect,
                DataLength = dataLength,
                Address = regName.ModbusAddrParse()
            };

            // Function codes follow the area name. On a read, MW uses holding registers, QX coils,
            // IX input status, and SD/SM their Inovance codes. The write branch has no IX case, so
            // a write to IX leaves ModbusCmdCode at its default.
            if (dataDirect == DataDirect.Read)
            {

                if (regArea.AreaName == "MW")
                {
                    cmd.ModbusCmdCode = ModbusCmdCode.ReadMultipleHoldRegister;
                }
                else if (regArea.AreaName == "SD")
                {
                    cmd.ModbusCmdCode = ModbusCmdCode.InovanceSDReadMul;
                }
                else if (regArea.AreaName == "SM")
                {
                    cmd.ModbusCmdCode = ModbusCmdCode.InovanceSMReadMul;
                }
                else if (regArea.AreaName == "QX")
                {
                    cmd.ModbusCmdCode = ModbusCmdCode.ReadMultipleCoil;
                }
                else if (regArea.AreaName == "IX")
                {
                    cmd.ModbusCmdCode = ModbusCmdCode.ReadInputStatus;
                }
            }
            else
            {
                if (regArea.AreaName == "MW")
                {
                    cmd.ModbusCmdCode = ModbusCmdCode.WriteMultipleRegister;
                }
                else if (regArea.AreaName == "SD")
                {
                    cmd.ModbusCmdCode = ModbusCmdCode.InovanceSDWriteMul;
                }
                else if (regArea.AreaName == "SM")
                {
                    cmd.ModbusCmdCode = ModbusCmdCode.InovanceSMWriteMul;
                } 
                else if (regArea.AreaName == "QX")
                {
                    cmd.ModbusCmdCode = ModbusCmdCode.WriteMultipleCoil;
                }
            }

            return cmd;
        }

        /// <summary>
        /// Each distinct range string is turned into a command only once. Later calls with the same
        /// text reuse the buffered command and only resend it.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            var cmdKey = $"{this.DeviceID}.{DataDirect.Read}_{regNameRange}";
            var cmd = this.GetBufferCmd(cmdKey);
            if (cmd == null)
            {
                // Strips ".n" bit suffixes of one or two digits, so "MW3.5~4.2" becomes "MW3~4".
                // This lets the word range of a bit request be parsed as plain Modbus addresses.
                var temp = Regex.Replace(regNameRange, @"\.\d{1,2}", "");
                var regArea = GetRegArea(regNameRange);
                // For IX/QX the request is widened to whole 16-bit blocks. Bits 20–40 give
                // startAddr 1 and endAddr 2, so the command starts at bit 16 with length
                // (2-1+1)*16 = 32, and RegRange is stored as 16..32.
                if (regArea.AddressType == AddressType.MixOct)
                {
                    var range = regNameRange.S7BitRegRangeParse();
                    var startAddr = (range.StartAddr - range.StartAddr % 16) / 16;
                    var endAddr = (range.EndAddr - range.EndAddr % 16) / 16;
                    cmd = this.CreateCmd($"{regArea.AreaName}{startAddr * 16}", regArea, DataDirect.Read, (endAddr - startAddr + 1) * 16);
                    cmd.RegRange = new RegRange(startAddr * 16, endAddr *16);
                }
                else
                {
                    // Every other area, including the MW bit view, is read as the word range with
                    // the bit suffixes removed. "MW2.3~3.6" therefore reads words 2–3 with
                    // RangeLength 2.
                    var regRange = temp.ModbusRangeParse();
                    cmd = this.CreateCmd(temp, regArea, DataDirect.Read, regRange.RangeLength);
                    cmd.RegRange = regRange;
                }
                CmdBuffer.TryAdd(cmdKey, cmd);
            }


            var msg = this.SendCmd(cmd);
            // A failed exchange yields an empty dictionary rather than null, so callers can
            // enumerate the result without a null check.
            if (msg.ErrorMsg == null)
            {
                Dictionary<string, RegInfo> values = new Dictionary<string, RegInfo>();
                // For MW bits, msg.Data is indexed as one entry per bit, 16 per word, counted from
                // the first word read. Range MW2~3 yields MW2.0 … MW3.15 from Data[0] to Data[31].
                // Every bit of every word read is returned, not only the requested ones.
                if (cmd.RegArea.AddressType == AddressType.MixHex)
                {
                    for (int i = cmd.RegRange.Min; i <= cmd.RegRange.Max; i++)
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            var regName = $"{cmd.RegArea.AreaName}{i}.{j}";
                            var realAddress = i * 16 + j;
                            values.Add(regName, new RegInfo(this, regName, cmd.RegArea, realAddress) { Value = msg.Data[realAddress - cmd.RegRange.Min * 16] });
                        }
                    }
                }
                else if (cmd.RegArea.AddressType == AddressType.MixOct)
                {
                    // Takes cmd.Address as the first bit of the block and walks whole bytes. With
                    // Address 16 and DataLength 32 it walks bytes 2 through 5 and yields IX2.0 …
                    // IX5.7 from Data[0] to Data[31].
                    for (int i = (cmd.Address / 8); i < ((cmd.Address + cmd.DataLength) / 8); i++)
                    {
                        for (int j = 0; j < 8; j++)
                        {
                            var regName = $"{cmd.RegArea.AreaName}{i}.{j}";
                            var realAddress = i * 8 + j;
                            values.Add(regName, new RegInfo(this, regName, cmd.RegArea, realAddress) { Value = msg.Data[realAddress - cmd.Address] });
                        }
                    }
                }
                else
                {
                    // Stops at whichever is shorter, the reply data or the requested range, so a
                    // short reply gives fewer entries instead of an index error.
                    for (int i = 0; i < Math.Min(msg.Data.Count, cmd.RegRange.RangeLength); i++)
                    {
                        var addr = cmd.RegRange.Min + i;
                        var regName = $"{cmd.RegArea.AreaName}{addr}";
                        if (cmd.RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                        {
                            values.Add(regName, new RegInfo(this, regName, cmd.RegArea, addr) { Value = msg.Data[i] });
                        }
                        else
                        {
                            // Word registers take their value from four parallel lists in the
                            // message at the same index: Value, Short, Int32 and Int64.
                            values[regName] = new RegInfo(this, regName, cmd.RegArea, addr)
                            {
                                Value = msg.Data[i],
                                Short = msg.Short[i],
                                Int32 = msg.Int32[i],
                                Int64 = msg.Int64[i],
                            };
                        }
                    }
                }

                return values;
            }
            else
            {
                return new Dictionary<string, RegInfo>();
            }
        }

        /// <summary>
        /// Turns a start name plus a count into a range string and caches that string per name and
        /// length. The work then goes to ReadNReg(range), which has its own command cache.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            var key = $"{regName}_{length}";
            if (!RegLenRegRangeName.TryGetValue(key, out string regNameRange))
            {
                var regArea = GetRegArea(regName);
                if (regArea.AddressType == AddressType.MixHex)
                {
                    // Treats the parsed Min as a flat bit index, word*16+bit. If MW2.3 gives 35, a
                    // length of 20 ends at bit 54, and 54>>4 = 3 with 54%16 = 6, so the range is
                    // "MW2.3~3.6".
                    var endAddr = regName.MobdusDataRegBitParse().Min + length - 1;
                    regNameRange = regName + string.Format("~{0}.{1}", endAddr >> 4, endAddr % 16);
                }
                else if (regArea.AddressType == AddressType.MixOct)
                {
                    // Same idea with 8 bits per byte. IX1.2 is bit 10, a length of 10 ends at bit
                    // 19, and the range becomes "IX1.2~2.3".
                    var endAddr = regName.S7BitRegRangeParse().StartAddr + length - 1;
                    regNameRange = regName + string.Format("~{0}.{1}", endAddr >> 3, endAddr % 8);
                }
                else
                {
                    // Plain word areas add the count to the decimal address, so "MW10" with a
                    // length of 5 becomes "MW10~14".
                    regNameRange = regName + "~" + string.Format("{0}", regName.AddrParse(AddressType.DEC) + length - 1);
                }
                RegLenRegRangeName.TryAdd(key, regNameRange);
                return this.ReadNReg(regNameRange);
            }
            return this.ReadNReg(regNameRange);
        }

        /// <summary>
        /// Writes are built fresh on every call and not cached, and the command length equals the
        /// number of values passed.
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            var regArea = GetRegArea(regName);
            BaseModbusCmd cmd = null;
            // A single value to an MW bit goes through WriteBit. Only 1 sets the bit, and any
            // other value clears it. Several values fall through and are encoded with the MW
            // register write code.
            if (regArea.AddressType == AddressType.MixHex && @params.Length == 1)
                return WriteBit(regName, @params[0] == 1);

            if (regArea.AddressType == AddressType.MixOct)
            {
                // IX/QX names are turned into their flat bit index for the command, so "QX1.2" is
                // sent as QX10.
                var regRange = regName.S7BitRegRangeParse();
                cmd = this.CreateCmd($"{regArea.AreaName}{regRange.StartAddr}", regArea, DataDirect.Write, @params.Length);
            }
            else
            {
                cmd = this.CreateCmd(regName, regArea, DataDirect.Write, @params.Length);
            }

            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }


        /// <summary>
        /// Expands a range string into one RegInfo per register name without touching the device.
        /// An empty or null string gives an empty dictionary.
        /// </summary>
        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange))
                return new Dictionary<string, RegInfo>();

            // Upper-cases the text so lower-case names such as "ix0.0~1.0" match the area names.
            regNameRange = regNameRange.ToUpper();
            var registers = new Dictionary<string, RegInfo>();
            var regArea = GetRegArea(regNameRange);
            if (regArea.AddressType == AddressType.MixOct)
            {
                var regRange = regNameRange.S7BitRegRangeParse();
                // Walks flat bit indexes and splits each into byte and bit. "IX0.6~1.1" covers
                // bits 6–9 and yields IX0.6, IX0.7, IX1.0 and IX1.1.
                for (int i = regRange.StartAddr; i <= regRange.EndAddr; i++)
                {
                    var shortAddr = (i - (i % 8)) / 8;
                    var regName = regArea.AreaName + shortAddr;
                    regName += $".{i % 8}";
                    registers[regName] = new RegInfo(this, regName, regArea, i);
                }
            }
            else
            {
                registers = base.GetRegistersByRangeName(regNameRange);
            }

            return registers;

        }
    }
}
