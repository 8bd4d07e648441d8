using System.Net;
using System.Net.Sockets;

namespace SCADA.Tests
{
    /// <summary>
    /// Loopback helpers shared by the tests.
    /// </summary>
    static class TestNet
    {
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
