/*
 * Uses the FX3U driver for PLCs reached through an Ethernet module over TCP. It sets the CPU type
 * to FX3U and a target device label, and lowers the per-request word limit to 96. When Comm is not
 * a SerialComm, the FX3U handshake and baud changes are skipped.
 */
using SCADA.Attr;
using SCADA.Comm;
using System.ComponentModel;

namespace SCADA.Drive.Mitsubishi.FX
{
    [Company("三菱电机(Mitsubishi)")]
    [DisplayName("三菱 FX3U/FX3GA  ENET模块")]
    [Description("三菱 FX3U/FX3GA  PLC 使用 ENET模块通信包括 FX3U-ENET-ADP 和 FX3U-ENET-L 模块使用GxWorks端口,\r\n" +
        "ENET-ADP 默认端口5556,ENET-ADP UDP 端口 5558,ENET-L 默认端口5551")]
    [DefaultCommWay(typeof(TcpComm), IPAddress = "127.0.0.1", Port = 5556)]
    public class FX3UENET : FX3U
    {
        public FX3UENET(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        protected override int MaxPackageWordLength { get; set; } = 96;

        public FX3UENET(IComm commWay, int addr) : base(commWay, addr)
        {
            this.FxType = FxType.FX3U;
            this.TargetDevice = "FX3U/FX3G/FX3S";
        }

    }
}
