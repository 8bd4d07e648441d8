using SCADA.Comm;
using SCADA.Drive.Modbus;
using Xunit;

namespace SCADA.Tests.Core
{
    public class ModbusTcpTests
    {
        [Fact]
        public void MasterWritesAndReadsHoldingRegistersOfSlave()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var slave = new ModbusSlaveTcp(slaveComm))
            using (var master = new ModbusTcp(new TcpComm("127.0.0.1", port)))
            {
                slave.BeginListen("HR0-HR9,C0-C9");
                Assert.True(TestNet.WaitUntil(() => slaveComm.ConnectState == ConnectStates.Connected));
                Assert.True(master.WriteReg("HR2", 1234));
                Assert.Equal(1234, (int?)master.ReadReg("HR2"));
            }
        }
    }
}
