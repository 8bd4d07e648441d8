/*
 * Runs three Omron drivers against local simulators. CIP_NX reads an EtherNet/IP tag seeded with
 * SetTag. HostLinkCModel writes and reads DM words and CIO bits on a Host Link C-mode device.
 * FxxxSmartCamera triggers a simulated FH camera whose Result string is parsed into the
 * TestCompleted event and ListenReg.
 */
using System.Collections.Generic;
using System.Threading;
using SCADA.Comm;
using SCADA.Drive.Omron;
using StandIns;
using Xunit;

namespace SCADA.Tests.CipOmron
{
    public class OmronTests
    {
        [Fact]
        public void CipNxReadsTag()
        {
            using (var plc = new EtherNetIpDevice())
            using (var nx = new CIP_NX(TestNet.Comm(plc.Port), 0))
            {
                plc.SetTag("Counter", 0xC4, System.BitConverter.GetBytes(-7));
                // The DINT bytes of -7 read back signed, as -7.
                Assert.Equal(-7, (int?)nx.ReadReg("Counter"));
            }
        }

        [Fact]
        public void HostLinkCModelWritesAndReadsDmWordsAndReadsCioBit()
        {
            using (var plc = new HostLinkCDevice())
            using (var hl = new HostLinkCModel(TestNet.Comm(plc.Port), 1))
            {
                // Several values are written to consecutive words from DM100, and
                // ReadNReg("DM100", 2) returns them keyed DM100 and DM101.
                Assert.True(hl.WriteReg("DM100", 0x1234, 0xBEEF));
                var words = hl.ReadNReg("DM100", 2);
                Assert.Equal(0x1234, words["DM100"].Value);
                Assert.Equal(0xBEEF, words["DM101"].Value);

                Assert.True(hl.WriteReg("CIO10", 0x0020));
                // "CIO10.05" is bit 5 of word CIO10; 0x0020 sets only bit 5, so bit 4 reads 0.
                Assert.Equal(1, (int?)hl.ReadReg("CIO10.05"));
                Assert.Equal(0, (int?)hl.ReadReg("CIO10.04"));
                // C 模式不写位
                Assert.False(hl.WriteReg("CIO10.04", 1));
            }
        }

        [Fact]
        public void FhCameraStartRaisesTestCompletedWithItems()
        {
            // Result is one comma-separated reply: the first field is the judgement, and the
            // numbers after it become TestItem in order.
            using (var cam = new FhCamera { Result = "normal,1.5,-2.25,0.025" })
            using (var comm = TestNet.Comm(cam.Port))
            using (var fh = new FxxxSmartCamera(comm, 0))
            {
                var done = new ManualResetEventSlim();
                List<float> items = null;
                // Start is followed by waiting up to 3000 ms on done for this event, rather than
                // expecting it to have fired within Start.
                fh.TestCompleted += (s, e) => { items = e.TestItem; done.Set(); };

                Assert.True(fh.Start());
                Assert.True(done.Wait(3000));
                Assert.Equal(new[] { 1.5f, -2.25f, 0.025f }, items);
                // Item1 is the second measured value, so ListenReg items are numbered from zero.
                Assert.Equal(-2.25f, fh.ListenReg["Item1"].Float);

                // a field that is not a number keeps its place as NaN
                cam.Result = "normal,1.5,NG,0.025";
                // Reset first, so the next wait sees only the second event.
                done.Reset();
                Assert.True(fh.Start());
                Assert.True(done.Wait(3000));
                Assert.Equal(new[] { 1.5f, float.NaN, 0.025f }, items);
            }
        }
    }
}
