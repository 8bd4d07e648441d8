/*
 * Runs one write-then-read script against each of four SLMP driver types on a loopback test PLC,
 * and checks the QJ71E71 driver against a separate test PLC that speaks its own protocol. Each
 * test starts the test PLC first, then builds the driver on a client comm to that PLC's port.
 */
using System;
using SCADA.Comm;
using SCADA.Drive;
using SCADA.Drive.Mitsubishi.QPLC;
using SCADA.Drive.Mitsubishi.SLMP;
using StandIns;
using Xunit;

namespace SCADA.Tests.Mitsubishi
{
    public class SlmpTests
    {
        [Theory]
        [InlineData(typeof(SLMPBin))]
        [InlineData(typeof(QSLMPBin))]
        [InlineData(typeof(SLMPASCII))]
        [InlineData(typeof(QSLMPASCII))]
        public void ReadsAndWritesWordsBitsBitOfWordInt32AndString(Type driver)
        {
            // The driver is built by reflection with the comm and station 0, so every listed type
            // needs a public constructor that takes those two arguments.
            using (var plc = new SlmpStandIn())
            using (var slmp = (BaseProtocol)Activator.CreateInstance(driver, TestNet.Comm(plc.Port), 0))
            {
                Assert.True(slmp.WriteReg("D10", -2, 1234));
                // Two values written at D10 fill D10 and D11. Reading two words back and taking
                // Short gives the signed -2.
                Assert.Equal(-2, slmp.ReadNReg("D10", 2)["D10"].Short);
                Assert.Equal(1234, (int?)slmp.ReadReg("D11"));
                Assert.True(slmp.SetBit("M5"));
                Assert.Equal(1, (int?)slmp.ReadReg("M5"));
                Assert.True(slmp.SetBit("D0.5"));
                Assert.Equal(1, (int?)slmp.ReadReg("D0.5"));
                // Setting bit 5 of D0 leaves the whole word at 2^5 = 32.
                Assert.Equal(32, (int?)slmp.ReadReg("D0"));
                Assert.True(slmp.SetBit("D0.C"));
                // ".C" is hex bit 12. A three-bit read from D0.A returns D0.A, D0.B and D0.C.
                Assert.Equal(1, slmp.ReadNReg("D0.A", 3)["D0.C"].Value);
                Assert.True(slmp.WriteReg("SD10", 1234));
                Assert.Equal(1234, (int?)slmp.ReadReg("SD10"));
                Assert.True(slmp.SetBit("R0.3"));
                Assert.Equal(8, (int?)slmp.ReadReg("R0"));
                // The 32-bit value takes D20 and D21 and is read back whole through Int32.
                Assert.True(slmp.WriteObject("D20", null, 123456789));
                Assert.Equal(123456789, slmp.ReadNReg("D20", 2)["D20"].Int32);
                Assert.True(slmp.WriteReg("D30", "AB12"));
                Assert.Equal("AB12", (string)slmp.ReadString("D30", 4));
            }
        }

        [Fact]
        public void QJ71E71ReadsAndWritesWordsOverMelsoft()
        {
            using (var plc = new MelsoftStandIn())
            using (var q = new QJ71E71(TestNet.Comm(plc.Port), 0))
            {
                Assert.True(q.WriteReg("D10", 1234, 5678));
                Assert.Equal(5678, (int?)q.ReadReg("D11"));
            }
        }

        [Fact]
        public void QJ71E71BitsReadBackAsSet()
        {
            using (var plc = new MelsoftStandIn())
            using (var q = new QJ71E71(TestNet.Comm(plc.Port), 0))
            {
                Assert.True(q.SetBit("M3"));
                Assert.True(q.WriteReg("M5", 1));
                Assert.Equal(1, (int?)q.ReadReg("M3"));
                Assert.Equal(0, (int?)q.ReadReg("M4"));
                Assert.Equal(1, (int?)q.ReadReg("M5"));
            }
        }
    }
}
