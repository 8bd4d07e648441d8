/*
 * Drives FanucFocas against simulated CNCs that Focas1.Machines holds under "ip:port". Each test
 * points a TcpComm at a fresh free port and registers a Cnc there, or leaves it empty. The tests
 * then set the Cnc's fields and alarm list and check what polling puts in ListenReg, the alarm
 * events, StartCNC and program download and upload. The no-machine case checks the failure values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SCADA.CNC.Fanuc;
using SCADA.Comm;
using Xunit;

namespace SCADA.Tests.Cnc
{
    public class FanucTests
    {
        /// <summary>
        /// With withCnc false nothing is registered under the address, so every FOCAS call finds no
        /// machine.
        /// </summary>
        static (FanucFocas fanuc, Focas1.Cnc cnc) Start(bool withCnc = true)
        {
            int port = TestNet.FreePort();
            var cnc = new Focas1.Cnc();
            // Machines is one static dictionary that all the tests share, hence the lock.
            if (withCnc) lock (Focas1.Machines) Focas1.Machines[$"127.0.0.1:{port}"] = cnc;
            var fanuc = new FanucFocas(new TcpComm("127.0.0.1", port), 0);
            return (fanuc, cnc);
        }

        [Fact]
        public void FanucPollsTheCncStartsItAndMovesPrograms()
        {
            var (fanuc, cnc) = Start();
            using (fanuc)
            {
                cnc.Aut = 1; cnc.Feed = 1200; cnc.Speed = 3000; cnc.SpindleLoad = 35; cnc.Program = "O1234";
                cnc.Macros[3901] = 12; cnc.Macros[3902] = 100; cnc.Macros[4120] = 5;
                cnc.Alarms.Add((6, 401, "SERVO ALARM"));
                cnc.Alarms.Add((6, 401, "SERVO ALARM")); // the same alarm on a second axis
                fanuc.BeginListen(new List<string>(), 100);
                Assert.True(TestNet.WaitUntil(() => fanuc.IsReady, 5000));
                var r = fanuc.ListenReg;
                Assert.Equal(ConnectStates.Connected, fanuc.ConnectState);
                Assert.Equal("31", r["Series"].StringValue);
                Assert.Equal("G421", r["SeriesNo"].StringValue);
                Assert.Equal("MEMory", r["CurrentRunMode"].StringValue);
                Assert.Equal("RESET", r["Status"].StringValue);
                Assert.Equal(1200f, r["ActFeedRate"].Float);
                Assert.Equal(3000, r["ActSpindleSpeed"].Int32);
                Assert.Equal(35f, r["SpindleLoadRate"].Float);
                // The program "O1234" is reported without its O.
                Assert.Equal("1234", r["CurrentProgram"].StringValue);
                Assert.Equal(new int?[] { 12, 100 }, new[] { r["PartCount"].Value, r["RequirePartCount"].Value });
                Assert.Equal("5", r["ToolNumber"].StringValue);
                // Alarm type 6 shows as the prefix SV before the number, and the two identical
                // entries count as a single alarm, as GetAlarms().Single() checks.
                Assert.Equal("SV401  SERVO ALARM", r["AlarmMessage"].StringValue);
                Assert.Equal("SV401", fanuc.GetAlarms().Single().AlarmCode);

                // StartCNC returns 0 on success, and Status changes only at a later poll, hence
                // WaitUntil.
                Assert.Equal(0, fanuc.StartCNC());
                Assert.True(TestNet.WaitUntil(() => r["Status"].StringValue == "STaRT"));

                var program = "%\nO0002\nG00X0.\nM30\n%";
                // The whole text goes down with its % delimiters, is stored under the O number it
                // contains, and uploads back byte for byte.
                Assert.True(fanuc.DownLoadProgram(Encoding.UTF8.GetBytes(program)));
                Assert.Equal(program, cnc.Programs["O0002"]);
                Assert.Equal(program, Encoding.ASCII.GetString(fanuc.UpLoadProgram("O0002").ToArray()));
            }
        }

        [Fact]
        public void FanucResetsClearedAlarmsAndTriggersThemAgainWhenBack()
        {
            var (fanuc, cnc) = Start();
            using (fanuc)
            {
                var log = new List<string>();
                fanuc.AlarmTriggered += (s, e) => { lock (log) log.Add("+" + e.Alarm.AlarmCode); };
                fanuc.AlarmReset += (s, e) => { lock (log) log.Add("-" + e.Alarm.AlarmCode); };
                cnc.Alarms.Add((4, 500, "OVER TRAVEL"));
                cnc.Alarms.Add((9, 1220, "NO SPINDLE AMP"));
                fanuc.BeginListen(new List<string>(), 50);
                // Each of the two alarms is triggered once; types 4 and 9 show as the prefixes OT
                // and SP.
                Assert.True(TestNet.WaitUntil(() => log.Count == 2, 5000));
                // Dropping the first alarm raises a reset for OT500 only; SP1220 stays active and
                // raises nothing.
                cnc.Alarms = cnc.Alarms.Skip(1).ToList();
                Assert.True(TestNet.WaitUntil(() => log.Count == 3));
                // An alarm that comes back after a reset is triggered again.
                cnc.Alarms = cnc.Alarms.Append(((short)4, 500, "OVER TRAVEL")).ToList();
                Assert.True(TestNet.WaitUntil(() => log.Count == 4));
                Assert.Equal(new[] { "+OT500", "+SP1220", "-OT500", "+OT500" }, log);
            }
        }

        [Fact]
        public void FanucIsUnconnectedWhenNoCncAnswers()
        {
            var (fanuc, _) = Start(withCnc: false);
            using (fanuc)
            {
                fanuc.BeginListen(new List<string>(), 50);
                // With no machine the state turns UnConnect and IsReady stays false.
                Assert.True(TestNet.WaitUntil(() => fanuc.ConnectState == ConnectStates.UnConnect, 5000));
                Assert.False(fanuc.IsReady);
                // StartCNC reports -8 and UpLoadProgram null when no CNC answers.
                Assert.Equal(-8, fanuc.StartCNC());
                Assert.Null(fanuc.UpLoadProgram("O0001"));
            }
        }
    }
}
