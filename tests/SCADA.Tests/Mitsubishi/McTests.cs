using System;
using SCADA.Comm;
using SCADA.Drive;
using SCADA.Drive.Mitsubishi.MC;
using StandIns;
using Xunit;

namespace SCADA.Tests.Mitsubishi
{
    public class McTests
    {
        [Fact]
        public void MC1EBinaryReadsAndWritesWordsAndBits()
        {
            using (var plc = new MC1EStandIn())
            using (var mc = new MC1E(TestNet.Comm(plc.Port), 0))
            {
                Assert.True(mc.WriteReg("D10", 1234));
                Assert.Equal(1234, (int?)mc.ReadReg("D10"));
                Assert.True(mc.SetBit("M5"));
                Assert.Equal(1, (int?)mc.ReadReg("M5"));
                Assert.True(mc.ResetBit("M5"));
                Assert.Equal(0, (int?)mc.ReadReg("M5"));
            }
        }

        [Fact]
        public void MC1EAsciiReadsAndWritesWords()
        {
            using (var plc = new MC1EStandIn())
            using (var mc = new MC1EASCII(TestNet.Comm(plc.Port), 0))
            {
                Assert.True(mc.WriteReg("D10", -2, 5678));
                // Reading two words from D10 keys the result by the first address, and Short gives
                // the signed 16-bit view, so -2 comes back as -2.
                Assert.Equal(-2, mc.ReadNReg("D10", 2)["D10"].Short);
                Assert.Equal(5678, (int?)mc.ReadReg("D11"));
            }
        }

        [Fact]
        public void MC1EAsciiBitsReadBackAsWritten()
        {
            using (var plc = new MC1EStandIn())
            using (var mc = new MC1EASCII(TestNet.Comm(plc.Port), 0))
            {
                Assert.True(mc.WriteReg("M20", 1));
                Assert.Equal(1, (int?)mc.ReadReg("M20"));
                // M28 is eight bits past M20 and must stay 0, so a bit write is expected to touch
                // only its own bit.
                Assert.Equal(0, (int?)mc.ReadReg("M28"));
            }
        }

        [Fact]
        public void MC1EEndCodeAndSilenceAreFailures()
        {
            using (var plc = new MC1EStandIn())
            using (var mc = new MC1E(TestNet.Comm(plc.Port), 0))
            using (var mute = new MC1E(new TcpComm("127.0.0.1", TestNet.FreePort()) { RespondTimeOut = 200 }, 0))
            {
                var res = mc.WriteReg("D2000", 1);
                Assert.False(res.ReturnValue);
                Assert.False(res.IsSucceed);
                Assert.Contains("0x56", $"{res.ErrorMessage}");
                Assert.False(mute.WriteReg("D1", 1).ReturnValue);
            }
        }

        [Theory]
        [InlineData(typeof(MCF1), false, false)]
        [InlineData(typeof(MCF1CheckSum), false, true)]
        [InlineData(typeof(MCF4), true, false)]
        [InlineData(typeof(MCF4CheckSum), true, true)]
        public void FormatsOneAndFourReadAndWriteWordsBitsAndCounters(Type driver, bool format4, bool sum)
        {
            using (var plc = new McFormatStandIn(format4, sum))
            using (var mc = (BaseProtocol)Activator.CreateInstance(driver, TestNet.Comm(plc.Port), 0))
            {
                Assert.True(mc.WriteReg("D10", -2, 1234));
                Assert.Equal(-2, mc.ReadNReg("D10", 2)["D10"].Short);
                Assert.Equal(1234, (int?)mc.ReadReg("D11"));
                Assert.True(mc.SetBit("M3"));
                Assert.Equal(1, (int?)mc.ReadReg("M3"));
                Assert.True(mc.WriteReg("CC5", 12));
                Assert.Equal(12, (int?)mc.ReadReg("CC5"));
            }
        }
    }
}
