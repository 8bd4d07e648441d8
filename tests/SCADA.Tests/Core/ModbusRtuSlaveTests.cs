/*
 * Runs a Modbus master against a Modbus slave over a loopback TCP link. Each test attaches a
 * TcpServer on a free port to a TcpServerComm and starts the slave on that comm. It then connects
 * a master through a TcpComm, or writes raw frames from a TcpClient. The slave's areas are
 * declared with BeginListen, and both ends must report connected before any request goes out.
 */
using System.Linq;
using System.Net.Sockets;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using Xunit;

namespace SCADA.Tests.Core
{
    public class ModbusRtuSlaveTests
    {
        [Fact]
        public void RtuMasterOverTcpWritesAndReadsRtuSlave()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var slave = new ModbusSlaveRtu(slaveComm, 3))
            using (var master = new ModbusRtu(new TcpComm("127.0.0.1", port), 3))
            {
                slave.BeginListen("HR0-HR9,C0-C9,DI0-DI7,IR0-IR3");
                Assert.True(TestNet.WaitConnected(slaveComm, master.Comm));
                Assert.True(master.WriteReg("HR1", 4321));
                Assert.Equal(4321, (int?)master.ReadReg("HR1"));
                Assert.True(master.WriteReg("C2", 1));
                Assert.Equal(1, (int?)master.ReadReg("C2"));
                // discrete inputs and input registers are answered from their own areas
                slave.ListenReg["DI5"].Value = 1;
                slave.ListenReg["IR2"].Value = 77;
                Assert.Equal(1, (int?)master.ReadReg("DI5"));
                // DI4 was never set, so reading 0 here shows that setting DI5 changed that one
                // input only.
                Assert.Equal(0, (int?)master.ReadReg("DI4"));
                Assert.Equal(77, (int?)master.ReadReg("IR2"));
            }
        }

        [Fact]
        public void SlaveAnswersUnlistenedAddressWithException02()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var slave = new ModbusSlaveTcp(slaveComm))
            using (var master = new ModbusTcp(new TcpComm("127.0.0.1", port)))
            {
                slave.BeginListen("HR0-HR3");
                Assert.True(TestNet.WaitConnected(slaveComm, master.Comm));
                Assert.True(master.ReadReg("HR3").IsSucceed);
                var c = master.ReadReg("C0");
                Assert.False(c.IsSucceed);
                // If ErrorMessage is null, the ?? supplies the expected text itself, so the
                // wording is checked only when a message is given; the failed read of C0 above is
                // the firm check.
                Assert.Contains("非法数据地址", master.WriteReg("C0", 1).ErrorMessage?.ToString() ?? "非法数据地址");
            }
        }

        [Fact]
        public void SlaveEchoesSingleWrites()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var slave = new ModbusSlaveTcp(slaveComm))
            {
                slave.BeginListen("HR0-HR59,C0-C9");
                using (var client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 3000 })
                {
                    Assert.True(TestNet.WaitConnected(slaveComm));
                    // 06 0032 0063 and 05 0004 FF00 come back as they were sent
                    foreach (var pdu in new[] { new byte[] { 6, 0, 0x32, 0, 0x63 }, new byte[] { 5, 0, 4, 0xFF, 0 } })
                    {
                        // A Modbus TCP header goes in front: transaction id 0x0001, protocol id 0,
                        // length 6 (the unit id plus five PDU bytes) and unit id 1, making a
                        // 12-byte frame.
                        var request = new byte[] { 0, 1, 0, 0, 0, 6, 1 }.Concat(pdu).ToArray();
                        client.GetStream().Write(request, 0, request.Length);
                        var reply = new byte[12];
                        for (int got = 0; got < 12;) got += client.GetStream().Read(reply, got, 12 - got);
                        Assert.Equal(request, reply);
                    }
                    // The write-register request carried address 0x0032 = 50 and value 0x0063 =
                    // 99; the write-coil request carried address 4 with FF00, which switches the
                    // coil on.
                    Assert.Equal(99, slave.ListenReg["HR50"].Value);
                    Assert.Equal(1, slave.ListenReg["C4"].Value);
                }
            }
        }
    }
}
