/*
 * Drives a controller over a serial host link in C mode: each read or write command is encoded by
 * its command object, sent over the shared serial channel and answered by a reply that ends in a
 * carriage return. Bit areas are made read-only at construction and bit writes are refused, so
 * only word areas can be written.
 */
using System.ComponentModel;


namespace SCADA.Drive.Omron
{
    [Attr.Company("欧姆龙(Omron)")]
    [DisplayName("欧姆龙 HostLink(C-Model)")]
    [Description(@"欧姆龙 Hostlink 串口通信（C模式)
不支持位信号的写入")]
    [Attr.DefaultCommWay(typeof(Comm.SerialComm), PortName = "COM1", BaudRate = 9600, Parity = System.IO.Ports.Parity.Even
       , StopBits = System.IO.Ports.StopBits.Two, DataBits = 7, CanShare = false)]
    public class HostLinkCModel : BaseOmron
    {


        public HostLinkCModel(Comm.IComm comm, int address) : base(comm, address)
        {
            foreach (RegArea regArea in RegAreas)
            {
                // Bit areas become read-only, and each read batch is capped at 30 words or 480
                // bits.
                regArea.IsReadOnly = (regArea.RegDataType == RegDataType.Bit);
                regArea.OnceReadCnt = (regArea.RegDataType == RegDataType.Word ? 30 : 480);
            }
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            CModelMessage message = new CModelMessage(this, cmd.RegArea);
            lock (Comm)
            {
                // The reply is read until a 0x0D byte. The sleep stays inside the lock, so the
                // next caller on this channel also waits the minimum interval.
                message.MessageBody = Comm.ReadBytes(cmd.Encoding(), new Comm.ResponseInfo(SCADA.Comm.ResponseType.EndFlag) { EndFlags = new byte[] { 0x0D } });
                System.Threading.Thread.Sleep(Comm.MinInterval);
            }
            return message;
        }

        internal override BaseCmd CreateCmd(RegArea regArea, DataDirect dataDirect = DataDirect.Read)
        {
            return new CModelCmd()
            {
                DeviceAddress = DeviceAddress
                ,
                RegArea = regArea,
                DataDirect = dataDirect
            };
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            if (GetRegArea(regName).RegDataType == RegDataType.Bit)
            {
                ScadaExtersion.PrintDebugLine("C model 不支持 位写入");
                return false;
            }
            return base.WriteReg(regName, @params);
        }
    }
}
