using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SCADA.Comm;
using Xunit;

namespace SCADA.Tests.CoreJobs
{
    public class LinkTests
    {
        static byte[] Receive(TcpClient c, int n)
        {
            c.ReceiveTimeout = 3000;
            var buf = new byte[n];
            for (int got = 0; got < n;) got += c.GetStream().Read(buf, got, n - got);
            return buf;
        }

        [Fact]
        public void TcpServerAnswersEachSessionAndBroadcastsToAll()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port, new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0A } }))
            {
                int sessions = 0, failed = 0;
                server.NewSessionAccepted += (s, e) => Interlocked.Increment(ref sessions);
                // each framed line is answered upper-cased on the session it came from; a handler that throws on "!" does not stop the session's later frames
                server.DataReceived += (s, e) =>
                {
                    var text = Encoding.ASCII.GetString(e.ReceivedData.ToArray());
                    if (text == "!\n") { Interlocked.Increment(ref failed); throw new InvalidOperationException(); }
                    ((Session)s).SendBytes(Encoding.ASCII.GetBytes(text.ToUpper()));
                };
                using (var a = new TcpClient("127.0.0.1", port))
                using (var b = new TcpClient("127.0.0.1", port))
                {
                    Assert.True(TestNet.WaitUntil(() => sessions == 2));
                    a.GetStream().Write(Encoding.ASCII.GetBytes("!\n"), 0, 2);
                    Assert.True(TestNet.WaitUntil(() => failed == 1));
                    a.GetStream().Write(Encoding.ASCII.GetBytes("ab\n"), 0, 3);
                    b.GetStream().Write(Encoding.ASCII.GetBytes("cd\n"), 0, 3);
                    Assert.Equal("AB\n", Encoding.ASCII.GetString(Receive(a, 3)));
                    Assert.Equal("CD\n", Encoding.ASCII.GetString(Receive(b, 3)));
                    server.Broadcast(new byte[] { 7, 8 });
                    Assert.Equal(new byte[] { 7, 8 }, Receive(a, 2));
                    Assert.Equal(new byte[] { 7, 8 }, Receive(b, 2));
                    // a device that closes its side gets its session closed by the server
                    a.Client.Shutdown(SocketShutdown.Send);
                    Assert.Equal(0, a.GetStream().Read(new byte[1], 0, 1));
                }
            }
        }

        [Fact]
        public void TcpServerCommWaitsForItsDeviceToConnect()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var comm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var other = new TcpClient(new IPEndPoint(IPAddress.Parse("127.0.0.10"), 0)))
            {
                Assert.NotEqual(ConnectStates.Connected, comm.ConnectState);
                // a device at 127.0.0.10 connects first; the comm for 127.0.0.1 must not take it
                other.Connect("127.0.0.1", port);
                using (var device = new TcpClient("127.0.0.1", port))
                {
                    Assert.True(TestNet.WaitUntil(() => comm.ConnectState == ConnectStates.Connected, 10000));
                    // a port is matched whole: port 45 is not the device at port 45xxx
                    var devicePort = ((IPEndPoint)device.Client.LocalEndPoint).Port.ToString();
                    Assert.Null(server.GetSocket("127.0.0.1", int.Parse(devicePort.Substring(0, 2))));
                    // the device answers a 2-byte request with the bytes incremented
                    var peer = new Thread(() => { var r = Receive(device, 2); device.GetStream().Write(new[] { (byte)(r[0] + 1), (byte)(r[1] + 1) }, 0, 2); }) { IsBackground = true };
                    peer.Start();
                    var reply = comm.ReadBytes(new List<byte> { 1, 2 }, new ResponseInfo(ResponseType.Length) { Length = 2 });
                    Assert.Equal(new byte[] { 2, 3 }, reply);
                }
            }
        }

        [Fact]
        public void TcpCommConnectsAgainWhenItsPeerCloses()
        {
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            try
            {
                using (var comm = new TcpComm("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port))
                {
                    Assert.True(TestNet.WaitUntil(peer.Pending));
                    // the peer restarts: the link sees it close and connects again after its pause
                    peer.AcceptSocket().Close();
                    Assert.True(TestNet.WaitUntil(peer.Pending, 10000));
                    using (var again = peer.AcceptSocket())
                    {
                        Assert.True(TestNet.WaitUntil(() => comm.ConnectState == ConnectStates.Connected));
                        Assert.True(comm.SendBytes(new byte[] { 9 }));
                        again.ReceiveTimeout = 3000;
                        var got = new byte[1];
                        Assert.Equal(1, again.Receive(got));
                        Assert.Equal(9, got[0]);
                    }
                }
            }
            finally
            {
                peer.Stop();
            }
        }

        [Fact]
        public void UdpCommSendsToItsPeerAndRaisesFramedReplies()
        {
            using (var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int port = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
                new Thread(() =>
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var got = peer.Receive(ref from);
                    peer.Send(Enumerable.Reverse(got).ToArray(), got.Length, from);
                }) { IsBackground = true }.Start();
                // local port 0: the comm connects to its peer from an ephemeral loopback port
                using (var comm = new UdpComm("127.0.0.1", port, new[] { new ResponseInfo(ResponseType.Length) { Length = 3 } }))
                {
                    List<byte> reply = null;
                    comm.DataReceived += (s, e) => reply = e.ReceivedData;
                    Assert.True(TestNet.WaitUntil(() => comm.ConnectState == ConnectStates.Connected));
                    Assert.True(comm.SendBytes(new byte[] { 1, 2, 3 }));
                    Assert.True(TestNet.WaitUntil(() => reply != null));
                    Assert.Equal(new byte[] { 3, 2, 1 }, reply);
                }
                // a fixed local port is bound before the link starts connecting
                int localPort = TestNet.FreePort();
                using (var comm = new UdpComm("127.0.0.1", port, localPort, new ResponseInfo(ResponseType.Length) { Length = 3 }))
                {
                    Assert.True(TestNet.WaitUntil(() => comm.ConnectState == ConnectStates.Connected));
                    Assert.True(comm.SendBytes(new byte[] { 4, 5, 6 }));
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    peer.Client.ReceiveTimeout = 3000;
                    peer.Receive(ref from);
                    Assert.Equal(localPort, from.Port);
                }
            }
        }

        [Fact]
        public void GotCommUnwrapsRepliesOnResponseInfoReads()
        {
            int port = TestNet.FreePort();
            // GOT peer: takes the payload out of the 62-byte header / 4-byte trailer it receives and
            // sends it back doubled inside a 64-byte header / DLE ETX trailer.
            using (var server = new TcpServer(port, new ResponseInfo(ResponseType.FlagAndKnownLength) { EndFlags = new byte[] { 0x10, 0x03 }, Length = 2 }))
            using (var comm = new GOTTcpComm("127.0.0.1", port))
            {
                server.DataReceived += (s, e) =>
                {
                    var payload = e.ReceivedData.Skip(62).Take(e.ReceivedData.Count - 66).Select(b => (byte)(b * 2));
                    ((Session)s).SendBytes(new byte[64].Concat(payload).Concat(new byte[] { 0x10, 0x03, 0, 0 }));
                };
                Assert.True(TestNet.WaitUntil(() => comm.ConnectState == ConnectStates.Connected));
                var reply = comm.ReadBytes(new List<byte> { 1, 2, 3 }, new ResponseInfo(ResponseType.Length) { Length = 3 });
                Assert.Equal(new byte[] { 2, 4, 6 }, reply);
                // nothing arrives: null, as the other links give
                comm.RespondTimeOut = 300;
                Assert.Null(comm.ReadBytes(new ResponseInfo(ResponseType.Length) { Length = 3 }));
            }
        }

        /// <summary>
        /// A serial port cannot be had here. The test makes a pseudo-terminal pair with socat
        /// (Debian package socat), linked as /dev/ttyS9x so that SerialPort.GetPortNames, and so
        /// SerialComm.RouteOK, lists it. Mono's SerialPort cannot open a pty: Open fails with
        /// "Inappropriate ioctl for device" on the DTR/RTS modem-line ioctls, so the comm stays
        /// unconnected and the send/receive path of SerialComm is not run here. Without socat the
        /// test ends without checking anything.
        /// </summary>
        [Fact]
        public void SerialCommSeesAPtyPortButMonoCannotOpenIt()
        {
            string a = "/dev/ttyS9" + new Random().Next(10, 99), b = a + "b";
            Process socat;
            try
            {
                socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={a} pty,raw,echo=0,link={b}") { UseShellExecute = false });
            }
            catch (Exception) { return; }
            try
            {
                if (!TestNet.WaitUntil(() => File.Exists(a), 2000)) return;
                using (var comm = new SerialComm(a))
                {
                    Assert.True(comm.RouteOK());
                    Assert.False(comm.SendBytes(new byte[] { 5, 6 }));
                    Assert.NotEqual(ConnectStates.Connected, comm.ConnectState);
                }
            }
            finally
            {
                socat.Kill();
                socat.WaitForExit(1000);
            }
        }
    }
}
