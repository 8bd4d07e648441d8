using System.Diagnostics;
using System.Threading;
using SCADA.Comm;

namespace SCADA.Tests.Mitsubishi
{
    static class Plc
    {
        /// <summary>
        /// A driver on a TcpComm to the stand-in's port, once the link reports Connected (≤ 10 s); replies may take 2 s on a loaded box.
        /// </summary>
        public static T On<T>(int port, System.Func<IComm, T> driver) where T : BaseDevice
        {
            var d = driver(new TcpComm("127.0.0.1", port) { RespondTimeOut = 2000 });
            var sw = Stopwatch.StartNew();
            while (d.Comm.ConnectState != ConnectStates.Connected && sw.ElapsedMilliseconds < 10000)
                Thread.Sleep(10);
            return d;
        }
    }
}
