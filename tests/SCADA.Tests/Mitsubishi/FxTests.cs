using SCADA.Comm;
using SCADA.Drive.Mitsubishi.FX;
using StandIns;
using Xunit;

namespace SCADA.Tests.Mitsubishi
{
    public class FxTests
    {
        [Fact]
        public void PlainFormReadsAndWritesWordsBitsTimersCountersAndForces()
        {
            using (var plc = new FxStandIn())
            using (var fx = new FX1N(TestNet.Comm(plc.Port), 0))
            {
                Assert.True(fx.WriteReg("D10", 1234));
                Assert.Equal(1234, (int?)fx.ReadReg("D10"));
                Assert.True(fx.SetBit("M5"));
                // The Y output is written with WriteReg and the value 1 instead of SetBit, and is
                // read back the same way as an M bit.
                Assert.True(fx.WriteReg("Y5", 1));
                Assert.Equal(1, (int?)fx.ReadReg("M5"));
                Assert.Equal(1, (int?)fx.ReadReg("Y5"));
                Assert.True(fx.ResetBit("M5"));
                Assert.Equal(0, (int?)fx.ReadReg("M5"));
                Assert.True(fx.WriteReg("TC5", 77));
                Assert.Equal(77, (int?)fx.ReadReg("TC5"));
                Assert.True(fx.WriteReg("CC200", 4321));
                Assert.Equal(4321, (int?)fx.ReadReg("CC200"));
            }
        }

        [Fact]
        public void EFormReadsAndWritesWordsForcedBitsBitOfWordAndR()
        {
            using (var plc = new FxStandIn())
            using (var fx = new FX3U(TestNet.Comm(plc.Port), "0"))
            {
                Assert.True(fx.WriteReg("D100", 4660));
                Assert.Equal(4660, (int?)fx.ReadReg("D100"));
                Assert.True(fx.SetBit("M300"));
                Assert.Equal(1, (int?)fx.ReadReg("M300"));
                Assert.True(fx.SetBit("D0.5"));
                Assert.Equal(1, (int?)fx.ReadReg("D0.5"));
                Assert.Equal(32, (int?)fx.ReadReg("D0"));
                Assert.True(fx.WriteReg("R3", 99));
                Assert.Equal(99, (int?)fx.ReadReg("R3"));
            }
        }

        [Fact]
        public void ThirtyTwoBitCountersKeepTheirHighWord()
        {
            using (var plc = new FxStandIn())
            using (var fx = new FX2N(TestNet.Comm(plc.Port), 0))
            {
                // 100000 does not fit in 16 bits, so reading it back unchanged shows that CC200
                // keeps 32 bits. The -7 written to CC201 checks that the sign is kept too.
                Assert.True(fx.WriteReg("CC200", 100000));
                Assert.True(fx.WriteReg("CC201", -7));
                Assert.Equal(100000, (int?)fx.ReadReg("CC200"));
                Assert.Equal(-7, (int?)fx.ReadReg("CC201"));
            }
        }

        [Fact]
        public void EFormForcedTimerAndCounterContactsReadBack()
        {
            using (var plc = new FxStandIn())
            using (var fx = new FX3U(TestNet.Comm(plc.Port), "0"))
            {
                // Timer and counter contacts are forced with SetBit and read back as bits.
                Assert.True(fx.SetBit("T5"));
                Assert.True(fx.SetBit("C3"));
                Assert.Equal(1, (int?)fx.ReadReg("T5"));
                Assert.Equal(1, (int?)fx.ReadReg("C3"));
            }
        }

        [Fact]
        public void EnetModelsSendTheSameFramesOverTcp()
        {
            using (var plc = new FxStandIn())
            using (var fx3 = new FX3UENET(TestNet.Comm(plc.Port), 0))
            using (var fx1 = new FX1NENET(TestNet.Comm(plc.Port), 0))
            {
                Assert.True(fx3.WriteReg("D7", 321));
                Assert.Equal(321, (int?)fx3.ReadReg("D7"));
                Assert.True(fx1.SetBit("M9"));
                Assert.Equal(1, (int?)fx1.ReadReg("M9"));
            }
        }

        [Fact]
        public void Fx0NAndFx1SUseThePlainForm()
        {
            using (var plc = new FxStandIn())
            using (var fx0 = new FX0N(TestNet.Comm(plc.Port), 0))
            using (var fx1 = new FX1S(TestNet.Comm(plc.Port), 0))
            {
                Assert.True(fx0.WriteReg("D1", 5));
                Assert.Equal(5, (int?)fx1.ReadReg("D1"));
                // counter values have their own block, apart from the Y outputs
                Assert.True(fx0.WriteReg("CC0", 1));
                Assert.Equal(1, (int?)fx1.ReadReg("CC0"));
                Assert.Equal(0, (int?)fx1.ReadReg("Y0"));
            }
        }
    }
}
