/*
 * Tests drivers that report results on their own. The Peer either pushes unasked frames or answers
 * a single start or query request. Each result is collected through the driver's ParaReceived
 * event or read from its listen registers. Every push is followed by a wait for the next result,
 * so results are checked in the order their frames were sent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SCADA.Instrument;
using SCADA.Instrument.ChangChuang;
using SCADA.Instrument.InstrumentType.Safety;
using SCADA.Instrument.OMKQN;
using SCADA.Instrument.ShinKO;
using SCADA.Instrument.ZheZhou;
using Xunit;

namespace SCADA.Tests.Instruments
{
    public class PushInstrumentTests
    {
        static List<InstrumentResponsePara> Collect(BaseInstrument instrument)
        {
            var received = new List<InstrumentResponsePara>();
            // The handler fills the list while the test polls its Count, so each add happens under
            // a lock on the list.
            instrument.ParaReceived += (s, e) => { lock (received) received.Add(e.Response); };
            return received;
        }

        [Fact]
        public void CC7110ResultsArriveForEachTestType()
        {
            // A frame is 0xCC, the test code as one ASCII character, nine zero bytes, then the
            // value as eight ASCII characters such as "0002.500".
            byte[] Frame(char code, string value) => new byte[] { 0xCC, (byte)code }.Concat(new byte[9]).Concat(Encoding.ASCII.GetBytes(value)).ToArray();
            using (var peer = new Peer())
            using (var cc = new CC7110(peer.Comm, 1))
            {
                var received = Collect(cc);
                peer.Push(Frame('A', "0000.000"));          // AC under test: no result
                peer.Push(Frame('O', "0001.500"));
                // Only one result after the 'A' and 'O' frames shows that the all-zero 'A' frame
                // produces none.
                Assert.True(TestNet.WaitUntil(() => received.Count == 1));
                peer.Push(Frame('P', "0002.500"));
                Assert.True(TestNet.WaitUntil(() => received.Count == 2));
                peer.Push(Frame('Q', "0100.000"));
                Assert.True(TestNet.WaitUntil(() => received.Count == 3));
                peer.Push(Frame('h', "0000.200"));
                Assert.True(TestNet.WaitUntil(() => received.Count == 4));

                var results = received.Cast<HiPortResutl>().ToList();
                // The codes 'O', 'P', 'Q' and 'h' are expected to give AC, DC, IR and IR, and only
                // the 'h' frame gives NG.
                Assert.Equal(new[] { HipotTypes.AC, HipotTypes.DC, HipotTypes.IR, HipotTypes.IR }, results.Select(r => r.HipotType).ToArray());
                Assert.Equal(new[] { MeasureResult.OK, MeasureResult.OK, MeasureResult.OK, MeasureResult.NG }, results.Select(r => r.Resutl).ToArray());
                Assert.Equal(2.5, results[1].LeakageCurrent);
                Assert.Equal(100, results[2].InsulationResistance);
                Assert.Equal(0.2, results[3].InsulationResistance);
            }
        }

        [Fact]
        public void YG110AAndYG211SResultsArrive()
        {
            using (var peer = new Peer())
            using (var yg = new YG110A(peer.Comm, 1))
            {
                var received = Collect(yg);
                // Both YG110A frames are 0x54 0x31 followed by six ASCII characters. A number such
                // as "   123" gives an OK coil count, and "-OPEN-" gives NG with no error text.
                peer.Push(new byte[] { 0x54, 0x31 }.Concat(Encoding.ASCII.GetBytes("   123")).ToArray());
                Assert.True(TestNet.WaitUntil(() => received.Count == 1));
                peer.Push(new byte[] { 0x54, 0x31 }.Concat(Encoding.ASCII.GetBytes("-OPEN-")).ToArray());
                Assert.True(TestNet.WaitUntil(() => received.Count == 2));
                var results = received.Cast<YG110AResultResponse>().ToList();
                Assert.Equal(MeasureResult.OK, results[0].Resutl);
                Assert.Equal(123, results[0].CoilNumber);
                Assert.Equal(MeasureResult.NG, results[1].Resutl);
                Assert.Null(results[1].ErrorMsg);
            }
            using (var peer = new Peer())
            using (var yg = new YG211S(peer.Comm, 2))
            {
                var received = Collect(yg);
                // Start (0x98) runs a test; the tester answers with 5 header bytes, 250 wave points, verdict and 0x55 0xAA
                peer.Reply = q => q.SequenceEqual(new byte[] { 0x98 })
                    ? Enumerable.Range(0, 262).Select(i => (byte)(i == 0xFF ? 0x65 : i == 0x104 ? 0x55 : i == 0x105 ? 0xAA : i % 200)).ToArray()
                    : null;
                // Start returning true does not carry the result, which still arrives through
                // ParaReceived, hence the wait below.
                Assert.True(yg.Start());
                Assert.True(TestNet.WaitUntil(() => received.Count == 1));
                var result = (YG211SResultResponse)received[0];
                Assert.Equal(MeasureResult.OK, result.Resutl);
                Assert.Equal(250, result.Wave.Count);
                // Wave point k is byte k + 5 of the answer, so point 10 is byte 15, whose value 15
                // % 200 is 15.
                Assert.Equal(15, result.Wave[10].Y);
            }
        }

        [Fact]
        public void GiJCYSendsThenListensForTheResult()
        {
            using (var peer = new Peer())
            using (var meter = new GiJCY(peer.Comm, 0))
            {
                // 220.50 V, 1.234 A, 18 rpm (a 0x12 data byte), 275.60 W, ended by 0x12: 14 bytes
                peer.Reply = q => q.SequenceEqual(new byte[] { 0, 1 })
                    ? new byte[] { 1, 0x56, 0x22, 0x04, 0xD2, 0, 0, 0, 0x12, 0, 0, 0x6B, 0xA8, 0x12 } : null;
                meter.BeginListen(new List<string>(), 20);
                // The fields are big-endian: 0x5622 = 22050 gives 220.50 V, 0x04D2 = 1234 gives
                // 1.234 A, 0x00000012 gives 18 rpm, and 0x6BA8 = 27560 gives 275.60 W. The rpm
                // byte equals the end byte 0x12, so the frame is expected not to end there.
                Assert.True(TestNet.WaitUntil(() => meter.ListenReg["Power"].Float == 275.6f, 4000));
                Assert.Equal(220.5f, meter.ListenReg["Voltage"].Float);
                Assert.Equal(1.234f, meter.ListenReg["Apms"].Float);
                Assert.Equal(18, meter.ListenReg["Rpm"].Value);
            }
        }

        [Fact]
        public void ShinKoScaleReadsTheWeight()
        {
            using (var peer = new Peer())
            using (var scale = new ShinKoScale(peer.Comm, 0))
            {
                // The pushed line holds a signed value, the unit "kg", the state "ST" and CR LF,
                // and each part is expected to land in its own register.
                peer.Push(Encoding.ASCII.GetBytes("+0012.34kgST\r\n"));
                Assert.True(TestNet.WaitUntil(() => scale.ListenReg["Data"].Float == 12.34f));
                Assert.Equal("kg", scale.ListenReg["Unit"].StringValue);
                Assert.Equal("ST", scale.ListenReg["State"].StringValue);
            }
        }
    }
}
