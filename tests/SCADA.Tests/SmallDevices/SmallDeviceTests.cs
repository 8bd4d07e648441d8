/*
 * Exercises small device drivers against in-process devices on local ports. Link opens a TcpComm
 * and waits until it connects. Device starts a project TcpServer that plays a device pushing data
 * and returns only once the driver's link has been accepted. The tests cover a polled meter, a
 * lock board, a tool pushing results, a laser printer answering print requests, CNC item reads and
 * two scales parsing pushed lines.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SCADA.Comm;
using SCADA.Drive.Atlas;
using SCADA.Drive.DL;
using SCADA.Drive.DZJK;
using SCADA.Drive.LaserPrinter;
using SCADA.Drive.SanWeiJia;
using SCADA.Drive.YaoHua;
using SCADA.Drive.YingZhan;
using StandIns;
using Xunit;

namespace SCADA.Tests.SmallDevices
{
    public class SmallDeviceTests
    {
        static TcpComm Link(int port)
        {
            var comm = new TcpComm("127.0.0.1", port) { RespondTimeOut = 2000 };
            // Waiting for the connection keeps the first request from going out on a socket that
            // is still connecting.
            Assert.True(TestNet.WaitConnected(comm));
            return comm;
        }

        /// <summary>A project TcpServer playing a pushing device; returns once the driver's link is accepted.</summary>
        static TcpServer Device(int port, ResponseInfo response, out TcpComm driverComm)
        {
            var server = new TcpServer(port, response);
            var accepted = new ManualResetEventSlim();
            // The accept handler is attached before Link connects, so the accept event cannot be
            // missed.
            server.NewSessionAccepted += (s, e) => accepted.Set();
            driverComm = Link(port);
            Assert.True(accepted.Wait(3000));
            return server;
        }

        [Fact]
        public void Dlt645MeterReadsNamedQuantities()
        {
            using (var meter = new Dlt645Meter())
            using (var dl = new DLT645(Link(meter.Port), 1))
            {
                meter.Set(0x02010100, 2, 1, 220.5);
                meter.Set(0x02020100, 3, 3, 1.234);
                var changed = new List<string>();
                // The sender is the RegInfo whose value changed. The event is raised off the test
                // thread, so the list is locked.
                dl.RegReadValueChanged += (s, e) => { lock (changed) changed.Add(((SCADA.Drive.RegInfo)s).RegName); };
                dl.BeginListen("A相电压,A相电流", 100);
                // The wait is on the second listed register, and the first one is asserted once it
                // arrives.
                Assert.True(TestNet.WaitUntil(() => dl.ListenReg["A相电流"].Double == 1.234, 5000));
                Assert.Equal(220.5, dl.ListenReg["A相电压"].Double);
                lock (changed) Assert.Contains("A相电流", changed);
            }
        }

        [Fact]
        public void DzjkOpensLockAndReadsLockStates()
        {
            // Lock n maps to bit n - 1. Bit 9 is lock 10, which is why Lock10 reads 1 and writing
            // Lock3 adds 1 << 2.
            using (var board = new LockBoard { Locks = 1 << 9 })
            using (var dz = new DZJK(Link(board.Port), 1))
            {
                Assert.True(dz.WriteReg("Lock3", 1));
                Assert.Equal((1 << 9) | (1 << 2), board.Locks);
                // Even with an empty list, ListenReg gains registers Lock1 to Lock24.
                dz.BeginListen(new List<string>(), 100);
                // 锁 17-24 的状态字节最后解出
                Assert.True(TestNet.WaitUntil(() => dz.ListenReg["Lock24"].Value == 0 && dz.ListenReg["Lock3"].Value == 1, 5000));
                Assert.Equal(1, dz.ListenReg["Lock10"].Value);
                Assert.Equal(0, dz.ListenReg["Lock1"].Value);
            }
        }

        [Fact]
        public void Pf600PushedResultFillsTorqueAngleStatus()
        {
            int port = TestNet.FreePort();
            // The driver's comm wraps a server that the tool joins as a plain TcpClient.
            using (var server = new TcpServer(port))
            using (var comm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var pf = new PF600(comm, 0))
            using (var tool = new TcpClient("127.0.0.1", port))
            {
                Assert.True(TestNet.WaitConnected(comm));
                // a field the driver does not hold, and one with no quoted name, are passed over
                var line = Encoding.ASCII.GetBytes("\"finalTorque\" 12.5,\"batch\" 3,x 4,\"finalAngle\" 30.25,\"status\" 1\r\n");
                tool.GetStream().Write(line, 0, line.Length);
                // Status is the last field on the line, so once it arrives the torque and angle
                // are in place. The field names map onto differently cased register names.
                Assert.True(TestNet.WaitUntil(() => pf.ListenReg["Status"].Value == 1));
                Assert.Equal(12.5f, pf.ListenReg["FinalTorque"].Float);
                Assert.Equal(30.25f, pf.ListenReg["FinalAngle"].Float);
            }
        }

        [Fact]
        public void Ezcad2AnswersPrintRequestWithContent()
        {
            int port = TestNet.FreePort();
            using (var laser = Device(port, new ResponseInfo(ResponseType.UnKnown), out var comm))
            using (var ez = new Ezcad2(comm, 0))
            {
                string printed = null;
                var done = new ManualResetEventSlim();
                laser.DataReceived += (s, e) => { printed = e.ReceiveMsg; done.Set(); };
                // The handler answers each request with its content behind a prefix, so the
                // laser's "0042" comes back as "SN-0042".
                ez.PrintRequest += (s, e) => ez.SendPrintContent("SN-" + e.RequestContent);
                laser.Broadcast(Encoding.ASCII.GetBytes("0042"));
                Assert.True(done.Wait(3000));
                Assert.Equal("SN-0042", printed);
            }
        }

        [Fact]
        public void SanWeiJiaCncReadsIoParamModelAlarmEmg()
        {
            using (var cnc = new CncController())
            using (var dev = new CNCDevice(Link(cnc.Port), 0))
            {
                cnc.Items["50,3"] = "true";
                cnc.Items["51,2"] = "false";
                // The reads below show the mapping. X3 returns 1 from "true", Y2 returns 0 from
                // "false", and PARAM1 returns "1500" from "1,500", with the comma dropped.
                cnc.Items["3,8257538"] = "1,500";
                cnc.Items["1,1"] = "K1";
                cnc.Items["1,4"] = "12";
                cnc.Items["1,8"] = "0";
                Assert.Equal(1, dev.ReadNReg("X3")["X3"].Value);
                Assert.Equal(0, dev.ReadNReg("Y2")["Y2"].Value);
                Assert.Equal("1500", dev.ReadNReg("PARAM1")["PARAM1"].StringValue);
                Assert.Equal("K1", dev.ReadNReg("MODEL")["MODEL"].StringValue);
                Assert.Equal("12", dev.ReadNReg("ALARM")["ALARM"].StringValue);
                Assert.Equal("0", dev.ReadNReg("EMG")["EMG"].StringValue);
                // 未知项回空值: 无结果
                Assert.Empty(dev.ReadNReg("X4"));
            }
        }

        [Fact]
        public void ScalesGiveNetAndGrossWeightFromPushedLines()
        {
            using (var yaoHua = Device(TestNet.FreePort(), null, out var xkComm))
            using (var yingZhan = Device(TestNet.FreePort(), null, out var awhComm))
            using (var xk = new XK3190(xkComm, 1))
            using (var awh = new AWH(awhComm, 1))
            {
                // The first line's value goes to NetWeight and the second's to GrossWeight.
                // Waiting on the second means the first has been handled too.
                yaoHua.Broadcast(Encoding.ASCII.GetBytes("WWWW0012.5  kg\r\nWNWW 0100.0 kg\r\n"));
                Assert.True(TestNet.WaitUntil(() => xk.ListenReg["GrossWeight"].Float == 100f));
                Assert.Equal(12.5f, xk.ListenReg["NetWeight"].Float);
                Assert.Equal("kg", xk.ListenReg["NetWeight"].Comment.Unit);

                // The comma-separated fields map to registers: GS goes to Model, 1.2 to Data and
                // kg to Unit.
                yingZhan.Broadcast(Encoding.ASCII.GetBytes("ST,GS,+  1.2kg\r\n"));
                Assert.True(TestNet.WaitUntil(() => awh.ListenReg["Unit"].StringValue == "kg"));
                Assert.Equal("GS", awh.ListenReg["Model"].StringValue);
                Assert.Equal(1.2f, awh.ListenReg["Data"].Float);
            }
        }
    }
}
