/*
 * Same H2U driver as the RTU variant but framed as Modbus TCP, defaulting to a TCP link on port
 * 502.
 */
using System.ComponentModel;
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using SCADA.Drive.Mitsubishi.FX;

namespace SCADA.Drive.Inovance
{
    [DisplayName("汇川 H2U(ModbusTcp)")]
    [Company("汇川(Inovance)")]
    [Description("此协议 支持汇川H2U 当通信模块配置成Modbus主站时通信")]
    [DefaultCommWay(typeof(TcpComm), Port = 502)]
    public class H2UModbusTcp : H2UModbusRtu
    {
        /// <summary>
        /// Per-instance counter passed by ref to ModbusTcpSendCmd, so whatever value the helper
        /// leaves in it carries over to the next send from this driver.
        /// </summary>
        private int cmdIndex = 0;

        public H2UModbusTcp(string portName) : base(portName)
        {
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H2U;
        }
        public H2UModbusTcp(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        public H2UModbusTcp(IComm CommWay, int Address) : base(CommWay, Address)
        {
            this.TargetDevice = "H2U";
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H2U;
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            return ModbusHelper.ModbusTcpSendCmd(this, this.Comm, cmd, ref cmdIndex);
        }
    }
}
