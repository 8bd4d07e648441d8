using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using System;
using System.ComponentModel;
using System.IO.Ports;

namespace SCADA.Drive.XinJie
{
    [Company("信捷(XINJIE)")]
    [DisplayName("信捷PLC XD/XL CPU(ASCII)")]
    [Description("此协议 支持台达 DVP CPU通信,默认参数 9600,E,7,1,地址是2")]
    [DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 7, Parity = Parity.Even, StopBits = StopBits.One)]
    public class XinJieASCII : BaseXinJie
    {
        /// <summary>
        /// 独立的 Modbus ASCII 协议无需多寄存器访问
        /// Modbus核心数据 [2F,30,31,35,46,35,36,35,38,36,38,34,30,38,45,36,36,36,36,38,30,35,39,37,37,45,36,33,36,44,33,34,42,42,+2]=33
        /// 读取modbus请求应答 核心数据 ：[2F,30,31,33,41,30,31,30,38,30,30,31,37,37,45,35,30,31,35,46,30,34]= 22
        /// 写入modbus请求应答 核心数据 [2F,30,31,36,41,43,31,35,45,30,30,35,37,34,31,46,32,36,31,41,30,33,33,44,43,46,32,36]=28
        /// 
        /// ex01: 读取请求：；/01;03;A001;0001;77E5;EOT (0x2F 0x30 0x31 0x33 0x41 0x30 0x31 0x30 0x38 0x30 0x30 0x31 0x37 0x37 0x45 0x35 0x30 0x31 0x35 0x46 0x30 0x34 0x03)
        /// ex02: 写入请求：； /01 ;06 ;AC15 ;0057 ;41F2 ;61A0 ;33DC; F26 EOT(0x2F 0x30 0x31 0x36 0x41 0x43 0x31 0x35 0x45 0x30 0x30 0x35 0x37 0x34 0x31 0x46 0x32 0x36 0x31 0x41 0x30 0x33 0x33 0x44 0x43 0x46 0x32 0x36 0x03
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="address"></param>
        public XinJieASCII(IComm comm,string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }
        const int BaseReadLength = 25;
        public XinJieASCII(IComm comm, int address) : base(comm, address)
        {
            TargetDevice = "XinJie XD/XL";
        }

        internal override BaseModbusCmd CreateCmd(string RegName, DataDirect DataDirect = DataDirect.Read, int DataLength = 1)
        {
            string areaName = TagExtersion.AreaParse(RegName);
            RegArea regArea = GetRegArea(areaName);
            XinJieAddressType deltaAreas = (XinJieAddressType)Enum.Parse(typeof(XinJieAddressType), areaName);
            RegArea area = XinJieAddress.XinJieAreaMap[deltaAreas];
            return new ModbusASCIICmd()
            {
                DeviceAddress = DeviceAddress,
                RegArea = area,
                DataDirect = DataDirect,
                DataLength = DataLength,
                Address = XinJieAddress.GetXinJieAddress(XinJieType, deltaAreas, TagExtersion.AddrParse(RegName, regArea.AddressType)),

            };
        }
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            ModbusASCIIMessage message = new ModbusASCIIMessage(this, cmd.RegArea);
            lock (Comm)
            {
                message.MessageBody = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0D, 0x0A } });
            }
            return message;
        }
    }
}
