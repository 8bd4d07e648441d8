/*
 * Runs the XD/XL register mapping inherited from the RTU driver over Modbus TCP, replacing only
 * the send step so that each command goes through the shared TCP helper with this instance's
 * transaction counter.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using System.ComponentModel;

namespace SCADA.Drive.XinJie
{
    [Company("信捷(XINJIE)")]
    [DisplayName("信捷PLC XD/XL CPU(TCP)")]
    [Description("此协议 支持台达 DVP CPU通信,默认参数 9600,E,7,1,地址是2")]
    [DefaultCommWay(typeof(TcpComm), Port = 502)]
    public class XinJieTcp : XinJieRtu
    {
        public XinJieTcp(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }
        /// <summary>
        /// Starts at 1 and is passed by ref, so the helper can update it and the value carries over
        /// between calls.
        /// </summary>
        int cmdIndex = 1;
        public XinJieTcp(IComm comm, int address) : base(comm, address)
        {
        }
        /// <summary>
        /// Modbus TCP 功能码
        /// Modbus核心数据 [00,00,00,00,00,06-07,BC,02,00,01=16~17]
        /// Modbus读取请求应答核心数据 [00,00,00,00,00,05-06,01,09,01,00,0C,21=17~18]
        /// Modbus写入请求应答核心数据 [00,00,00,00,00,06,01,0F,BC,02,00,01=16-17]
        /// 
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            return ModbusHelper.ModbusTcpSendCmd(this, Comm, cmd,ref cmdIndex);
        }
    }
}
