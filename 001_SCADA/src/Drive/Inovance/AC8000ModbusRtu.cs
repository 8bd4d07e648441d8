/*
 * Reuses the AC800 register map, command building and reply expansion inherited from
 * AC8000ModbusTcp, and changes only how a command is sent, framing it as Modbus RTU.
 */
using System.ComponentModel;
using System.Net.Sockets;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using SCADA.Attr;
using SCADA.Drive.Siemens;

namespace SCADA.Drive.Inovance
{
    [Company("汇川(Inovance)")]
    [DisplayName("汇川 AC800(ModbusRtu)")]
    [Description("此协议 支持汇川AC800系列 使用PLC上自带的以太网口")]
    [DefaultCommWay(typeof(SerialComm), Port = 502)]
    public class AC8000ModbusRtu : AC8000ModbusTcp
    {
        public AC8000ModbusRtu(IComm CommWay, int Address) : base(CommWay, Address)
        {
            this.TargetDevice = "AC800";
            this.CodeType = CodeType.Bin;
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            // ReadNReg in the base class sends through this method, so overriding it puts RTU
            // framing on those reads with no other change.
            return ModbusHelper.ModbusRtuSendCmd(this, this.Comm, cmd);
        }
    }
}
