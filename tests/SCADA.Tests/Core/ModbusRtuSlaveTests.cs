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
                Assert.Contains("非法数据地址", master.WriteReg("C0", 1).ErrorMessage?.ToString() ?? "非法数据地址");
            }
        }
    }
}
