/*
 * Drives the S7_200 driver over PPI against an in-process device listening on a local port. Each
 * address area in turn is written and then read back. The areas are V words, double words and
 * bits, M, Q, I, timers, counters and AQ.
 */
using SCADA.Comm;
using SCADA.Drive.Siemens.PPI;
using StandIns;
using Xunit;

namespace SCADA.Tests.Siemens
{
    public class PpiTests
    {
        [Fact]
        public void S7_200OverPpiWritesAndReadsEachArea()
        {
            using (var dev = new PpiDevice())
            using (var plc = new S7_200(TestNet.Comm(dev.Port), 2))
            {
                Assert.True(plc.WriteReg("VW10", 1234));
                Assert.Equal(1234, (int?)plc.ReadReg("VW10"));
                Assert.True(plc.WriteReg("VD20", 123456789));
                Assert.Equal(123456789, (int?)plc.ReadReg("VD20"));
                // Setting bit 3 of VB30 makes the byte read back as 8 (1 << 3). ResetBit clears it
                // again, and the bit is read back through its bit address.
                Assert.True(plc.SetBit("V30.3"));
                Assert.Equal(8, (int?)plc.ReadReg("VB30"));
                Assert.True(plc.ResetBit("V30.3"));
                Assert.Equal(0, (int?)plc.ReadReg("V30.3"));
                Assert.True(plc.WriteReg("MW4", 77));
                Assert.Equal(77, (int?)plc.ReadReg("MW4"));
                Assert.True(plc.SetBit("Q0.1"));
                Assert.Equal(1, (int?)plc.ReadReg("Q0.1"));
                Assert.True(plc.WriteReg("IB1", 5));
                Assert.Equal(5, (int?)plc.ReadReg("IB1"));
                // Timers and counters are addressed by number alone.
                Assert.True(plc.WriteReg("T3", 500));
                Assert.Equal(500, (int?)plc.ReadReg("T3"));
                Assert.True(plc.WriteReg("C4", 9));
                Assert.Equal(9, (int?)plc.ReadReg("C4"));
                Assert.True(plc.WriteReg("AQW1", 300));
                Assert.Equal(300, (int?)plc.ReadReg("AQW1"));
            }
        }
    }
}
