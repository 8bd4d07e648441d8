using SCADA.Comm;
using SCADA.Drive;
using SCADA.Drive.Modbus;
using Xunit;

namespace SCADA.Tests.Core
{
    public class RegValueTests
    {
        [Fact]
        public void AnnotatedRegistersAndBitsOfAWordGoThroughTheDevice()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var slave = new ModbusSlaveTcp(slaveComm))
            using (var master = new ModbusTcp(new TcpComm("127.0.0.1", port)))
            {
                slave.BeginListen("HR0-HR19");
                Assert.True(TestNet.WaitConnected(slaveComm, master.Comm));
                master.SetRegAnnotation(new[]
                {
                    new RegAnnotation { RegName = "HR4", Scale = 0.1, Offset = 0 },
                    new RegAnnotation { RegName = "HR6", Scale = 1, Offset = 0, ViewType = RegViewType.Float },
                    new RegAnnotation { RegName = "HR8", Scale = 1, Offset = 0, ViewType = RegViewType.Int32, ByteSequence = (int)FourByteSeq.CDAB },
                });
                master.BeginListen("HR4,HR6,HR8", 50);
                Assert.True(TestNet.WaitUntil(() => master.ConnectState == ConnectStates.Connected));

                // scale: 12.5 is written as 125 and read back as 12.5
                Assert.True(master.ListenReg["HR4"].WriteReg("12.5"));
                Assert.Equal(125, slave.ListenReg["HR4"].Value);
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR4"].ScaleValue == 12.5));
                Assert.Equal("12.5", master.ListenReg["HR4"].Reading);
                // views
                Assert.True(master.ListenReg["HR6"].WriteReg("3.5"));
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR6"].ScaleValue == 3.5));
                Assert.True(master.ListenReg["HR8"].WriteReg("70000"));
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR8"].ScaleValue == 70000));

                // a bit of a word
                Assert.True(master.SetBit("HR12.3"));
                Assert.Equal(8, slave.ListenReg["HR12"].Value);
                Assert.True(master.ReadBit("HR12.3").ReturnValue);
                Assert.True(master.ResetBit("HR12.3"));
                Assert.Equal(0, slave.ListenReg["HR12"].Value);
                Assert.False(master.ReadBit("HR12.3").ReturnValue);
            }
        }
    }
}
