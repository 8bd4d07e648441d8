/*
 * Tests view-side logic without opening WPF windows: G-code parsing and trajectory points as
 * GCodeView uses them, and X-R chart limits and capability from XRModel. It also covers the next
 * run times of the Quartz cron text the cron editor writes, and routing a named logger through a
 * filtered log4net appender as LoggerEx configures it.
 */
using System;
using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Filter;
using log4net.Layout;
using Hierarchy = log4net.Repository.Hierarchy.Hierarchy;
using SCADA.CommonCtrl.SCADAUI.CNC;
using SCADA.CommonCtrl.WpfControl.Charts;
using SCADA.CommonLib;
using SCADA.CommonLib.LoggerHelper;
using Xunit;

namespace SCADA.Tests.CommonCtrl
{
    public class ViewLogicTests
    {
        [Fact]
        public void GCodeViewerPathFollowsLinesAndArcsInAbsoluteAndIncrementalModes()
        {
            // N1 to N6 give the line numbers; the comment line yields no command.
            const string program = "N1 G00 X10 Y0\n; comment\nN2 G01 Y10 F100\nN3 G91\nN4 G01 X-10\nN5 G02 X10 Y-10 I0 J-10\nN6 G03 X-10 Y10 I-10 J0";
            var parser = new GCodeParser();
            // Only the second parse is checked, so the parser must keep no state from one call to
            // the next.
            parser.Parse(program);
            // GCodeView parses the whole text again on each edit with the same parser
            var commands = parser.Parse(program);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, commands.Select(c => c.LineNumber));
            Assert.Equal(100, commands[1].FeedRate);
            Assert.Equal(0, commands[3].AxisValues["X"]);          // G91: 10 + (-10)
            Assert.Equal(0, commands[5].AxisValues["J"]);           // I/J stay offsets from the start point
            var path = new TrajectoryGenerator().Generate(commands);
            // Each straight move gives 51 points and each arc 151. N1 goes to (10,0), N2 to
            // (10,10), N4 to (0,10), N5 to (10,0) about (0,0), and N6 back to (0,10).
            Assert.Equal(51 * 3 + 151 * 2, path.Count);             // G91 alone draws nothing
            // Points 0–50 belong to N1 and 51–101 to N2, so index 101 is N2's end, (10,10).
            Assert.Equal((10.0, 10.0), (path[101].X, path[101].Y));
            var arcs = path.Where(p => p.GCode == "G02" || p.GCode == "G03").ToList();
            Assert.All(arcs, p => Assert.Equal(10, Math.Sqrt(p.X * p.X + p.Y * p.Y), 6));  // both about (0,0)
            var cw = arcs.Where(p => p.CommandLine == 5).ToList();
            // Point 75 of the 151 is halfway along the quarter arc, at 45°, where x = 10·cos 45° =
            // √50.
            Assert.Equal(Math.Sqrt(50), cw[75].X, 6);               // G02 from (0,10) to (10,0) passes 45°
            // After N6's incremental −10, +10 the path ends at (0,10).
            Assert.Equal(0, path.Last().X, 6);
            Assert.Equal(10, path.Last().Y, 6);

            // blank lines keep the editor's numbering; a line with no axes after a move is no move
            Assert.Equal(new[] { 1, 3, 5 }, parser.Parse("G01 X10\r\n\r\nX20\r\nS1000\r\nY5").Select(c => c.LineNumber));
            // When the end point equals the start, G02 draws a full circle about (0,0) from
            // (10,0); point 75 is halfway round, at (−10,0).
            var circle = new TrajectoryGenerator().Generate(parser.Parse("N1 G00 X10\nN2 G02 X10 Y0 I-10 J0")).Where(p => p.CommandLine == 2).ToList();
            Assert.True(circle[1].Y < 0);                           // a full G02 circle turns clockwise
            Assert.Equal(-10, circle[75].X, 6);
            // A half-turn G03 from (10,0) to (−10,0) with Z rising 0 → 5 is halfway up at point
            // 75: Z = 2.5.
            var helix = new TrajectoryGenerator().Generate(parser.Parse("N1 G00 X10\nN2 G03 X-10 Y0 Z5 I-10 J0")).Where(p => p.CommandLine == 2).ToList();
            Assert.Equal(2.5, helix[75].Z, 6);                      // Z rises evenly along the arc
        }

        [Fact]
        public void XRModelGivesLimitsAndCapabilityOfKnownData()
        {
            // CpuLimit 15 and CplLimit 6 are the spec limits: tolerance 9, centre 10.5.
            var xr = new XRModel();
            xr.XRCPK.CpuLimit = 15;
            xr.XRCPK.CplLimit = 6;
            // two subgroups of 5 (mean 10, ranges 2 and 4); the 3 trailing samples are dropped
            xr.Data = new double[] { 9, 10, 11, 10, 10, 10, 12, 9, 11, 8, 100, 100, 100 };
            // DayCPKList holds one entry per full subgroup.
            Assert.Equal(2, xr.DayCPKList.Count);
            Assert.Equal(10, xr.XRCPK.Avg);
            Assert.Equal(3, xr.AvgRange);
            Assert.Equal(1.29, xr.Sigma);                          // 3 / d2 2.326
            Assert.Equal((11.73, 8.27), (xr.UCL, xr.LCL));          // 10 ± A2 0.577 · 3
            Assert.Equal((6.34, 0.0), (xr.UCLR, xr.LCLR));          // D4 2.114 · 3, D3 0
            Assert.Equal(11.73, xr.DayCPKList[1].UCL);
            Assert.Equal(1.16, xr.CP);                              // 9 / (6 · 3 / 2.326)
            Assert.Equal(1.03, xr.CPK);                             // min(5, 4) / (3 · 3 / 2.326)
            // The grade follows from CPK 1.03; the values above are checked after rounding to two
            // decimals.
            Assert.Equal("B", xr.Grade);
            Assert.Equal(0.06, xr.Ca);                              // |10 - 10.5| / 9
            Assert.Equal(1.30, xr.PP);                              // 9 / (6 · s 1.1547)
            Assert.Equal(1018.2, xr.PPM, 0);                        // tails beyond 5/1.29 and 4/1.29 sigma
            // 7 per subgroup uses A2 0.419
            xr.GroupSize = 7;
            // GroupSize is set before Data, whose assignment the assertions follow at once. Here
            // 14 samples make two subgroups of 7, with means 10 and 10 and ranges 2 and 4, so the
            // average range is again 3.
            xr.Data = new double[] { 9, 10, 11, 10, 10, 10, 10, 10, 12, 9, 11, 8, 10, 10 };
            Assert.Equal(Math.Round(10 + 0.419 * 3, 2), xr.UCL);
            // D3 for 7 per subgroup is 0.076, so LCLR = 0.228, rounded to 0.23.
            Assert.Equal(Math.Round(0.076 * 3, 2), xr.LCLR);
        }

        [Fact]
        public void CronFromTheEditorListsItsNextTwentyTimes()
        {
            // the form CronConfigView writes: seconds Limit {0}, minutes Range 0/15, hours Period 8-9, weekdays Limit {2,4}
            var times = QuartzHelper.GetNextExcuteTime("0 0/15 8-9 ? * 2,4", 20).Select(t => t.ToLocalTime()).ToList();
            // In Quartz's day-of-week field 1 is Sunday, so 2,4 means Monday and Wednesday; the
            // times are made local before their hours are checked.
            Assert.Equal(20, times.Count);
            Assert.True(times[0] > DateTimeOffset.Now);
            // Consecutive run times are at least one 15-minute step apart.
            Assert.All(times.Zip(times.Skip(1), (a, b) => b - a), d => Assert.True(d >= TimeSpan.FromMinutes(15)));
            Assert.All(times, t => Assert.True(t.Second == 0 && t.Minute % 15 == 0 && (t.Hour == 8 || t.Hour == 9)
                && (t.DayOfWeek == DayOfWeek.Monday || t.DayOfWeek == DayOfWeek.Wednesday), t.ToString()));
            // A five-field expression without seconds is rejected with FormatException.
            Assert.Throws<FormatException>(() => QuartzHelper.GetNextExcuteTime("* * * * *", 20));
        }

        [Fact]
        public void LoggerOfANameReachesTheAppenderLoggerExFiltersToThatName()
        {
            // LoggerEx (WPF) configures its appenders, filtered to logName, on 002's repository; the appenders themselves need WPF
            var appender = new MemoryAppender { Layout = new PatternLayout("%-5level %logger - %message") };
            // The match filter accepts events from the logger "Line1"; events it does not match go
            // on to DenyAllFilter, which drops them.
            appender.AddFilter(new LoggerMatchFilter { AcceptOnMatch = true, LoggerToMatch = "Line1" });
            appender.AddFilter(new DenyAllFilter());
            // ActivateOptions applies the layout and filters before the appender is used.
            appender.ActivateOptions();
            // The appender is added to the repository of the assembly that holds Logger, which is
            // where Logger.CreateLogger's loggers live.
            var repository = (Hierarchy)LogManager.GetRepository(typeof(Logger).Assembly);
            BasicConfigurator.Configure(repository, appender);
            try
            {
                Logger.CreateLogger("Line1").Warn("Pump stopped");
                // A logger named after this type is filtered out, so exactly one event arrives.
                Logger.CreateLogger(typeof(ViewLogicTests)).Warn("elsewhere");
                var ev = Assert.Single(appender.PopAllEvents());
                var text = new StringWriter();
                // %-5level pads "WARN" to five characters, hence the two spaces before "Line1".
                appender.Layout.Format(text, ev);
                Assert.Equal("WARN  Line1 - Pump stopped", text.ToString());
            }
            finally { repository.Root.RemoveAppender(appender); }
        }
    }
}
