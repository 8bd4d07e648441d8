/*
 * Runs the Allen-Bradley drivers Logix5000 and MicroLogix against a local EtherNet/IP device
 * simulator, with each driver opened on the simulator's port through TestNet.Comm. Logix tags are
 * seeded with SetTag (name, CIP type code, raw bytes). MicroLogix data-file words are put there by
 * the driver's own WriteReg. Each test then checks single reads, ranged and ';'-separated
 * multi-tag reads, and background polling through BeginListen and ListenReg.
 */
using System;
using System.Linq;
using SCADA.Drive.AllenBradley;
using StandIns;
using Xunit;

namespace SCADA.Tests.CipOmron
{
    public class AllenBradleyTests
    {
        /// <summary>
        /// Packs each short as two bytes in BitConverter's host byte order and joins them, so
        /// Shorts(0, 10) gives 00 00 0A 00 on a little-endian host.
        /// </summary>
        static byte[] Shorts(params short[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();

        [Fact]
        public void Logix5000ReadsScalarArrayElementsAndSeveralTagsInOneRequest()
        {
            using (var plc = new EtherNetIpDevice())
            using (var logix = new Logix5000(TestNet.Comm(plc.Port), 0))
            {
                // 0xC4 is the CIP DINT type code, so Speed is a 32-bit signed tag; 0xC3 (INT)
                // below makes Tag an array of 16-bit elements.
                plc.SetTag("Speed", 0xC4, BitConverter.GetBytes(1234));
                plc.SetTag("Tag", 0xC3, Shorts(0, 10, 20, 30, 40, 50, 60));

                Assert.Equal(1234, (int?)logix.ReadReg("Speed"));

                // "Tag(3,5)" names elements 3 through 5 inclusive, each returned under its own key
                // "Tag[i]"; with the seeded 0, 10, 20, … element 3 is 30.
                var elements = logix.ReadNReg("Tag(3,5)");
                Assert.Equal(new int?[] { 30, 40, 50 }, new[] { "Tag[3]", "Tag[4]", "Tag[5]" }.Select(k => elements[k].Value));

                // Names joined by ';' come back merged into one dictionary, keyed just as their
                // single reads are.
                var several = logix.ReadNReg("Speed;Tag(3,5)");
                Assert.Equal(1234, several["Speed"].Value);
                Assert.Equal(50, several["Tag[5]"].Value);
            }
        }

        [Fact]
        public void Logix5000ReadsLintUlintAndUintTags()
        {
            using (var plc = new EtherNetIpDevice())
            using (var logix = new Logix5000(TestNet.Comm(plc.Port), 0))
            {
                // C5, C9 and C7 are the CIP LINT, ULINT and UINT type codes, matching the test's
                // name.
                plc.SetTag("Total", 0xC5, BitConverter.GetBytes(-5000000000L));
                plc.SetTag("Count", 0xC9, BitConverter.GetBytes(6000000000L));
                plc.SetTag("Level", 0xC7, BitConverter.GetBytes((ushort)65535));
                var regs = logix.ReadNReg("Total;Count;Level");
                // Values that do not fit in 32 bits are read through Int64 rather than Value.
                Assert.Equal(-5000000000L, regs["Total"].Int64);
                Assert.Equal(6000000000L, regs["Count"].Int64);
                // The UINT 65535 reads as positive 65535, so 16-bit unsigned data is not
                // sign-extended.
                Assert.Equal(65535, regs["Level"].Value);
            }
        }

        [Fact]
        public void Logix5000UnknownTagGivesEmptyResult()
        {
            using (var plc = new EtherNetIpDevice())
            using (var logix = new Logix5000(TestNet.Comm(plc.Port), 0))
            {
                // An unknown tag gives an empty result dictionary instead of an exception.
                Assert.Empty(logix.ReadNReg("Missing"));
            }
        }

        [Fact]
        public void MicroLogixWritesAndReadsIntegerFloatBitAndTimerFiles()
        {
            using (var plc = new EtherNetIpDevice())
            using (var ml = new MicroLogix(TestNet.Comm(plc.Port), 0))
            {
                // Addresses use data-file notation: N integer, F float, B bit and T timer files,
                // with file number, element and optional /bit or .sub-element.
                Assert.True(ml.WriteReg("N7:0", 1234));
                Assert.Equal(1234, (int?)ml.ReadReg("N7:0"));

                // Floats travel as their raw 32-bit pattern: 2.5f is reinterpreted as an int to
                // write, and the int read back is reinterpreted as a float.
                Assert.True(ml.WriteReg("F8:0", BitConverter.ToInt32(BitConverter.GetBytes(2.5f), 0)));
                Assert.Equal(2.5f, BitConverter.ToSingle(BitConverter.GetBytes(ml.ReadReg("F8:0").ReturnValue.Value), 0));

                // Trace: the word starts at 0x0101; setting bit 5 through "B3:0/5" adds 0x0020,
                // giving 0x0121, and clearing bit 8 leaves 0x0021, so a "/n" write changes only
                // that bit.
                Assert.True(ml.WriteReg("B3:0", 0x0101));
                Assert.True(ml.WriteReg("B3:0/5", 1));
                Assert.Equal(1, (int?)ml.ReadReg("B3:0/5"));
                Assert.Equal(0x0121, (int?)ml.ReadReg("B3:0"));
                Assert.True(ml.WriteReg("B3:0/8", 0));
                Assert.Equal(0x0021, (int?)ml.ReadReg("B3:0"));

                Assert.True(ml.WriteReg("T4:0.ACC", 500));
                Assert.Equal(500, (int?)ml.ReadReg("T4:0.ACC"));
                // Writing ACC leaves the timer's PRE word at 0.
                Assert.Equal(0, (int?)ml.ReadReg("T4:0.PRE"));
            }
        }

        [Fact]
        public void MicroLogixReadsAndPollsSeveralTimerSubElements()
        {
            using (var plc = new EtherNetIpDevice())
            using (var ml = new MicroLogix(TestNet.Comm(plc.Port), 0))
            {
                Assert.True(ml.WriteReg("T4:0.PRE", 1000));
                Assert.True(ml.WriteReg("T4:0.ACC", 500));
                Assert.True(ml.WriteReg("T4:1.ACC", 11));
                Assert.True(ml.WriteReg("T4:1.PRE", 777));
                Assert.True(ml.WriteReg("T4:2.ACC", 22));
                Assert.True(ml.WriteReg("T4:5.ACC", 55));
                // The range "T4:0.ACC~T4:2.ACC" spans timers 0 to 2, and the result also holds
                // T4:1.PRE, so whole timer elements come back, not only the ACC words named.
                var read = ml.ReadNReg("T4:0.ACC~T4:2.ACC");
                Assert.Equal(new[] { 500, 11, 22, 777 }, new[] { "T4:0.ACC", "T4:1.ACC", "T4:2.ACC", "T4:1.PRE" }.Select(t => read[t].Value.Value));

                // The poll list is comma-separated and need not be contiguous: T4:5.ACC lies
                // outside the other timers.
                ml.BeginListen("T4:0.ACC,T4:0.PRE,T4:2.ACC,T4:5.ACC", 50);
                Assert.True(TestNet.WaitUntil(() => ml.ListenReg["T4:0.ACC"].Value == 500 && ml.ListenReg["T4:0.PRE"].Value == 1000 && ml.ListenReg["T4:2.ACC"].Value == 22 && ml.ListenReg["T4:5.ACC"].Value == 55));
            }
        }
    }
}
