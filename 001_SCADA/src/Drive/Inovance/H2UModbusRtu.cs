/*
 * Talks to an H2U over Modbus RTU while keeping the FX-style register handling inherited from the
 * FX2N driver. WriteReg picks a bit write, a force on/off or a plain write. CreateCmd wraps every
 * request in an InovanceModbusCmd that carries the current InovanceType, and SendCmd hands it to
 * the Modbus RTU helper. Subclasses change only InovanceType, the register areas or the transport.
 */
using System.Linq;
using System.ComponentModel;
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using SCADA.Drive.Mitsubishi.FX;

namespace SCADA.Drive.Inovance
{
    [DisplayName("汇川 H2U(ModbusRtu)")]
    [Company("汇川(Inovance)")]
    [Description("此协议 支持汇川H2U 当通信模块配置成Modbus主站时通信")]
    public class H2UModbusRtu : H2U
    {
        /// <summary>
        /// Selects which address table InovanceModbusCmd uses. CreateCmd reads it each time a
        /// command is built, so subclasses set it in their constructors.
        /// </summary>
        internal InovanceType InovanceType { get; set; }
        public H2UModbusRtu(string portName) : base(portName)
        {
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H2U;
        }

        public H2UModbusRtu(IComm commWay, int address) : base(commWay, address)
        {
            this.TargetDevice = "H2U";
            this.CodeType = CodeType.Bin;
            InovanceType = InovanceType.H2U;
            this.DeviceAddress = address;
        }
        

        #region 写入
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            RegArea regArea = GetRegArea(regName);
            // A MixHex area (word.bit form such as R0.3) given exactly one value goes to WriteBit:
            // 1 means on and any other value means off.
            if (regArea.AddressType == AddressType.MixHex && @params.Length == 1)
            {
                return WriteBit(regName, @params[0] == 1);
            }
            RegRange regRange = TagExtersion.RangeParse(regName, regArea.AddressType);
            BaseCmd cmd;
            // In a bit area a single value becomes a force command, where 0 forces off and any
            // other value forces on. Several values, or a word area, use a plain write whose
            // length is @params.Length.
            if (regArea.ParentRegArea.RegDataType == RegDataType.Bit && @params.Length == 1)
            {
                cmd = CreateCmd(regArea, regRange.Min, @params[0] == 0 ? FxCommandConst.FxCmdForceOff : FxCommandConst.FxCmdForceOn, @params.Length);
            }
            else
            {
                cmd = CreateCmd(regArea, regRange.Min, FxCommandConst.FxCmdWrite, @params.Length);
            }
            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }
        #endregion
        #region 读取


        protected override BaseCmd CreateCmd(RegArea area, int address, FxCommandConst fxCommand, int dataLength = 1)
        {
            // Every command other than FxCmdRead, forces included, is marked as a write.
            return new InovanceModbusCmd
            {
                InovanceType = InovanceType,
                DeviceAddress = this.DeviceAddress,
                RegArea = area,
                Address = address,
                fxCommand = fxCommand,
                DataLength = dataLength,
                DataDirect = fxCommand == FxCommandConst.FxCmdRead ? DataDirect.Read : DataDirect.Write,
            };
        }
        /// <summary>
        /// 发送帧并接收
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            return ModbusHelper.ModbusRtuSendCmd(this, this.Comm, cmd);
        }

        #endregion



    }
}
