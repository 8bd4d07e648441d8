/*
 * Modbus TCP master that reuses the ModbusRtu register handling. Only sending differs: each
 * command goes through ModbusHelper.ModbusTcpSendCmd together with this instance's channel and
 * request counter.
 */
using SCADA.Attr;
using SCADA.Comm;
using System.ComponentModel;

namespace SCADA.Drive.Modbus
{
    /// <summary>
    ///   此协议支持通过ModbusTcp协议与施耐德控制器通讯
    /// </summary>
    [Company("莫迪康(Modicon)")]
    [DisplayName("ModbusTcp(主站)")]
    [Description("ModebusTcp 默认端口502 \r\n地址范围:000001~065536、100001~165536、400001~465536、300001~365536、")]
    [DefaultCommWay(typeof(TcpComm), Port = 502)]
    public class ModbusTcp : ModbusRtu
    {
        /// <summary>
        /// Passed by ref, so any change the helper makes carries over to this instance's next
        /// request.
        /// </summary>
        private int cmdIndex;

        /// <summary>
        /// 构造ModbusTcp实例
        /// </summary>
        /// <param name="comm">通信通道</param>
        public ModbusTcp(IComm comm, int address = 1) : base(comm, address)
        {
            TargetDevice = "ModbusTcp";
            this.CodeType = CodeType.Bin;
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            return ModbusHelper.ModbusTcpSendCmd(this, Comm, cmd, ref cmdIndex);
        }
    }
}
