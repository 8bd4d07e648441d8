/*
 * Checks how a Modbus TCP master turns text written to annotated registers into raw words on a
 * loopback slave, and back again. WriteReg on a ListenReg entry parses the text and applies Scale,
 * Offset, view type and byte order. The slave's own ListenReg shows the stored words, and the
 * master's 50 ms poll brings ScaleValue back to the written number. The test also sets and clears
 * one bit of a word and resets a coil.
 */
using System.Linq;
using SCADA.Comm;
using SCADA.Drive;
using SCADA.Drive.Modbus;
using Xunit;

namespace SCADA.Tests.Core
{
    public class RegValueTests
    {
        [Fact]
        public void AnnotatedRegistersAndBitsOfAWordGoThroughTheDevice()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            using (var slaveComm = new TcpServerComm("127.0.0.1", 0) { TcpServer = server })
            using (var slave = new ModbusSlaveTcp(slaveComm))
            using (var master = new ModbusTcp(new TcpComm("127.0.0.1", port)))
            {
                // The areas also cover the extra words of the wider views. The longs at HR14 and
                // HR0 take four registers each, the Float and Int32 two each, and "ABC" at HR18
                // two.
                slave.BeginListen("HR0-HR19,C0-C3");
                Assert.True(TestNet.WaitConnected(slaveComm, master.Comm));
                master.SetRegAnnotation(new[]
                {
                    new RegAnnotation { RegName = "HR4", Scale = 0.1, Offset = 0 },
                    new RegAnnotation { RegName = "HR6", Scale = 1, Offset = 0, ViewType = RegViewType.Float },
                    new RegAnnotation { RegName = "HR8", Scale = 1, Offset = 0, ViewType = RegViewType.Int32, ByteSequence = (int)FourByteSeq.CDAB },
                    new RegAnnotation { RegName = "HR5", Scale = 10, Offset = 0 },
                    new RegAnnotation { RegName = "HR10", Scale = 1, Offset = 5 },
                    new RegAnnotation { RegName = "HR11", Scale = 1, Offset = 0, ViewType = RegViewType.Short, ByteSequence = (int)TowByteSeq.BA },
                    new RegAnnotation { RegName = "HR14", Scale = 1, Offset = 0, ViewType = RegViewType.Long, ByteSequence = (int)OCTByteSeq.ABCDEFGH },
                    new RegAnnotation { RegName = "HR0", Scale = 1, Offset = 0, ViewType = RegViewType.Long, ByteSequence = (int)OCTByteSeq.EFGHABCD },
                    new RegAnnotation { RegName = "HR18", Scale = 1, Offset = 0, ViewType = RegViewType.String, ByteSequence = (int)TowByteSeq.BA },
                });
                master.BeginListen("HR4,HR6,HR8,HR5,HR10,HR11,HR14,HR0,HR18,C3", 50);
                Assert.True(TestNet.WaitUntil(() => master.ConnectState == ConnectStates.Connected));

                // scale: 12.5 is written as 125 and read back as 12.5
                Assert.True(master.ListenReg["HR4"].WriteReg("12.5"));
                // 12.5 / 0.1 = 125.
                Assert.Equal(125, slave.ListenReg["HR4"].Value);
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR4"].ScaleValue == 12.5));
                Assert.Equal("12.5", master.ListenReg["HR4"].Reading);
                // scale above 1 and offset with scale 1: raw = (value − Offset) / Scale
                Assert.True(master.ListenReg["HR5"].WriteReg("50"));
                // 50 / 10 = 5.
                Assert.Equal(5, slave.ListenReg["HR5"].Value);
                Assert.True(master.ListenReg["HR10"].WriteReg("12"));
                // (12 − 5) / 1 = 7 is stored; the poll adds the offset back, 7 + 5 = 12.
                Assert.Equal(7, slave.ListenReg["HR10"].Value);
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR10"].ScaleValue == 12));
                // byte orders: BA swaps the bytes of a word, EFGHABCD the two halves of a long
                Assert.True(master.ListenReg["HR11"].WriteReg("258"));
                // 258 is 0x0102. With its bytes swapped the slave holds 0x0201 = 513, and the read
                // swaps them back to 258.
                Assert.Equal(513, slave.ListenReg["HR11"].Value);
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR11"].ScaleValue == 258));
                // text that is no number is refused and nothing is written
                Assert.False(master.ListenReg["HR11"].WriteReg("x"));
                // WriteReg returns false on the same text, but WriteMulReg throws FormatException.
                Assert.Throws<System.FormatException>(() => master.WriteMulReg(new System.Collections.Generic.Dictionary<string, string> { { "HR11", "x" } }));
                Assert.Equal(513, slave.ListenReg["HR11"].Value);
                Assert.True(master.ListenReg["HR14"].WriteReg("-2"));
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR14"].ScaleValue == -2));
                Assert.True(master.ListenReg["HR0"].WriteReg("1"));
                // Value 1 in ABCDEFGH order would be the words 0, 0, 0, 1. EFGHABCD swaps the two
                // 32-bit halves, so HR0 to HR3 hold 0, 1, 0, 0.
                Assert.Equal(new int?[] { 0, 1, 0, 0 }, new[] { 0, 1, 2, 3 }.Select(i => slave.ListenReg["HR" + i].Value));
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR0"].ScaleValue == 1));
                // BA text of odd length: the last byte is padded and swapped with it
                Assert.True(master.ListenReg["HR18"].WriteReg("ABC"));
                // The bytes 0x41 0x42 0x43 plus a zero pad fill two words: 0x4142 in HR18 and
                // 0x4300 in HR19.
                Assert.Equal(new int?[] { 0x4142, 0x4300 }, new[] { 18, 19 }.Select(i => slave.ListenReg["HR" + i].Value));
                // views
                Assert.True(master.ListenReg["HR6"].WriteReg("3.5"));
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR6"].ScaleValue == 3.5));
                // 70000 = 0x00011170 exceeds one word, so it needs both HR8 and HR9; CDAB puts the
                // low word 0x1170 first.
                Assert.True(master.ListenReg["HR8"].WriteReg("70000"));
                Assert.True(TestNet.WaitUntil(() => master.ListenReg["HR8"].ScaleValue == 70000));

                // a bit of a word
                Assert.True(master.SetBit("HR12.3"));
                // Bit 3 is 2^3 = 8. HR12 is neither annotated nor listened, so SetBit addresses
                // the word directly.
                Assert.Equal(8, slave.ListenReg["HR12"].Value);
                Assert.True(master.ReadBit("HR12.3").ReturnValue);
                Assert.True(master.ResetBit("HR12.3"));
                Assert.Equal(0, slave.ListenReg["HR12"].Value);
                Assert.False(master.ReadBit("HR12.3").ReturnValue);
                // a coil that is off stays off when reset by index
                Assert.True(master.ListenReg["C3"].ResetBit(1));
                Assert.Equal(0, slave.ListenReg["C3"].Value);
            }
        }
    }
}
