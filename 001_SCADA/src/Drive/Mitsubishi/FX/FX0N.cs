/*
 * FX0N driver that reuses the FX2N register areas and the serial defaults of 9600 baud, even
 * parity and 7 data bits, changing only FxType and TargetDevice.
 */
using SCADA.Attr;
using SCADA.Comm;
using System.ComponentModel;
using System.IO.Ports;

namespace SCADA.Drive.Mitsubishi.FX
{
    /// <summary>
    /// 三菱FX0N
    /// </summary>
    [Company("三菱电机(Mitsubishi)"), DisplayName("三菱FX0N CPU"), Description("三菱FX0N通信,可以通过编程口通信,默认串口通信,参数 9600,E,7,1"), DefaultCommWay(typeof(SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 7, Parity = Parity.Even, StopBits = StopBits.One)]
    public class FX0N : FX2N
    {
        public FX0N(string comName) : this(new SerialComm(new SerialPort(comName, 9600, Parity.Even, 7)), 1)
        {
        }

        /// <summary>
        /// Unlike the sibling drivers, whitespace-only address text also maps to 0 here.
        /// </summary>
        protected FX0N(IComm comm, string address) : this(comm, string.IsNullOrWhiteSpace(address) ? 0 : int.Parse(address))
        {
        }


        public FX0N(IComm CommWay, int Address) : base(CommWay, Address)
        {
            FxType = FxType.FX0N;
            TargetDevice = "FX0N";
        }
    }
}
