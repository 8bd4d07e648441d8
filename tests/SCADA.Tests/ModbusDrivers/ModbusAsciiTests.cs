/*
 * Tests the Modbus ASCII master against an ASCII test device whose holding, coil and
 * input-register tables the test reads and sets directly. Both sides get the same station number.
 */
using SCADA.Drive.Modbus;
using StandIns;
using Xunit;

namespace SCADA.Tests.ModbusDrivers
{
    public class ModbusAsciiTests
    {
        [Fact]
        public void AsciiMasterWritesAndReadsRegistersAndCoils()
        {
            using (var device = new ModbusAsciiStandIn(2))
            using (var master = new ModbusASCII(TestNet.Comm(device.Port), 2))
            {
                Assert.True(master.WriteReg("HR5", 1234, 4321));
                Assert.Equal(4321, (int?)master.ReadReg("HR6"));
                Assert.Equal(1234, device.Holding[5]);
                Assert.True(master.WriteReg("HR7", -2, 5));               // a negative word stays four digits
                // -2 is stored as its 16-bit two's complement, 65536 - 2 = 65534, and reading it
                // as Short gives -2 again.
                Assert.Equal(65534, device.Holding[7]);
                Assert.Equal(-2, master.ReadNReg("HR7", 2)["HR7"].Short);
                Assert.Equal(5, (int?)master.ReadReg("HR8"));
                Assert.True(master.WriteReg("C9", 1));
                Assert.Equal(1, (int?)master.ReadReg("C9"));
                device.InputRegs[3] = 77;
                Assert.Equal(77, (int?)master.ReadReg("IR3"));
            }
        }

        [Fact]
        public void AsciiExceptionReplyGivesItsCodeText()
        {
            using (var device = new ModbusAsciiStandIn())
            using (var master = new ModbusASCII(TestNet.Comm(device.Port), 1))
            {
                // The test device refuses address 65000. Its exception reply reaches the caller as
                // a false result with the code's text in ErrorMessage.
                var r = master.WriteReg("HR65000", 1);
                Assert.False(r.ReturnValue);
                Assert.Contains("非法数据地址", r.ErrorMessage.ToString());
            }
        }
    }
}
