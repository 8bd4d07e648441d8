// Stand-in device base: a loopback TCP server that hands each client's bytes to a protocol's
// Answer method and sends back what it returns. Not a real device.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIns
{
    public abstract class StandInServer : IDisposable
    {
        private readonly TcpListener listener;
        private volatile bool stopped;

        public int Port { get; }

        protected StandInServer(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Looks at the bytes received so far. Returns null while the frame is incomplete;
        /// otherwise sets <paramref name="consumed"/> and returns the reply (empty: no reply).
        /// </summary>
        protected abstract byte[] Answer(List<byte> received, out int consumed);

        private void AcceptLoop()
        {
            while (!stopped)
            {
                try
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var buffer = new List<byte>();
                var chunk = new byte[4096];
                while (!stopped)
                {
                    int n;
                    try { n = stream.Read(chunk, 0, chunk.Length); }
                    catch (Exception) { return; }
                    if (n <= 0) return;
                    for (int i = 0; i < n; i++) buffer.Add(chunk[i]);
                    while (buffer.Count > 0)
                    {
                        byte[] reply;
                        int consumed;
                        lock (this)
                            reply = Answer(buffer, out consumed);
                        if (reply == null) break;
                        buffer.RemoveRange(0, Math.Min(Math.Max(consumed, 1), buffer.Count));
                        if (reply.Length > 0) stream.Write(reply, 0, reply.Length);
                    }
                }
            }
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
        }
    }
}
