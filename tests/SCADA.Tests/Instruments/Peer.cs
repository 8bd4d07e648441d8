using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SCADA.Comm;

namespace SCADA.Tests.Instruments
{
    /// <summary>
    /// Plays an instrument on loopback: each request is answered through Reply (null: no answer),
    /// Push sends unasked. Comm is the driver's side, in place of its serial port.
    /// </summary>
    sealed class Peer : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        Socket socket;
        public Func<byte[], byte[]> Reply = q => null;
        public TcpComm Comm { get; }

        public Peer(int timeout = 1000)
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            Comm = new TcpComm("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port) { RespondTimeOut = timeout };
            TestNet.WaitConnected(Comm);
            TestNet.WaitUntil(() => socket != null);
        }

        /// <summary>Answers ASCII requests with ASCII text.</summary>
        public Func<string, string> Text
        {
            set { Reply = q => value(Encoding.ASCII.GetString(q)) is string s ? Encoding.ASCII.GetBytes(s) : null; }
        }

        void Serve()
        {
            try
            {
                socket = listener.AcceptSocket();
                var buf = new byte[4096];
                int n;
                while ((n = socket.Receive(buf)) > 0)
                {
                    var answer = Reply(buf.Take(n).ToArray());
                    if (answer != null) socket.Send(answer);
                }
            }
            catch (Exception) { }
        }

        public void Push(params byte[] data) => socket.Send(data);

        public void Dispose()
        {
            Comm.Dispose();
            socket?.Close();
            listener.Stop();
        }
    }
}
