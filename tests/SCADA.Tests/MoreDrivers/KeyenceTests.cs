/*
 * Drives the KV5000 host-link driver against a loopback test PLC. It covers consecutive DM words,
 * a relay bit inside a multi-bit read, a counter written as CC and read as C, and a write the PLC
 * refuses.
 */
using SCADA.Drive.Keyence;
using StandIns;
using Xunit;

namespace SCADA.Tests.MoreDrivers
{
    public class KeyenceTests
    {
        [Fact]
        public void HostLinkWritesAndReadsBackWordsBitsAndCounters()
        {
            using (var plc = new KVHostLink())
            using (var kv = new KV5000(TestNet.Comm(plc.Port), 0))
            {
                Assert.True(kv.WriteReg("DM100", 1234, 567));
                var dm = kv.ReadNReg("DM100", 2);
                Assert.Equal(1234, dm["DM100"].Value);
                Assert.Equal(567, dm["DM101"].Value);

                Assert.True(kv.SetBit("MR105"));
                // Reading six relays from MR100 returns MR100 through MR105, with only MR105 set.
                var mr = kv.ReadNReg("MR100", 6);
                Assert.Equal(6, mr.Count);
                Assert.Equal(1, mr["MR105"].Value);
                Assert.Equal(0, mr["MR104"].Value);

                Assert.True(kv.WriteReg("CC3", 42));
                Assert.Equal(42, (int?)kv.ReadReg("C3"));

                // Marking DM7 write-protected in the test PLC makes the driver's WriteReg return
                // false.
                plc.WriteProtected.Add("DM7");
                Assert.False(kv.WriteReg("DM7", 1));
            }
        }
    }
}
