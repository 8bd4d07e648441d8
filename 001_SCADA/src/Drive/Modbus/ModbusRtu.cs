/*
 * Modbus RTU master driver. The constructor fixes the device name and binary coding. CreateCmd
 * turns a register name into a ModbusRtuCmd, and SendCmd passes each command with the comm channel
 * to ModbusHelper.ModbusRtuSendCmd.
 */
using SCADA.Attr;
using SCADA.Comm;
using System.ComponentModel;

namespace SCADA.Drive.Modbus
{
    [DefaultCommWay(typeof(TcpComm), Port = 502)]
    [Company("莫迪康(Modicon)"), DisplayName("ModbusRtu(主站)"), Description("ModbusRtu通信 地址范围:000001~065536、100001~165536、400001~465536、300001~365536、")]
    public class ModbusRtu : BaseModbus
    {
        public ModbusRtu(IComm comm, int address = 1) : base(comm, address)
        {
            TargetDevice = "ModbusRtu";
            CodeType = CodeType.Bin;
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {

            return ModbusHelper.ModbusRtuSendCmd(this, Comm, cmd);
        }

        /// <summary>
        /// The area comes from GetRegArea on the full name and the address from ModbusAddrParse,
        /// which is zero-based. For example, "400001" gives address 0.
        /// </summary>
        internal override BaseModbusCmd CreateCmd(string regName, DataDirect dataDirect = DataDirect.Read, int dataLength = 1)
        {
            return new ModbusRtuCmd
            {
                DeviceAddress = DeviceAddress,
                RegArea = GetRegArea(regName),
                DataDirect = dataDirect,
                DataLength = dataLength,
                Address = regName.ModbusAddrParse()
            };
        }
    }
}
