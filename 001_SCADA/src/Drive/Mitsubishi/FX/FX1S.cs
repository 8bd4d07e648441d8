/*
 * FX1S driver that inherits the FX2N register areas and serial defaults, including device address
 * 1 from the port-name constructor, and sets only FxType and TargetDevice.
 */
using SCADA.Attr;
using SCADA.Comm;
using System.ComponentModel;
using System.IO.Ports;

namespace SCADA.Drive.Mitsubishi.FX
{
    /// <summary>
    /// 三菱FX1S
    /// </summary>
    [Company("三菱电机(Mitsubishi)"), DisplayName("三菱FX1S CPU"), Description("三菱FX1S通信,可以通过编程口通信,默认串口通信,参数 9600,E,7,1"), DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 7, Parity = Parity.Even, StopBits = StopBits.One)]
    public class FX1S : FX2N
    {
        public FX1S(string comName) : this(new SerialComm(new SerialPort(comName, 9600, Parity.Even, 7)), 1)
        {
        }

        /// <summary>
        /// Null or empty address text maps to 0; other text is parsed with int.Parse.
        /// </summary>
        protected FX1S(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        public FX1S(IComm CommWay, int Address) : base(CommWay, Address)
        {
            FxType = FxType.FX1S;
            TargetDevice = "FX1S";
        }
    }
}
