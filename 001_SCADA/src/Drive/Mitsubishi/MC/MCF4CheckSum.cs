/*
 * Format 4 driver with checksum use switched on; MCType stays Format4, as set by MCF4.
 */
using System.ComponentModel;

using SCADA.Comm;

namespace SCADA.Drive.Mitsubishi.MC
{
    /// <summary>
    /// MC通讯驱动
    /// </summary>
    [Attr.Company("三菱电机(Mitsubishi)")]
    [DisplayName("三菱MC 格式4(带和校验)")]
    [Description("三菱MC协议通信,可与三菱232DB,485DB,QJ71C24 模块通信,通信参数请与配置保持一致")]
    public class MCF4CheckSum : MCF4
    {
        public MCF4CheckSum(string comName) : this(new SerialComm(new System.IO.Ports.SerialPort(comName, 9600, System.IO.Ports.Parity.Even, 7)),1)
        {
        }

        public MCF4CheckSum(Comm.IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        public MCF4CheckSum(Comm.IComm CommWay, int Address) : base(CommWay, Address)
        {
            // MCMessage then compares the received checksum with one computed from the reply and
            // rejects a mismatch.
            IsIncluedCheckSum = true;
        }

    }
}
