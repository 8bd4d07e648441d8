using System;
using System.Threading;
using SCADA.Comm;
using Xunit;

namespace SCADA.Tests.MoreDrivers
{
    /// <summary>
    /// Each comm parks pool threads while it starts (route check, connect), so a comm's connect may
    /// wait for the pool: the tests of this folder run one after another, and wait for the socket.
    /// </summary>
    [CollectionDefinition("MoreDrivers")]
    public class MoreDriversCollection { }

    static class Wait
    {
        /// <summary>A TcpComm to the stand-in, once its socket is up (at most 10 s).</summary>
        public static TcpComm Tcp(int port)
        {
            var comm = new TcpComm("127.0.0.1", port) { RespondTimeOut = 3000 };
            return Until(comm, () => comm.ConnectState == ConnectStates.Connected);
        }

        public static T Until<T>(T value, Func<bool> ready)
        {
            for (int i = 0; i < 100 && !ready(); i++) Thread.Sleep(100);
            Thread.Sleep(50); // the socket is handed over just after the state is set
            return value;
        }
    }
}
