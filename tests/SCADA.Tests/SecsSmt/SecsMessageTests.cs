/*
 * Checks that SECS-II messages encode to bytes and parse back to equal values. RoundTrip stamps a
 * device id and session id on the header, encodes the message, and parses it through the type's
 * own byte-list constructor. It then checks that the stream/function, reply flag and both ids
 * survived. The other tests inspect single bytes of the encoded header and of one item, covering
 * the reply flag, an empty text item and two-byte lengths.
 */
using System.Collections.Generic;
using System.Linq;
using SCADA.SECS;
using Xunit;

namespace SCADA.Tests.SecsSmt
{
    public class SecsMessageTests
    {
        /// <summary>
        /// The parse delegate is needed because each message type parses through its own
        /// List&lt;byte&gt; constructor.
        /// </summary>
        static T RoundTrip<T>(BaseSxFx msg, System.Func<List<byte>, T> parse) where T : BaseSxFx
        {
            msg.Header.DeviceID = 7;
            // The session id has four different bytes, so a swapped byte order would not compare
            // equal.
            msg.Header.SessionID = 0x01020304;
            var back = parse(msg.Encoding());
            Assert.Equal(msg.SxFx, back.Header.SxFx);
            Assert.Equal(msg.Header.RequireReply, back.Header.RequireReply);
            Assert.Equal(7, back.Header.DeviceID);
            Assert.Equal(0x01020304u, back.Header.SessionID);
            return back;
        }

        [Fact]
        public void MessagesEncodeToBytesAndParseBackToEqualValues()
        {
            // The SVID mixes uint, ushort and string. Comparing object arrays also compares CLR
            // types, since 1u does not equal 1, so each item must keep its exact type through the
            // round trip.
            var s1f3 = RoundTrip(new S1F3 { SVID = { 1u, (ushort)2, "SV3" } }, b => new S1F3(b));
            Assert.Equal(new object[] { 1u, (ushort)2, "SV3" }, s1f3.SVID);
            Assert.True(s1f3.Header.RequireReply);

            // This one list covers signed and unsigned integers of each width plus a bool.
            var s1f4 = RoundTrip(new S1F4 { SV = { -5, (short)-6, (sbyte)-7, 8L, 9UL, (byte)10, true } }, b => new S1F4(b));
            Assert.Equal(new object[] { -5, (short)-6, (sbyte)-7, 8L, 9UL, (byte)10, true }, s1f4.SV);
            Assert.False(s1f4.Header.RequireReply);

            var s2f41 = RoundTrip(new S2F41 { RCMD = "START", Parameters = { new Parameter { CPNAME = "PPID", CPVAL = "RCP1" }, new Parameter { CPNAME = "QTY", CPVAL = 3 } } }, b => new S2F41(b));
            Assert.Equal("START", s2f41.RCMD);
            Assert.Equal(new object[] { "PPID", "RCP1", "QTY", 3 }, s2f41.Parameters.SelectMany(p => new object[] { p.CPNAME, p.CPVAL }));

            var s5f1 = RoundTrip(new S5F1 { Action = AlarmAction.Set, AlarmType = AlarmType.EquipmentSafety, ALID = 1001u, ALTX = "Door open" }, b => new S5F1(b));
            Assert.Equal((AlarmAction.Set, AlarmType.EquipmentSafety, (object)1001u, "Door open"), (s5f1.Action, s5f1.AlarmType, s5f1.ALID, s5f1.ALTX));

            // V mixes a float, a double, a string and a byte list. The byte list is compared
            // element by element.
            var report = new S6F11.Report { RPTID = 1u, V = new List<dynamic> { 1.5f, 2.25, "LOT1", new List<byte> { 1, 2 } } };
            var s6f11 = RoundTrip(new S6F11 { DATAID = 0u, CEID = 100u, Reports = new List<S6F11.Report> { report } }, b => new S6F11(b));
            Assert.Equal(100u, (uint)s6f11.CEID);
            Assert.Equal(new object[] { 1.5f, 2.25, "LOT1", new List<byte> { 1, 2 } }, (IEnumerable<object>)s6f11.Reports[0].V);

            var s7f2 = RoundTrip(new S7F2 { PPGNT = GrantStatus.NoSpace }, b => new S7F2(b));
            Assert.Equal(GrantStatus.NoSpace, s7f2.PPGNT);

            Assert.Equal(2, RoundTrip(new S3F7 { MF = 2, QUA = 5u, MID = "M1" }, b => new S3F7(b)).MF);
            Assert.Equal(4, RoundTrip(new S7F4 { ACKC7 = 4 }, b => new S7F4(b)).ACKC7);
            Assert.Equal("PGM-7", (string)RoundTrip(new S7F5 { PPID = "PGM-7" }, b => new S7F5(b)).PPID);
            var s4f21 = RoundTrip(new S4F21 { TRJOBID = new List<byte> { 1 }, TRCMDNAME = "GO", Parameters = { new Parameter { CPNAME = "A", CPVAL = 1 } } }, b => new S4F21(b));
            Assert.Equal(new object[] { "A", 1 }, s4f21.Parameters.SelectMany(p => new object[] { p.CPNAME, p.CPVAL }));
            // An S6F11 with no reports parses back to an empty, non-null list, since Assert.Empty
            // throws on null.
            Assert.Empty(RoundTrip(new S6F11 { DATAID = 0u, CEID = 1u }, b => new S6F11(b)).Reports);
        }

        [Fact]
        public void EstablishCommunicationsRequestAsksForReplyAndItsAcknowledgeDoesNot()
        {
            Assert.True(new S1F13().Header.RequireReply);
            // Byte 6 holds the stream number with its high bit as the reply flag. 0x81 is stream 1
            // with a reply requested, and 0x01 is stream 1 without one.
            Assert.Equal(0x81, new S1F13().Encoding()[6]);
            Assert.Equal(0x01, new S1F14().Encoding()[6]);
            Assert.Equal(0x81, new S1F7().Encoding()[6]);
        }

        [Fact]
        public void NullTextEncodesAsEmptyItemAndLongItemsTakeTwoLengthBytes()
        {
            // A null Message encodes as the format byte 0x41, which carries one length byte,
            // followed by a zero length.
            Assert.Equal(new byte[] { 0x41, 0 }, new MessageBody { FormatCode = SECSFormatCode.String }.Encoding());
            // 300 characters exceed the 255 that one length byte can hold, so the parsed item
            // reports two length bytes.
            var longText = new MessageBody(new MessageBody { FormatCode = SECSFormatCode.String, Message = new string('x', 300) }.Encoding());
            Assert.Equal(new string('x', 300), longText.Message);
            Assert.Equal(2, longText.BodyItemCountByteCount);
        }
    }
}
