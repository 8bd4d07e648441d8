/*
 * Memobus RTU driver: BaseMemoBus builds the binary commands, and this class only routes sending
 * to the shared Modbus RTU helper.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using System.ComponentModel;


namespace SCADA.Drive.Yaskawa.MemoBus
{
    /// <summary>
    /// Memobus RTU协议
    /// </summary>
    [Company("安川电机(Yaskawa)")]
    [DisplayName("YASKAWA(Memobus RTU)")]
    [Description("此协议支持安川PLC使用Memobus RTU通信")]
    [DefaultCommWay(typeof(TcpComm), IPAddress = "192.168.1.1", Port = 502)]
    public class MemobusRtu : BaseMemoBus
    {
        public MemobusRtu(IComm comm, int address) : base(comm, address, CodeType.Bin) { }

        public MemobusRtu(IComm comm, string address) : base(comm, address, CodeType.Bin) { }

        /// <summary>
        /// 发送和接收相应离散寄存器的命令
        /// </summary>
        /// <param name="cmd">写命令，可能有发送的数据</param>
        /// <returns>采集的数据</returns>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            // The whole exchange and the building of the response message are left to
            // ModbusHelper.ModbusRtuSendCmd, passing this protocol and its Comm.
            return ModbusHelper.ModbusRtuSendCmd(this, Comm, cmd);
        }

    }
}
