/*
 * Writes registers and a bit through the Fatek FBs driver to a loopback test PLC and reads them
 * back.
 */
using SCADA.Drive.FBs;
using StandIns;
using Xunit;

namespace SCADA.Tests.MoreDrivers
{
    public class FatekTests
    {
        [Fact]
        public void FBsWritesAndReadsBackRegistersAndBits()
        {
            using (var plc = new FatekFbs())
            using (var fbs = new Fatek(TestNet.Comm(plc.Port), 1))
            {
                Assert.True(fbs.WriteReg("R100", 0xBEEF, 7));
                var r = fbs.ReadNReg("R100", 2);
                // 0xBEEF comes back unsigned through Value, while the -5 at R11 is read back
                // signed through Short.
                Assert.Equal(0xBEEF, r["R100"].Value);
                Assert.Equal(7, r["R101"].Value);
                Assert.True(fbs.WriteReg("R11", -5, 7));
                Assert.Equal(-5, fbs.ReadNReg("R11", 2)["R11"].Short);
                Assert.Equal(7, (int?)fbs.ReadReg("R12"));

                Assert.True(fbs.SetBit("M21"));
                Assert.Equal(1, (int?)fbs.ReadReg("M21"));
                Assert.True(fbs.ResetBit("M21"));
                Assert.Equal(0, (int?)fbs.ReadReg("M21"));
            }
        }
    }
}
