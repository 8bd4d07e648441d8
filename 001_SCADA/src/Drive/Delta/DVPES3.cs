using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SCADA.Drive.Delta
{
    /// <summary>
    /// 台达变量地址
    /// </summary>
    public static class DVPAddress
    {
        internal static int GetDVPAddress(DVPTypes dVPTypes, DVPAddressType addressType, int address)
        {
            foreach (var addr in DVPAddressShift[dVPTypes][addressType])
            {
                if (addr.Key.Min <= address && addr.Key.Max >= address)
                {
                    return addr.Value + (address - addr.Key.Min);
                }
            }
            throw new Exception("DVP 地址没有找到");
        }
        internal static Dictionary<DVPTypes, Dictionary<DVPAddressType, Dictionary<RegRange, int>>> DVPAddressShift =
            new Dictionary<DVPTypes, Dictionary<DVPAddressType, Dictionary<RegRange, int>>>
            {
                {
                    DVPTypes.DVPEX2, new Dictionary<DVPAddressType, Dictionary<RegRange, int>>
                    {
                        { DVPAddressType.S , new Dictionary<RegRange, int>{ { new RegRange(0, 1023),0 } } },
                        { DVPAddressType.X , new Dictionary<RegRange, int>{ { new RegRange(0, 255),1024 } } },
                        { DVPAddressType.Y , new Dictionary<RegRange, int>{ { new RegRange(0, 255),1280 } } },
                        { DVPAddressType.T , new Dictionary<RegRange, int>{ { new RegRange(0, 255),1536 } } },
                        { DVPAddressType.TC , new Dictionary<RegRange, int>{ { new RegRange(0, 255),1536 } } },
                        { DVPAddressType.M , new Dictionary<RegRange, int>{ { new RegRange(0, 1535),2048 }, { new RegRange(1536, 10000),45056 } } },
                        { DVPAddressType.C , new Dictionary<RegRange, int>{ { new RegRange(0, 255),3584 } } },
                        { DVPAddressType.CC , new Dictionary<RegRange, int>{ { new RegRange(0, 255),3584 } } },
                        { DVPAddressType.D , new Dictionary<RegRange, int>{ { new RegRange(0, 4095),4096 }, { new RegRange(4096, 36864),36864 } } },
                    }
                },
                {
                    DVPTypes.AH500, new Dictionary<DVPAddressType, Dictionary<RegRange, int>>
                    {
                        { DVPAddressType.X , new Dictionary<RegRange, int>{ { new RegRange(0, 255),24576 } } },
                        { DVPAddressType.Y , new Dictionary<RegRange, int>{ { new RegRange(0, 255),40960 } } },
                        { DVPAddressType.M , new Dictionary<RegRange, int>{ { new RegRange(0, 8191),0 } } },
                        { DVPAddressType.SM , new Dictionary<RegRange, int>{ { new RegRange(0, 2047),16384 } } },
                        { DVPAddressType.SR , new Dictionary<RegRange, int>{ { new RegRange(0, 2047),49152 } } },
                        { DVPAddressType.D , new Dictionary<RegRange, int>{ { new RegRange(0, 32767),0 } } },
                        { DVPAddressType.S , new Dictionary<RegRange, int>{ { new RegRange(0, 2047),20480 } } },
                        { DVPAddressType.T , new Dictionary<RegRange, int>{ { new RegRange(0, 2047),57344 } } },
                        { DVPAddressType.TC , new Dictionary<RegRange, int>{ { new RegRange(0, 2047),57344 } } },
                        { DVPAddressType.C , new Dictionary<RegRange, int>{ { new RegRange(0, 2047),61440 } } },
                        { DVPAddressType.CC , new Dictionary<RegRange, int>{ { new RegRange(0, 2047),61440 } } },
                        { DVPAddressType.E , new Dictionary<RegRange, int>{ { new RegRange(0, 31),65024 } } },
                    }
                }
            };
        internal static Dictionary<DVPAddressType, RegArea> DVPAreaMap = new Dictionary<DVPAddressType, RegArea>
        {
            {
                DVPAddressType.M, new RegArea
                {
                    AreaName = "C",AreaDescription= "01 Read Coils (0x)",AddressWidth=AddressWidth.AddressLayoutBit,
                    RegDataType = RegDataType.Bit, OnceReadCnt = 800,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },
            {
                DVPAddressType.SM, new RegArea
                {
                    AreaName = "C",AreaDescription= "01 Read Coils (0x)",AddressWidth=AddressWidth.AddressLayoutBit,
                    RegDataType = RegDataType.Bit, OnceReadCnt = 800,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },
            {
                DVPAddressType.S, new RegArea
                {
                    AreaName = "C",AreaDescription= "01 Read Coils (0x)",AddressWidth=AddressWidth.AddressLayoutBit,
                    RegDataType = RegDataType.Bit, OnceReadCnt = 800,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },
            {
                DVPAddressType.C, new RegArea
                {
                    AreaName = "C",AreaDescription= "01 Read Coils (0x)",AddressWidth=AddressWidth.AddressLayoutBit,
                    RegDataType = RegDataType.Bit, OnceReadCnt = 800,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },
            {
                DVPAddressType.CC, new RegArea
                {
                    AreaName = "HR",AreaDescription= "03 Read Holding Register(4x)",AddressWidth=AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word, OnceReadCnt = 50,TowByteSeq=TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,OCTByteSeq=OCTByteSeq.ABCDEFGH,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },
            {
                DVPAddressType.T, new RegArea
                {
                    AreaName = "C",AreaDescription= "01 Read Coils (0x)",AddressWidth=AddressWidth.AddressLayoutBit,
                    RegDataType = RegDataType.Bit, OnceReadCnt = 800,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },
            {
                DVPAddressType.TC, new RegArea
                {
                    AreaName = "HR",AreaDescription= "03 Read Holding Register(4x)",AddressWidth=AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word, OnceReadCnt = 50,TowByteSeq=TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,OCTByteSeq=OCTByteSeq.ABCDEFGH,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },
            {
                DVPAddressType.X, new RegArea
                {
                    AreaName = "DI",AreaDescription= "02 Discrete Inputs (1x)",AddressWidth=AddressWidth.AddressLayoutBit,
                    RegDataType = RegDataType.Bit, OnceReadCnt = 800,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },
            {
                DVPAddressType.Y, new RegArea
                {
                    AreaName = "C",AreaDescription= "01 Read Coils (0x)",AddressWidth=AddressWidth.AddressLayoutBit,
                    RegDataType = RegDataType.Bit, OnceReadCnt = 800,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },{
                DVPAddressType.D, new RegArea
                {
                    AreaName = "HR",AreaDescription= "03 Read Holding Register(4x)",AddressWidth=AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word, OnceReadCnt = 50,TowByteSeq=TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,OCTByteSeq=OCTByteSeq.ABCDEFGH,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },{
                DVPAddressType.SR, new RegArea
                {
                    AreaName = "HR",AreaDescription= "03 Read Holding Register(4x)",AddressWidth=AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word, OnceReadCnt = 50,TowByteSeq=TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,OCTByteSeq=OCTByteSeq.ABCDEFGH,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            },{
                DVPAddressType.E, new RegArea
                {
                    AreaName = "HR",AreaDescription= "03 Read Holding Register(4x)",AddressWidth=AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word, OnceReadCnt = 50,TowByteSeq=TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,OCTByteSeq=OCTByteSeq.ABCDEFGH,RegRanges= new List<RegRange> { new RegRange(0,65535) }
                }
            }
        };
    }
    [Company("台达(Delta)")]
    [DisplayName("台达DPV-ES3 CPU(TCP)")]
    [Description("此协议 支持台达 DVP-ESxxx CPU通信,默认端口 502")]
    [DefaultCommWay(typeof(TcpComm), Port = 502)]
    public class DVPES3 : AH500
    {
        public DVPES3(IComm comm, int address) : base(comm, address)
        {
            TargetDevice = "Delta DVPES3 PLC";
            DVPType = DVPTypes.AH500;
        }
    }
    [Company("台达(Delta)")]
    [DisplayName("台达DVP CPU(RTU)")]
    [Description("此协议 支持台达 DVP CPU通信,默认参数 9600,E,8,1")]
    [DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 8, Parity = System.IO.Ports.Parity.Even, StopBits = System.IO.Ports.StopBits.One)]
    public class DVPRtu : DVP
    {
        public DVPRtu(IComm comm, int address) : base(comm, address)
        {
            CodeType = CodeType.Bin;
        }

        internal override BaseModbusCmd CreateCmd(string RegName, DataDirect DataDirect = DataDirect.Read, int DataLength = 1)
        {
            var area = TagExtersion.AreaParse(RegName);
            var regArea = GetRegArea(area);
            var dVPAddressType = (DVPAddressType)Enum.Parse(typeof(DVPAddressType), area);
            var dVPArea = DVPAddress.DVPAreaMap[dVPAddressType];
            var address = DVPAddress.GetDVPAddress(DVPType, dVPAddressType, TagExtersion.AddrParse(RegName, regArea.AddressType));
            return new ModbusRtuCmd()
            {
                DeviceAddress = DeviceAddress,
                RegArea = dVPArea,
                DataDirect = DataDirect,
                DataLength = DataLength,
                Address = address
            };
        }
        protected override BaseMessage SendCmd(BaseCmd cmd) =>
            ModbusHelper.ModbusRtuSendCmd(this, Comm, cmd);
    }
    [Company("台达(Delta)")]
    [DisplayName("台达DVP CPU(TCP)")]
    [Description("此协议 支持台达 DVP CPU通信,默认端口 502")]
    public class DVPTcp : DVPRtu
    {
        private int cmdIndex = 1;
        public DVPTcp(IComm comm, int address) : base(comm, address)
        {
            CodeType = CodeType.Bin;
        }
        protected override BaseMessage SendCmd(BaseCmd cmd) => ModbusHelper.ModbusTcpSendCmd(this, Comm, cmd, ref cmdIndex);
    }
}
