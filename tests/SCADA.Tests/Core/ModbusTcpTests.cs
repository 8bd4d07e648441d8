/*
 * Writes a loopback Modbus TCP slave through a master and reads the values back: single and
 * consecutive words, coils, a 32-bit value, and strings in the default encoding and in UTF-8. The
 * slave listens on a TcpServer-backed comm, and requests start once both ends report connected.
 */
using SCADA.Comm;
using SCADA.Drive;
using SCADA.Drive.Modbus;
using Xunit;

namespace SCADA.Tests.Core
{
    public class ModbusTcpTests
    {
        [Fact]
        public void MasterWritesAndReadsRegistersOfSlave()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var slave = new ModbusSlaveTcp(slaveComm))
            using (var master = new ModbusTcp(new TcpComm("127.0.0.1", port)))
            {
                slave.BeginListen("HR0-HR19,C0-C9");
                Assert.True(TestNet.WaitConnected(slaveComm, master.Comm));
                // words
                Assert.True(master.WriteReg("HR2", 1234, 5678));
                var words = master.ReadNReg("HR2~HR3");
                Assert.Equal(1234, words["HR2"].Value);
                Assert.Equal(5678, words["HR3"].Value);
                // coils
                Assert.True(master.WriteReg("C3", 1));
                Assert.Equal(1, (int?)master.ReadReg("C3"));
                Assert.Equal(0, (int?)master.ReadReg("C4"));
                // a 32-bit value over two registers
                Assert.True(master.WriteObject("HR6", null, 123456789));
                // The 32-bit value spans HR6 and HR7, and the Int32 of the HR6 entry combines both
                // words.
                Assert.Equal(123456789, master.ReadNReg("HR6~HR7")["HR6"].Int32);
                // a string
                Assert.True(master.WriteReg("HR10", "ABCD"));
                Assert.Equal("ABCD", (string)master.ReadString("HR10", 4));
                Assert.True(master.WriteObject("HR14", null, "abc"));
                Assert.Equal("abc", (string)master.ReadString("HR14", 3));
                // With HR16 annotated as a UTF-8 string, WriteReg encodes with UTF-8. The two
                // characters take three bytes each, so the read asks for 6, which fills HR16 to
                // HR18.
                master.SetRegAnnotation(new[] { new RegAnnotation { RegName = "HR16", Scale = 1, Offset = 0, ViewType = RegViewType.String, StringEncoding = StringEncoding.UTF8 } });
                Assert.True(master.WriteReg("HR16", "温度"));
                Assert.Equal("温度", (string)master.ReadString("HR16", 6, System.Text.Encoding.UTF8));
            }
        }
    }
}
