using System.Collections.Generic;
using System.Linq;
using SCADA.CNC.Syntec;
using SCADA.Comm;
using SCADA.Drive;
using Syntec.Remote;
using Xunit;

namespace SCADA.Tests.Cnc
{
    public class SyntecTests
    {
        // The stand-in library answers from the controller registered under the comm's IP.
        static SCADA.CNC.Syntec.Syntec Start(bool v4) => v4 ? (SCADA.CNC.Syntec.Syntec)new SynTecV4(new TcpComm("127.0.0.1", TestNet.FreePort()), 0) : new SynTecV2(new TcpComm("127.0.0.1", TestNet.FreePort()), 0);

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SyntecReadsStatusSpindleTimeAndPartCount(bool v4)
        {
            // The controller is registered before Start, so the first poll already finds it; the
            // lock guards the shared dictionary.
            lock (SyntecRemoteCNC.Controllers)
                SyntecRemoteCNC.Controllers["127.0.0.1"] = new SyntecRemoteCNC.Controller
                {
                    SeriesNo = "SN-0815", Series = "22MA", MaxAxes = 6, AxisNames = new[] { "X", "Y", "Z" },
                    MainProgram = "O100", CurrentProgram = "O101", Mode = "AUTO", Status = "START", Emergency = "EMG",
                    OverrideFeed = 100, OverrideSpeed = 90, ActFeed = 800.5f, ActSpeed = 4000,
                    PowerOnTime = 3600, CuttingTime = 1800, CycleTime = 60, WorkTime = 75,
                    PartCount = 7, RequiredPartCount = 10, TotalPartCount = 130,
                };
            using (var cnc = Start(v4))
            {
                cnc.BeginListen(new List<string>(), 100);
                Assert.True(TestNet.WaitUntil(() => cnc.IsReady, 5000));
                var r = cnc.ListenReg;
                Assert.Equal("SN-0815", r["SeriesNo"].StringValue);
                // AxisName[i] counts from zero: index 2 is the third name, "Z".
                Assert.Equal("Z", r["AxisName[2]"].StringValue);
                Assert.Equal(new[] { "O100", "O101", "AUTO", "START" }, new[] { "MainProgram", "CurrentProgram", "CurrentRunMode", "Status" }.Select(t => r[t].StringValue));
                // An Emergency text of "EMG" reads as 1.
                Assert.Equal(1, r["Emergency"].Value);
                Assert.Equal(new[] { 100f, 90f, 800.5f }, new[] { "OvFeedRate", "OvSpindleSpeed", "ActFeedRate" }.Select(t => r[t].Float));
                Assert.Equal(new[] { 4000, 3600, 1800, 60, 75, 7, 10, 130 },
                    new[] { "ActSpindleSpeed", "PowerOnTime", "AccumulateCuttingTime", "CuttingTimePerCycle", "WorkTime", "PartCount", "RequirePartCount", "TotalpartCount" }.Select(t => r[t].Int32));
            }
        }

        [Fact]
        public void SyntecMarksAllRegistersBadWhileTheControllerIsAway()
        {
            // With no controller under the IP every poll fails.
            lock (SyntecRemoteCNC.Controllers) SyntecRemoteCNC.Controllers.Remove("127.0.0.1");
            using (var cnc = Start(false))
            {
                cnc.BeginListen(new List<string>(), 50);
                Assert.True(TestNet.WaitUntil(() => cnc.ConnectState == ConnectStates.UnConnect, 5000));
                // Every ListenReg entry is marked Bad, not just some of them.
                Assert.All(cnc.ListenReg.Values, t => Assert.Equal(RegState.Bad, t.State));
            }
        }
    }
}
