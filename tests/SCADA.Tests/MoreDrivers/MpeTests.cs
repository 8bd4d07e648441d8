/*
 * Tests Yaskawa MP Ethernet drivers over UDP against a test PLC whose word tables the test
 * inspects. It also covers the MP3000 handshake and how calls behave when no device answers.
 */
using SCADA.Comm;
using SCADA.Drive.Yaskawa;
using StandIns;
using Xunit;

namespace SCADA.Tests.MoreDrivers
{
    public class MpeTests
    {
        /// <summary>
        /// Builds a UDP comm with a response timeout of 3000 and returns it only once it reports
        /// connected.
        /// </summary>
        static UdpComm Udp(int port)
        {
            var comm = new UdpComm("127.0.0.1", port) { RespondTimeOut = 3000 };
            TestNet.WaitConnected(comm);
            return comm;
        }

        [Fact]
        public void MPEthernetWritesAndReadsBackOverUdp()
        {
            using (var plc = new MpeUdp())
            using (var mp = new YaskawaMPEthernet(Udp(plc.Port), 1))
            {
                Assert.True(mp.WriteReg("MW00100", 300, 301));
                var mw = mp.ReadNReg("MW00100", 2);
                Assert.Equal(301, mw["MW00101"].Value);

                Assert.True(mp.WriteReg("MB000013", 1));
                Assert.Equal(1, (int?)mp.ReadReg("MB000013"));
                // MB000013 is word 1, bit 3, so MW00001 reads 2^3 = 8.
                Assert.Equal(8, (int?)mp.ReadReg("MW00001"));
                Assert.True(mp.WriteReg("ML00014", -70000));               // two words, low first
                Assert.Equal(-70000, (int?)mp.ReadReg("ML00014"));
                // -70000 is 0xFFFEEE90 as 32 bits. The high word 0xFFFE = 65534 is in MW00015 and
                // the low word 0xEE90 = 61072 is in word 14.
                Assert.Equal(65534, (int?)mp.ReadReg("MW00015"));
                Assert.Equal(61072, plc.Words[0x0D][14]);
            }
        }

        [Fact]
        public void MP3000HandshakesThenWritesAndReadsBack()
        {
            using (var plc = new MpeUdp())
            using (var mp = new MPE_MP3000(Udp(plc.Port), 0))
            {
                Assert.True(mp.WriteReg("ML00014", -70000));               // a write first: it handshakes too
                Assert.Equal(SCADA.Comm.ConnectStates.Connected, mp.ConnectState);
                Assert.Equal(-70000, (int?)mp.ReadReg("ML00014"));
                // The MP3000 driver keeps the same two-word layout, with high word 65534 at index
                // 15.
                Assert.Equal(65534, plc.Words[0x0D][15]);
                Assert.Equal(0, (int?)mp.ReadReg("GW00007"));
                Assert.True(mp.WriteReg("GW00007", 77));
                Assert.Equal(77, (int?)mp.ReadReg("GW00007"));
                Assert.True(mp.WriteReg("GB000072", 1));
                // GB000072 is bit 2 of GW00007.
                Assert.Equal(1, (int?)mp.ReadReg("GB000072"));
            }
        }

        [Fact]
        public void MP3000WithNoDeviceFailsWritesWithoutThrowing()
        {
            // The short timeout keeps the failing calls quick. With no device, each call returns
            // false or null instead of throwing.
            using (var mp = new MPE_MP3000(new UdpComm("127.0.0.1", TestNet.FreePort()) { RespondTimeOut = 300 }, 0))
            {
                Assert.False(mp.WriteReg("MW00010", 1));
                Assert.False(mp.SetBit("MB000125"));
                Assert.Null(mp.ReadNReg("MW00010~MW00012"));
            }
        }
    }
}
