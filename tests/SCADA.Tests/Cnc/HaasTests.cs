/*
 * Reads a Haas machine through HaasCNCTcp and HaasCNCSerial, both here over TCP to a local
 * TcpServer that plays the machine. Machine answers fixed Q-code texts and macro variables. The
 * theory runs each driver with its own framing and Q500 status form, and checks the registers the
 * driver derives from the replies.
 */
using System.Collections.Generic;
using System.Text;
using SCADA.CNC.Haas;
using SCADA.Comm;
using Xunit;

namespace SCADA.Tests.Cnc
{
    public class HaasTests
    {
        /// <summary>
        /// The machine, played by the project's TcpServer: each "?Qnnn" line is answered from its
        /// settings and macro variables, framed as the driver reads it: prompt, CR LF STX, the
        /// text, ETB over Ethernet, CR LF prompt.
        /// </summary>
        static TcpServer Machine(int port, bool tcp, string status)
        {
            // Each reply is "LABEL, value…"; the expected registers show the driver taking the
            // fields after the label.
            var q = new Dictionary<string, string>
            {
                ["Q100"] = "SERIAL NUMBER, 1234567",
                ["Q101"] = "SOFTWARE VERSION, 100.20.000.1200",
                ["Q104"] = "MODE, MEM",
                ["Q300"] = "P.O. TIME, 00012:30:05",
                ["Q303"] = "LAST CYCLE, 000:01:30",
                ["Q402"] = "M30 #1, 42",
                ["Q500"] = status,
            };
            // Macro variables answered for "?Q600 nnnn"; the assertions map 3026 to ToolNumber and
            // 3027 to ActSpindleSpeed.
            var macros = new Dictionary<string, double> { ["1098"] = 0, ["3026"] = 7, ["3027"] = 2500, ["3004"] = 0 };
            // The end flag 0x0D makes the server raise DataReceived once per CR-terminated command
            // line.
            var server = new TcpServer(port, new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0D } });
            server.DataReceived += (s, e) =>
            {
                // Trimming and dropping '?' turns "?Q600 3026\r" into "Q600 3026".
                var cmd = Encoding.ASCII.GetString(e.ReceivedData.ToArray()).Trim().TrimStart('?');
                // Macro values are formatted with six decimals, which is why ToolNumber reads
                // "7.000000".
                var text = cmd.StartsWith("Q600 ") ? "MACRO, " + macros[cmd.Substring(5)].ToString("0.000000") : q[cmd];
                ((Session)s).SendBytes(Encoding.ASCII.GetBytes(">\r\n\x02" + text + (tcp ? "\x17" : "") + "\r\n>"));
            };
            return server;
        }

        [Theory]
        [InlineData(false, "PROGRAM, O01234, IDLE, PARTS, 42", "IDLE")]
        [InlineData(true, "STATUS, BUSY", "BUSY")]
        public void HaasReadsTheMachineRegistersFromQueries(bool tcp, string q500, string status)
        {
            int port = TestNet.FreePort();
            using (Machine(port, tcp, q500))
            using (BaseHaasCNC haas = tcp ? (BaseHaasCNC)new HaasCNCTcp(new TcpComm("127.0.0.1", port), 0) : new HaasCNCSerial(new TcpComm("127.0.0.1", port), 0))
            {
                // The connection must be up before BeginListen starts the query cycle.
                Assert.True(TestNet.WaitConnected(haas.Comm));
                haas.BeginListen(new List<string>(), 100);
                Assert.True(TestNet.WaitUntil(() => haas.IsReady, 5000));
                var r = haas.ListenReg;
                Assert.Equal("1234567", r["SeriesNo"].StringValue);
                Assert.Equal("100.20.000.1200", r["Version"].StringValue);
                Assert.Equal("MEM", r["CurrentRunMode"].StringValue);
                // "00012:30:05" is read as hours, minutes and seconds: 12·3600 + 30·60 + 5 = 45005
                // s.
                Assert.Equal(12 * 3600 + 30 * 60 + 5, r["PowerOnTime"].Int32);
                // "000:01:30" gives 90 s.
                Assert.Equal(90, r["CuttingTimePerCycle"].Int32);
                Assert.Equal(42, r["PartCount"].Int32);
                // Status comes from either Q500 form: the third field of "PROGRAM, O01234, IDLE,
                // …" or the value of "STATUS, BUSY".
                Assert.Equal(status, r["Status"].StringValue);
                Assert.Equal("7.000000", r["ToolNumber"].StringValue);
                Assert.Equal(2500, r["ActSpindleSpeed"].Int32);
            }
        }
    }
}
