/*
 * Talks to Delta DVP PLCs with Modbus ASCII frames over a serial port. A tag name such as D100 is
 * split into an area and an address. The area parses as a DVPAddressType, and DVPAddress maps it
 * to a Modbus area and a Modbus address that depends on DVPType. Reads and writes build a
 * ModbusASCIICmd through CreateCmd and send it through SendCmd, which locks the shared comm.
 * GetRegsRange groups the listened registers into polling packages of nearby mapped addresses.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SCADA.Drive.Delta
{
    /// <summary>
    /// 台达DVP CPU 协议
    /// </summary>
    [SCADA.Attr.DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 7, Parity = System.IO.Ports.Parity.Even, StopBits = System.IO.Ports.StopBits.One)]
    [SCADA.Attr.Company("台达(Delta)")]
    [System.ComponentModel.DisplayName("台达DVP CPU(ASCII)")]
    [System.ComponentModel.Description("此协议 支持台达 DVP CPU通信,默认参数 9600,E,7,1,地址是2")]
    public class DVP : BaseProtocol
    {
        public DVP(IComm comm, int address) : base(comm, address)
        {
            TargetDevice = "Delta DVP PLC";

            // X and Y are numbered in octal, so X10 follows X7. The other areas use decimal
            // numbers, and D accepts 0 to 11999.
            this.RegAreas = new List<RegArea>
            {
                new RegArea() { AreaName = "X", RegSample = "X0~X7", AreaDescription = "输入继电器(X)", AddressWidth = AddressWidth.AddressLayoutBit, AddressType = AddressType.OCT, RegDataType = RegDataType.Bit, RegRanges = new List<RegRange>() { new RegRange(0, 255) } },
                new RegArea() { AreaName = "Y", RegSample = "Y0~Y7", AreaDescription = "输出继电器(Y)", AddressWidth = AddressWidth.AddressLayoutBit, AddressType = AddressType.OCT, RegDataType = RegDataType.Bit, RegRanges = new List<RegRange>() { new RegRange(0, 255) } },
                new RegArea() { AreaName = "S", RegSample = "S0", AreaDescription = "继电器(S)", AddressWidth = AddressWidth.AddressLayoutBit, AddressType = AddressType.DEC, RegDataType = RegDataType.Bit, RegRanges = new List<RegRange>() { new RegRange(0, 1023) } },
                new RegArea() { AreaName = "T", RegSample = "T0", AreaDescription = "定时器触点(T)", AddressWidth = AddressWidth.AddressLayoutBit, AddressType = AddressType.DEC, RegDataType = RegDataType.Bit, RegRanges = new List<RegRange>() { new RegRange(0, 1023) } },
                new RegArea() { AreaName = "TC", RegSample = "TC0", AreaDescription = "定时器当前值(TC)", AddressWidth = AddressWidth.AddressLayoutInt16, AddressType = AddressType.DEC, RegDataType = RegDataType.Word,FourByteSeq=FourByteSeq.ABCD,OCTByteSeq=OCTByteSeq.ABCDEFGH, RegRanges = new List<RegRange>() { new RegRange(0, 1023) } },
                new RegArea() { AreaName = "C", RegSample = "C0", AreaDescription = "计数器触点(C)", AddressWidth = AddressWidth.AddressLayoutBit, AddressType = AddressType.DEC, RegDataType = RegDataType.Bit, RegRanges = new List<RegRange>() { new RegRange(0, 1023) } },
                new RegArea() { AreaName = "CC", RegSample = "CC0", AreaDescription = "计数器当前值(CC)", AddressWidth = AddressWidth.AddressLayoutInt16, AddressType = AddressType.DEC, RegDataType = RegDataType.Word,FourByteSeq=FourByteSeq.ABCD,OCTByteSeq=OCTByteSeq.ABCDEFGH, RegRanges = new List<RegRange>() { new RegRange(0, 1023) } },
                new RegArea(){ AreaName="M",RegSample="M0", AreaDescription="继电器(M)", AddressWidth=AddressWidth.AddressLayoutBit, AddressType=AddressType.DEC,RegDataType=RegDataType.Bit,RegRanges=new List<RegRange>(){ new RegRange(0,4095)} },
                new RegArea(){ AreaName="D",RegSample="D0", AreaDescription="寄存器(D)", AddressWidth=AddressWidth.AddressLayoutInt16, AddressType=AddressType.DEC,RegDataType=RegDataType.Word,TowByteSeq=TowByteSeq.AB,FourByteSeq=FourByteSeq.CDAB,OCTByteSeq=OCTByteSeq.EFGHABCD,RegRanges=new List<RegRange>(){ new RegRange(0,11999)} },
            };
        }

        /// <summary>
        /// 自适应 DVP PLC 类型
        /// </summary>
        internal DVPTypes DVPType { get; set; } = DVPTypes.DVPEX2;

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            // The area is looked up from the range, and the start and length are parsed in that
            // area's number base.
            var binfo = GetRegArea(regNameRange);
            var physicAddr = TagExtersion.RangeParse(regNameRange, binfo.AddressType);
            string cmdKey = $"{this.DeviceID}.{DataDirect.Read}_{regNameRange}";
            // Commands are cached per device and range, so repeated reads of the same range reuse
            // one command.
            var cmd = GetBufferCmd(cmdKey);
            if (cmd == null)
            {
                cmd = CreateCmd(regNameRange, DataDirect.Read, physicAddr.RangeLength);
                cmd.RegRange = physicAddr;
                CmdBuffer.TryAdd(cmdKey, cmd);
            }
            var message = SendCmd(cmd);
            var nRegs = new Dictionary<string, RegInfo>();

            // Only as many registers are returned as both the reply holds and the range asks for.
            for (int i = 0; i < System.Math.Min(message.Data.Count, physicAddr.RangeLength); i++)
            {
                // Names are rebuilt in the area's number base, so octal areas produce names like
                // X10 after X7.
                var rname = binfo.AreaName + TagExtersion.IntToAddr((physicAddr.Min + i), binfo.AddressType);
                if (binfo.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    nRegs.Add(rname, new RegInfo(this, rname, binfo, physicAddr.Min + i) { Value = message.Data[i] });
                }
                else
                {
                    // Word areas also carry the 32-bit and 64-bit views of each position; bit
                    // areas carry only the raw value.
                    nRegs.Add(rname, new RegInfo(this, rname, binfo, physicAddr.Min + i) { Value = message.Data[i], Int32 = message.Int32[i], Int64 = message.Int64[i] });
                }
            }
            return nRegs;
        }

        internal virtual BaseModbusCmd CreateCmd(string RegName, DataDirect DataDirect = DataDirect.Read, int DataLength = 1)
        {
            string areaname = TagExtersion.AreaParse(RegName);
            var regarea = GetRegArea(areaname);
            // The area name must parse as a DVPAddressType, or Enum.Parse throws.
            var dvpArea = (DVPAddressType)Enum.Parse(typeof(DVPAddressType), areaname);
            var modbusArea = DVPAddress.DVPAreaMap[dvpArea];

            BaseModbusCmd cmd = new ModbusASCIICmd()
            {
                DeviceAddress = this.DeviceAddress,
                RegArea = modbusArea,
                DataDirect = DataDirect,
                DataLength = DataLength,
                Address = DVPAddress.GetDVPAddress(this.DVPType, dvpArea, TagExtersion.AddrParse(RegName, regarea.AddressType))
            };
            return cmd;
        }

        /// <summary>
        /// 写位
        /// </summary>
        public override ExecuteResult<bool> ResetBit(string regName)
        {
            var cmd = CreateCmd(regName, DataDirect.Write, 1);
            cmd.WriteParams = new List<int> { 0 };
            // A single-coil write with value 0 clears the bit.
            cmd.ModbusCmdCode = ModbusCmdCode.WriteSingleCoil;
            return SendWriteCmd(cmd);
        }

        /// <summary>
        /// 写位
        /// </summary>
        public override ExecuteResult<bool> SetBit(string regName)
        {
            var cmd = CreateCmd(regName, DataDirect.Write, 1);
            cmd.WriteParams = new List<int> { 1 };
            // A single-coil write with value 1 sets the bit.
            cmd.ModbusCmdCode = ModbusCmdCode.WriteSingleCoil;
            return SendWriteCmd(cmd);
        }

        /// <summary>
        /// 写多个寄存器或线圈（8 个寄存器或位）
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            var cmd = CreateCmd(regName, DataDirect.Write, @params.Length);
            var ragArea = GetRegArea(regName);
            // For MixHex areas, a single value is written as one bit, with 1 meaning set.
            if (ragArea.AddressType == AddressType.MixHex && @params.Length == 1)
                return WriteBit(regName, @params[0] == 1);

            if (ragArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                cmd.ModbusCmdCode = ModbusCmdCode.WriteMultipleCoil;
            }
            else
            {
                // Word areas take a multiple-register write; bit areas take a multiple-coil write.
                cmd.ModbusCmdCode = ModbusCmdCode.WriteMultipleRegister;
            }
            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            var message = new ModbusASCIIMessage(this, cmd.RegArea);
            // Locking Comm keeps a request and its reply together when the port is shared.
            lock (Comm)
            {
                // The reply is read up to CR LF, which ends a Modbus ASCII frame.
                message.MessageBody = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0D, 0x0A } });
            }
            return message;
        }

        /// <summary>
        /// 临近地址,范围过滤,附带计算连续轮询
        /// </summary>
        /// <param name="regs"></param>
        /// <returns></returns>
        protected override List<ListenPackage> GetRegsRange(Dictionary<string, RegInfo> regs)
        {
            var regareas = regs.GroupBy(t => t.Value.AreaName).Select(g => GetRegArea(g.Key)).ToList();
            var packages = new List<ListenPackage>();
            foreach (var item in regareas)
            {
                // Logical and mapped addresses are sorted separately. Pairing them by index relies
                // on the mapping keeping their order.
                var addrs = regs.Where(t => t.Value.AreaName == item.AreaName).Select(t => t.Value.Address).OrderBy(t => t).ToList();
                var addrsDvp = regs.Where(t => t.Value.AreaName == item.AreaName).Select(t => DVPAddress.GetDVPAddress(this.DVPType, (DVPAddressType)Enum.Parse(typeof(DVPAddressType), t.Value.AreaName), t.Value.Address)).OrderBy(t => t).ToList();
                for (int i = 0; i < addrs.Count; i++)
                {
                    var startAddr = addrsDvp[i];
                    // The segment holds every mapped address up to start plus OnceReadCnt minus 1,
                    // counting from the list's beginning. Its size is therefore the index of its
                    // last member plus one.
                    var segment = addrsDvp.Where(t => t <= startAddr + item.OnceReadCnt - 1).OrderBy(t => t).ToList();
                    var endAddr = segment[segment.Count - 1];
                    packages.Add(new ListenPackage()
                    {
                        StartReg = regs.Where(t => t.Value.AreaName == item.AreaName && t.Value.Address == addrs[i]).FirstOrDefault().Key,
                        RegArea = item,
                        ReadLength = endAddr - startAddr + 1,
                        ContinuousNG = 0,
                        Regs = regs.Values.Where(t => t.AreaName == item.AreaName && DVPAddress.GetDVPAddress(this.DVPType, (DVPAddressType)Enum.Parse(typeof(DVPAddressType), t.AreaName), t.Address) >= startAddr && DVPAddress.GetDVPAddress(this.DVPType, (DVPAddressType)Enum.Parse(typeof(DVPAddressType), t.AreaName), t.Address) <= endAddr).ToList()
                    });
                    // Jumps to the segment's last index so the loop's increment starts at the
                    // first address outside the window. For example, with OnceReadCnt 10 and
                    // mapped addresses 100, 103 and 112, one package reads 100 to 103 with length
                    // 4, and a second reads 112 with length 1.
                    i = segment.Count - 1;
                }
            }
            return packages;
        }
    }
}
