using System.Threading;
using SCADA.Comm;

namespace SCADA.Tests.CipOmron
{
    static class Loopback
    {
        /// <summary>TcpComm connects in the background; the drivers here expect it connected.</summary>
        public static TcpComm Comm(int port)
        {
            var comm = new TcpComm("127.0.0.1", port);
            SpinWait.SpinUntil(() => comm.ConnectState == ConnectStates.Connected, 5000);
            return comm;
        }
    }
}
