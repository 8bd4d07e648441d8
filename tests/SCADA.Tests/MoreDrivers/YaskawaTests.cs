/*
 * Writes MW registers and MB bits through the MEMOBUS extension driver to a loopback test PLC and
 * reads them back.
 */
using SCADA.Drive.Yaskawa;
using StandIns;
using Xunit;

namespace SCADA.Tests.MoreDrivers
{
    public class YaskawaTests
    {
        [Fact]
        public void ExtendedMemobusWritesAndReadsBackRegistersAndBits()
        {
            using (var plc = new ExtendedMemobus())
            using (var mp = new MemobusExtension(TestNet.Comm(plc.Port), 1))
            {
                // 4660 and 22136 are 0x1234 and 0x5678, written as two words at MW00010 and
                // MW00011.
                Assert.True(mp.WriteReg("MW00010", 4660, 22136));
                var mw = mp.ReadNReg("MW00010", 2);
                Assert.Equal(4660, mw["MW00010"].Value);
                Assert.Equal(22136, mw["MW00011"].Value);

                Assert.True(mp.WriteReg("MB000205", 1));
                Assert.Equal(1, (int?)mp.ReadReg("MB000205"));
                // MB000205 is bit 5 of MW00020, so the word reads 32.
                Assert.Equal(32, (int?)mp.ReadReg("MW00020"));
                Assert.True(mp.SetBit("MB000207"));
                Assert.True(mp.ResetBit("MB000205"));
                // Setting bit 7 and clearing bit 5 leaves only 2^7 = 128.
                Assert.Equal(128, (int?)mp.ReadReg("MW00020"));
            }
        }
    }
}
