using System;
using System.Threading;
using SCADA.Comm;

namespace SCADA.Tests.MoreDrivers
{
    static class Wait
    {
        /// <summary>A TcpComm to the stand-in, once its socket is up (at most 3 s).</summary>
        public static TcpComm Tcp(int port)
        {
            var comm = new TcpComm("127.0.0.1", port);
            return Until(comm, () => comm.ConnectState == ConnectStates.Connected);
        }

        public static T Until<T>(T value, Func<bool> ready)
        {
            for (int i = 0; i < 60 && !ready(); i++) Thread.Sleep(50);
            return value;
        }
    }
}
