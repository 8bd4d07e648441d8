using SCADA.Comm;
using SCADA.Drive.Modbus;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.Drive.Yaskawa
{
    /// <summary>
    /// MemoBus协议
    /// </summary>
    public abstract class BaseMemoBus : BaseYaskawaProtocol
    {
        protected abstract override BaseMessage SendCmd(BaseCmd cmd);

        /// <summary>
        /// Keyed by MemoBus area name; each value is the Modbus area a command is sent to. IB maps
        /// to discrete inputs, IW and IL to input registers, MB to coils, and MW and ML to holding
        /// registers. The keys are the same six areas the constructor keeps, so CreateCmd's lookup
        /// finds every area the constructor leaves in RegAreas; any other name would throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, RegArea> memobusToModbusReg = new Dictionary<string, RegArea>(){
            {"IB",new RegArea(){AreaName="DI",AreaDescription= "02 Discrete Inputs (1x)",
                                     AddressWidth=AddressWidth.AddressLayoutBit,
                                     RegDataType=RegDataType.Bit,
                                     FourByteSeq = FourByteSeq.ABCD,
                                     OCTByteSeq = OCTByteSeq.ABCDEFGH,
                                     RegRanges=new List<RegRange>(){ new RegRange(0,65535)}}},
            {"IW",new RegArea(){AreaName="IR",AreaDescription= "04 Read Discrete Register(3x)",
                                     AddressWidth=AddressWidth.AddressLayoutInt16,
                                     RegDataType=RegDataType.Word,TowByteSeq =TowByteSeq.AB,FourByteSeq = FourByteSeq.ABCD,
                                     OCTByteSeq = OCTByteSeq.ABCDEFGH,
                                     RegRanges=new List<RegRange>(){ new RegRange(0,65535)}}},
            {"IL",new RegArea(){AreaName="IR",AreaDescription= "04 Read Discrete Register(3x)",
                                     AddressWidth=AddressWidth.AddressLayoutInt16,
                                     RegDataType=RegDataType.Word,FourByteSeq = FourByteSeq.ABCD,
                                     OCTByteSeq = OCTByteSeq.ABCDEFGH,
                                     RegRanges=new List<RegRange>(){ new RegRange(0,65535)}}},
            {"MB",new RegArea(){AreaName="C",AreaDescription= "01 Read Coils (0x)",
                                     AddressWidth=AddressWidth.AddressLayoutBit,
                                     RegDataType=RegDataType.Bit,
                                     RegRanges=new List<RegRange>(){ new RegRange(0,65535)}}},
            {"MW",new RegArea(){AreaName="HR",AreaDescription= "03 Read Holding Register(4x)",
                                     AddressWidth=AddressWidth.AddressLayoutInt16,
                                     RegDataType=RegDataType.Word,
                                     TowByteSeq =TowByteSeq.AB,
                                     FourByteSeq = FourByteSeq.ABCD,
                                     OCTByteSeq = OCTByteSeq.ABCDEFGH,
                                     RegRanges=new List<RegRange>(){ new RegRange(0,65535)}}},
            {"ML",new RegArea(){AreaName="HR",AreaDescription= "03 Read Holding Register(4x)",
                                     AddressWidth=AddressWidth.AddressLayoutInt16,
                                     RegDataType=RegDataType.Word,
                                     FourByteSeq = FourByteSeq.ABCD,
                                     OCTByteSeq = OCTByteSeq.ABCDEFGH,
                                     RegRanges=new List<RegRange>(){ new RegRange(0,65535)}}},
        };




        //构造函数
        public BaseMemoBus(IComm comm, int address, CodeType codeType) : base(comm, address)
        {
            CodeType = codeType;
            // Walks backwards so that RemoveAt does not shift entries not yet visited. Of the
            // fifteen areas set by BaseYaskawaProtocol, only IB, IW, IL, MB, MW and ML survive.
            for (int i = RegAreas.Count - 1; i >= 0; i--)
            {
                var reg = RegAreas[i];
                if (!reg.AreaName.StartsWith("I") && !reg.AreaName.StartsWith("M"))
                {
                    RegAreas.RemoveAt(i);
                }
                else if (reg.AddressType == AddressType.MixHex)
                {
                    // Bit areas (the MixHex ones) get 1600 addresses per request against 100 for
                    // word areas, both divided by codeType's numeric value, so a larger value
                    // means smaller batches.
                    reg.OnceReadCnt = 1600 / (int)codeType;
                }
                else
                {
                    reg.OnceReadCnt = 100 / (int)codeType;
                }
            }
        }
        //构造函数
        public BaseMemoBus(IComm comm, string address, CodeType codeType) : this(comm, int.Parse(address), codeType)
        {
        }

        protected override BaseCmd CreateCmd(string tagName, DataDirect dataDirect = DataDirect.Read, int dataLength = 1)
        {
            RegArea regArea = GetRegArea(tagName.AreaParse());
            int addr;
            // Bit tags are read as hex and mapped to a linear bit index: "MB0010A" → 0x10A = 266 →
            // 10·16 + 10 = 170. Word tags use the decimal number after the area letters.
            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                // 10进制寄存器
                addr = GetMixHexAddress(tagName.RangeParse(AddressType.HEX).Min);
            }
            else
            {
                addr = tagName.AddrParse();
            }
            // From here regArea is the Modbus area. The width test above used the MemoBus area,
            // while the command carries the Modbus one.
            regArea = memobusToModbusReg[regArea.AreaName];
            if (CodeType == CodeType.ASCII)
            {
                return new Modbus.ModbusASCIICmd
                {
                    DeviceAddress = DeviceAddress,
                    RegArea = regArea,
                    DataDirect = dataDirect,
                    DataLength = dataLength,
                    Address = addr

                };
            }
            else if (CodeType == CodeType.Bin)
            {

                return new Modbus.ModbusRtuCmd
                {
                    DeviceAddress = DeviceAddress,
                    RegArea = regArea,
                    DataDirect = dataDirect,
                    DataLength = dataLength,
                    Address = addr
                };
            }
            return null;
        }
        public override ExecuteResult<bool> SetBit(string regName)
        {
            // Writes one value with the single-coil function; the cast relies on CreateCmd having
            // built one of the two Modbus command types above.
            BaseCmd cmd = (CreateCmd(regName, DataDirect.Write));
            cmd.WriteParams = new List<int>() { 1 };
            ((BaseModbusCmd)cmd).ModbusCmdCode = ModbusCmdCode.WriteSingleCoil;
            return SendWriteCmd(cmd);
        }
        public override ExecuteResult<bool> ResetBit(string regName)
        {
            BaseCmd cmd = (CreateCmd(regName, DataDirect.Write));
            cmd.WriteParams = new List<int>() { 0 };
            ((BaseModbusCmd)cmd).ModbusCmdCode = ModbusCmdCode.WriteSingleCoil;
            return SendWriteCmd(cmd);
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            BaseCmd cmd = CreateCmd(regName, DataDirect.Write, @params.Length);
            // Bit-width areas are written with the multiple-coil function and all other areas with
            // multiple-register; the number of values sets the command length.
            if (GetRegArea(regName).AddressWidth == AddressWidth.AddressLayoutBit)
            {
                ((BaseModbusCmd)cmd).ModbusCmdCode = ModbusCmdCode.WriteMultipleCoil;
            }
            else
            {
                ((BaseModbusCmd)cmd).ModbusCmdCode = ModbusCmdCode.WriteMultipleRegister;
            }
            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }
    }
}
