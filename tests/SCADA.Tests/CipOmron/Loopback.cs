using System.Threading;
using SCADA.Comm;

namespace SCADA.Tests.CipOmron
{
    static class Loopback
    {
        /// <summary>
        /// TcpComm connects in the background and the drivers here expect it connected. Tests run
        /// in parallel, so the pool gets threads up front and replies a longer timeout.
        /// </summary>
        public static TcpComm Comm(int port)
        {
            ThreadPool.SetMinThreads(32, 32);
            var comm = new TcpComm("127.0.0.1", port) { RespondTimeOut = 3000 };
            SpinWait.SpinUntil(() => comm.ConnectState == ConnectStates.Connected, 5000);
            return comm;
        }
    }
}
