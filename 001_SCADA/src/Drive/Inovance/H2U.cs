/*
 * Runs the H2U over the inherited FX2N protocol and only sets TargetDevice to "H2U". The
 * string-address constructor turns a null or empty address into 0 and parses anything else with
 * int.Parse.
 */
using System.ComponentModel;
using SCADA.Attr;

namespace SCADA.Drive.Inovance
{
    [DisplayName("汇川 H2U CPU")]
    [Company("汇川(Inovance)")]
    [Description("此协议 支持汇川H2U CPU通信")]
    public class H2U : Mitsubishi.FX.FX2N
    {
        public H2U(string portName) : base(portName)
        {
            this.TargetDevice = "H2U";
        }
        public H2U(Comm.IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        public H2U(Comm.IComm CommWay, int Address) : base(CommWay, Address)
        {
            this.TargetDevice = "H2U";
        }

    }
}
