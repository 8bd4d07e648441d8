using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using System;
using System.ComponentModel;
using System.IO.Ports;

namespace SCADA.Drive.XinJie
{
    [Company("信捷(XINJIE)")]
    [DisplayName("信捷PLC XD/XL CPU(RTU)")]
    [Description("此协议 支持台达 DVP CPU通信,默认参数 9600,E,8,1,地址是2")]
    [DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 8, Parity = Parity.Even, StopBits = StopBits.One)]
    public class XinJieRtu : BaseXinJie
    {
        public XinJieRtu(IComm comm,string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }
        public XinJieRtu(IComm comm, int address) : base(comm, address) { 

            CodeType = CodeType.Bin;
        }
        internal override BaseModbusCmd CreateCmd(string RegName, DataDirect DataDirect = DataDirect.Read, int DataLength = 1)
        {
            string areaName = TagExtersion.AreaParse(RegName);
            RegArea regArea = GetRegArea(areaName);
            XinJieAddressType deltaAreas = (XinJieAddressType)Enum.Parse(typeof(XinJieAddressType), areaName);
            RegArea area = XinJieAddress.XinJieAreaMap[deltaAreas];
            return new ModbusRtuCmd()
            {
                DeviceAddress = DeviceAddress,
                RegArea = area,
                DataDirect = DataDirect,
                DataLength = DataLength,
                Address = XinJieAddress.GetXinJieAddress(XinJieType, deltaAreas, TagExtersion.AddrParse(RegName, regArea.AddressType)),
            };
        }
        /// <summary>
        /// Modbus RTU 功能码
        /// 代表常规的 1 个 Coil或 DO，ex01:读 : 01 09 BC 02 00 01 CE 5E ； 写 : 01 0F BC 02 00 01 01 FF D1 2E
        /// Modbus核心数据 [01,09,BC,02,00,01,37,23]=8
        /// 读取modbus请求应答核心数据 [01,09,01,00,B1,C8,E0,+2]=10
        /// 写入modbus请求应答 核心数据 [01,0F,BC,02,00,01=8]
        /// 代表常规的 1 个 Register 或 AO。ex01:读 : 01 64 1F 40 00 01 04 8D ；写 : 01 10 04 B0 00 01 02 00 05 1A 53
        /// 读modbus请求应答核心数据 [01,0F,BC,02,00,01,+2]=8
        /// 写modbus请求应答核心数据 [01,0F,BC,02,00,01,+2]=8
        /// 
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            return ModbusHelper.ModbusRtuSendCmd(this, Comm, cmd);

        }
    }

}
