/*
 * Opens TCP and serial MicroSmart drivers on the same test PLC, so a write through either one is
 * read back through the other. It then checks a long counter listen.
 */
using SCADA.Drive.IDEC;
using StandIns;
using Xunit;

namespace SCADA.Tests.MoreDrivers
{
    public class IdecTests
    {
        [Fact]
        public void MicroSmartWritesOverTcpAndReadsBackOverTheSerialDriver()
        {
            using (var plc = new MicroSmart())
            using (var tcp = new MSCPTCP(TestNet.Comm(plc.Port), 1))
            using (var serial = new MSCP(TestNet.Comm(plc.Port), 1))
            {
                Assert.True(tcp.WriteReg("D10", 1234, 0xABCD));
                Assert.True(tcp.SetBit("M12"));
                Assert.True(serial.WriteReg("D20", -5, 7));
                Assert.Equal(-5, tcp.ReadNReg("D20", 2)["D20"].Short);
                Assert.Equal(7, (int?)tcp.ReadReg("D21"));

                var d = serial.ReadNReg("D10", 2);
                Assert.Equal(1234, d["D10"].Value);
                Assert.Equal(0xABCD, d["D11"].Value);
                Assert.Equal(1, (int?)serial.ReadReg("M12"));
                Assert.Equal(0, (int?)serial.ReadReg("M11"));
                Assert.True(serial.ResetBit("M12"));
                Assert.Equal(0, (int?)tcp.ReadReg("M12"));

                // a listen of many counter values is read in packages whose length fits the frame
                plc.Memory["C150"] = 7;
                // The listen spans 200 values. The wait ends once CC150 exists in ListenReg and
                // shows the 7 stored as C150 in the test PLC.
                tcp.BeginListen("CC0~CC199", 20);
                Assert.True(TestNet.WaitUntil(() => tcp.ListenReg.ContainsKey("CC150") && tcp.ListenReg["CC150"].Value == 7));
            }
        }
    }
}
