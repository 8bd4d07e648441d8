/*
 * Drives polled instrument drivers against a loopback Peer that answers only the exact request
 * each driver is expected to send and stays silent otherwise. Some tests call a read method
 * directly. The others start the driver's listen loop with BeginListen and use TestNet.WaitUntil
 * to wait until the listen registers hold the values encoded in the scripted reply. Silent and
 * corrupt replies are used to check the failure paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SCADA.Drive;
using SCADA.Instrument.AIP;
using SCADA.Instrument.Ainuo;
using SCADA.Instrument.AWA;
using SCADA.Instrument.InstrumentType.Power;
using SCADA.Instrument.InstrumentType.Safety;
using SCADA.Instrument.JISC;
using SCADA.Instrument.NaPui;
using SCADA.Instrument.WenLingSanJia;
using Xunit;

namespace SCADA.Tests.Instruments
{
    public class PolledInstrumentTests
    {
        [Fact]
        public void AN96616FMRaisesTestFinishWhenTestingTurnsToFinishAndParsesTheItems()
        {
            // 7 items of 23 digits: type, five 4-digit fields, two flags (the last is the result)
            string Item(int type, int a, int b, int result) => $"{type}{a:D4}{b:D4}{0:D12}0{result}";
            // Counts the status polls the peer has answered: the first answer reports status 3 and
            // every later one reports 4, so the status changes into the finished state exactly
            // once.
            int polls = 0;
            using (var peer = new Peer())
            using (var tester = new AN96616FM(peer.Comm, 1))
            {
                // The reply is "{0010", then seven 23-digit items (161 digits) zero-padded to 189
                // characters, then the status digit and "00}". The test expects item 1's 2500 and
                // 123 to read as 25.0 and 12.3, item 2's 1999 as 199.9, and item 3's 52 as 0.52.
                peer.Text = q => q != "{001000}" ? null
                    : ("{0010" + Item(1, 2500, 123, 1) + Item(2, 500, 1999, 1) + Item(3, 1500, 52, 2)
                       + string.Concat(Enumerable.Range(4, 4).Select(t => Item(t, 0, 0, 0)))).PadRight(189, '0')
                      + (polls++ == 0 ? "3" : "4") + "00}";
                int finished = 0;
                tester.TestFinish += (s, e) => finished++;
                tester.BeginListen(new List<string>(), 20);

                // Waiting for more than three polls means several polls have already reported the
                // finished state, so a count of one shows that the event fires on the change and
                // not on every poll.
                Assert.True(TestNet.WaitUntil(() => finished == 1 && polls > 3, 5000));
                Assert.Equal(1, finished);
                Assert.Equal("测试结束", tester.ListenReg["InstrumentStatus"].StringValue);
                Assert.Equal(25.0f, tester.ListenReg["GroundingAmps"].Float);
                Assert.Equal(12.3f, tester.ListenReg["GroundingResistance"].Float);
                Assert.Equal(199.9f, tester.ListenReg["InsulatedResistance"].Float);
                Assert.Equal(0.52f, tester.ListenReg["PunctureAmps"].Float);
                Assert.Equal(2, tester.ListenReg["PunctureResult"].Value);
            }
        }

        [Fact]
        public void PM9805ReadResultGivesVoltageCurrentAndPower()
        {
            using (var peer = new Peer())
            using (var meter = new PM9805(peer.Comm, 1))
            {
                peer.Reply = q =>
                {
                    // Only a four-byte read request is answered, and its last byte must be the low
                    // byte of the sum of the first three.
                    if (q.Length != 4 || q[0] != (byte)PM9805FuntionTypes.Read || q[3] != (byte)(q[0] + q[1] + q[2])) return null;
                    // The reply echoes the first two request bytes, then gives the data length: 20
                    // bytes for five 4-byte floats, ended by a truncated byte-sum checksum.
                    var r = new List<byte> { q[0], q[1], 20 };
                    foreach (var f in new[] { 220.5f, 1.25f, 275.5f, 50f, 0.99f }) r.AddRange(BitConverter.GetBytes(f));
                    r.Add((byte)r.Sum(b => b));
                    return r.ToArray();
                };
                var result = (PoweMeterReuslt)meter.ReadResult();
                Assert.Equal(220.5, result.Voltage);
                Assert.Equal(1.25, result.Current);
                Assert.Equal(275.5, result.Power);
                Assert.Equal(50, result.Frequency);

                // With no answer, the read is expected to return null instead of a result.
                peer.Reply = q => null;
                Assert.Null(meter.ReadResult());
            }
        }

        [Fact]
        public void AIP7130ReadParameterFillsTheACDCAndIRHipotParameters()
        {
            var memory = new Dictionary<string, string>
            {
                ["FUNC:SOURce:STEP 2:AC:VOLT"] = "1500", ["FUNC:SOURce:STEP 2:AC:TTIM"] = "3",
                ["FUNC:SOURce:STEP 2:AC:FREQ"] = "60", ["FUNC:SOURce:STEP 2:DC:VOLT"] = "2100",
                ["FUNC:SOURce:STEP 2:DC:WTIM"] = "0.5", ["FUNC:SOURce:STEP 2:IR:VOLT"] = "500",
            };
            using (var peer = new Peer())
            using (var aip = new AIP7130(peer.Comm, 1))
            {
                // Queries ending in "?\n" are answered from the memory table, using the query with
                // the "?" and newline stripped as the key. A missing key answers "0", so only the
                // listed channel-2 entries give nonzero values.
                peer.Text = q => q.EndsWith("?\n") ? (memory.TryGetValue(q.TrimEnd('?', '\n'), out var v) ? v : "0") + "\n" : null;
                var para = (HipotParameter)aip.ReadParameter(new AIP7130Request { Channel = 2 });

                Assert.Equal(HipotTypes.AC, para.HipotAC.HipotType);
                Assert.Equal(1500, para.HipotAC.Voltage);
                Assert.Equal(3, para.HipotAC.TestTime);
                Assert.Equal(60, para.HipotAC.Frequence);
                Assert.Equal(2100, para.HipotDC.Voltage);
                Assert.Equal(0.5, para.HipotDC.WaitTime);
                Assert.Equal(HipotTypes.IR, para.HipotIR.HipotType);
                Assert.Equal(500, para.HipotIR.Voltage);
            }
        }

        [Fact]
        public void AWA5561ReadsTheSoundLevel()
        {
            using (var peer = new Peer())
            using (var awa = new AWA5561(peer.Comm, 0))
            {
                peer.Text = q => q == "AWA0" ? "AWA0,065.3,A\x03" : null;
                awa.BeginListen(new List<string>(), 20);
                Assert.True(TestNet.WaitUntil(() => awa.ListenReg["Decibel"].Float == 65.3f, 4000));
                Assert.Equal(1, awa.ListenReg["ConnectState"].Value);
            }
        }

        [Fact]
        public void PROReadsForceAndStroke()
        {
            using (var peer = new Peer())
            using (var pro = new PRO(peer.Comm, 2))
            {
                peer.Text = q => q == "01REFD\r\n" ? "  12.500gf   3.250mm\r\n" : null;
                pro.BeginListen(new List<string>(), 20);
                Assert.True(TestNet.WaitUntil(() => pro.ListenReg["行程"].Float == 3.25f, 4000));
                Assert.Equal(12.5f, pro.ListenReg["弹力"].Float);
                Assert.Equal(new System.Drawing.PointF(3.25f, 12.5f), pro.LastPoint);
            }
        }

        [Fact]
        public void FlowAndRpmMeterReadsFlowAndRpmAndCountsChecksumErrorsAsFails()
        {
            // BCD digits: 50.00 Hz, 1450.0 rpm, rotor 48.50, slip 3.0, flow 12.34, flow frequency 56.7
            var frame = new List<byte> { 0xAA, 0x50, 0x00, 0x01, 0x45, 0x00, 0x00, 0x48, 0x50, 2, 0x00, 0x30,
                0x00, 0x12, 0x34, 2, 0x00, 0x05, 0x67, 1, 0, 0, 0, 0 };
            // The checksum byte is the low byte of the sum of the 24 bytes before it, so frame[24]
            // is the checksum.
            frame.Add((byte)frame.Sum(b => b));
            // The corrupt copy keeps the 24 data bytes and adds one to the checksum.
            var corrupt = frame.Take(24).Concat(new[] { (byte)(frame[24] + 1) }).ToArray();
            int bad = -1, silent = 0;
            // A 150 ms response timeout keeps each silent poll short.
            using (var peer = new Peer(150))
            using (var meter = new FlowAndRpmMetter(peer.Comm, 1))
            {
                byte[] Silent() { silent++; return null; }
                // While bad is -1, every poll gets the good frame. After bad is set to 0, the
                // calls that see bad at 0 to 9 get the corrupt frame, and from the eleventh call
                // on, Silent counts the request and drops it.
                peer.Reply = q => !q.SequenceEqual(new byte[] { 0x55 }) ? null
                    : bad < 0 ? frame.ToArray() : bad++ < 10 ? corrupt : Silent();
                meter.BeginListen(new List<string>(), 10);
                Assert.True(TestNet.WaitUntil(() => meter.ListenReg["Flow"].Double == 12.34, 4000));
                Assert.Equal(1450.0, meter.ListenReg["Rpm"].Double);
                Assert.Equal(48.5, meter.RotorFrequency);
                Assert.Equal(56.7, meter.FlowFrequency, 6);

                // ten replies with a wrong checksum, then silence: the first silent poll is the eleventh fail
                bad = 0;
                // The silent > 3 limit ends the wait if the register never turns Bad, so the
                // asserts below can report the failure.
                TestNet.WaitUntil(() => meter.ListenReg["Rpm"].State == RegState.Bad || silent > 3, 5000);
                Assert.Equal(RegState.Bad, meter.ListenReg["Rpm"].State);
                Assert.True(silent <= 2);
            }
        }
    }
}
