/*
 * Fills the test PLC's DirectNET memory areas byte by byte and reads them back through the CCM
 * driver, both as a word and as single points.
 */
using SCADA.Drive.Koyo;
using StandIns;
using Xunit;

namespace SCADA.Tests.MoreDrivers
{
    public class KoyoTests
    {
        [Fact]
        public void CCMReadsWordsInputsOutputsAndCounters()
        {
            using (var plc = new DirectNet())
            using (var koyo = new CCMPLC(TestNet.Comm(plc.Port), 1))
            {
                // R10 (octal) is V-memory word 8 from 0x0401 on; I/Q/C are bytes of 8 points.
                plc.Area('1')[(0x400 + 8) * 2] = 0x03;
                // The word is stored low byte first, so 0x03 then 0x12 reads as 0x1203.
                plc.Area('1')[(0x400 + 8) * 2 + 1] = 0x12;
                plc.Area('2')[0] = 0x04;            // I2
                // Q17 is octal 15, which is bit 7 of byte 1, hence 0x80. C10 is octal 8, which is
                // bit 0 of byte 0x300 + 1.
                plc.Area('3')[1] = 0x80;            // Q17
                plc.Area('3')[0x300 + 1] = 0x01;    // C10

                Assert.Equal(0x1203, (int?)koyo.ReadReg("R10"));
                // After a successful read, the driver reports itself connected.
                Assert.Equal(SCADA.Comm.ConnectStates.Connected, koyo.ConnectState);
                var i = koyo.ReadNReg("I0", 8);
                Assert.Equal(1, i["I2"].Value);
                Assert.Equal(0, i["I3"].Value);
                Assert.Equal(1, (int?)koyo.ReadReg("Q17"));
                Assert.Equal(1, (int?)koyo.ReadReg("C10"));
            }
        }
    }
}
