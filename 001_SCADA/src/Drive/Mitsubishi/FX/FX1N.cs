/*
 * FX1N driver built on the FX2N register layout, plus FX1NENET for the Ethernet adapter. FX1NENET
 * differs from FX1N only by its class name, a TCP default connection and a public string
 * constructor.
 */
using SCADA.Attr;
using SCADA.Comm;
using System.ComponentModel;
using System.IO.Ports;

namespace SCADA.Drive.Mitsubishi.FX
{
    /// <summary>
    /// 三菱FX1N
    /// </summary>
    [Company("三菱电机(Mitsubishi)"), DisplayName("三菱FX1N CPU"), Description("三菱FX1N通信,可以通过编程口通信,默认串口通信,参数 9600,E,7,1"), DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 7, Parity = Parity.Even, StopBits = StopBits.One)]
    public class FX1N : FX2N
    {
        public FX1N(string comName) : this(new SerialComm(new SerialPort(comName, 9600, Parity.Even, 7)), 1)
        {
        }

        protected FX1N(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        public FX1N(IComm CommWay, int Address) : base(CommWay, Address)
        {
            // Runs after FX2N has built its register areas, so their OnceReadCnt values already
            // hold the 32 in effect then and are not recomputed.
            MaxPackageWordLength = 32;
            FxType = FxType.FX1N;
            TargetDevice = "FX1N";
        }
    }

    /// <summary>
    /// 三菱FX1N ENET
    /// </summary>
    [Company("三菱电机(Mitsubishi)"), DisplayName("三菱FX1N ENET模块"), Description("三菱 FX1N PLC 使用 ENET模块通信,模块使用GxWorks端口,ENET-ADP 默认端口5556,ENET-L 默认端口5551"), DefaultCommWay(typeof(TcpComm), IPAddress = "127.0.0.1", Port = 5556)]
    public class FX1NENET : FX1N
    {
        public FX1NENET(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        /// <summary>
        /// The ENET in the class name is what makes CreateCmd mark its FxCmd as an ENET model.
        /// </summary>
        public FX1NENET(IComm commWay, int addr) : base(commWay, addr)
        {
            FxType = FxType.FX1N;
        }
    }
}
