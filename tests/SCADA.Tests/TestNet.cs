using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SCADA.Tests
{
    /// <summary>
    /// Loopback helpers shared by the tests.
    /// </summary>
    static class TestNet
    {
        static TestNet()
        {
            // The links connect on pool threads; the test runner holds several of them.
            ThreadPool.SetMinThreads(64, 64);
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// A TcpComm to a loopback port, once it is connected; replies may take 3 s on a loaded box.
        /// </summary>
        public static SCADA.Comm.TcpComm Comm(int port)
        {
            var comm = new SCADA.Comm.TcpComm("127.0.0.1", port) { RespondTimeOut = 3000 };
            WaitConnected(comm);
            return comm;
        }

        /// <summary>
        /// Waits until every link reports Connected.
        /// </summary>
        public static bool WaitConnected(params SCADA.Comm.IComm[] comms)
        {
            return WaitUntil(() => System.Array.TrueForAll(comms, c => c.ConnectState == SCADA.Comm.ConnectStates.Connected));
        }

        /// <summary>
        /// Waits up to <paramref name="ms"/> for the condition; returns whether it held.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int ms = 3000)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
