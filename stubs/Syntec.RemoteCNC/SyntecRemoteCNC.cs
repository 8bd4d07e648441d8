// Stand-in for Syntec's remote-CNC library (Syntec.RemoteCNC.dll, which the Syntec driver loads
// from SyntecLib_V2\ or SyntecLib_V4\) and the controller behind it. Only the members the driver
// calls; they answer from an in-memory controller that a test or the example registers by IP.
using System.Collections.Generic;

namespace Syntec.Remote
{
    public class SyntecRemoteCNC
    {
        /// <summary>The controller: what the READ_ calls answer.</summary>
        public class Controller
        {
            public string SeriesNo = "", Series = "", CncType = "", Version = "";
            public short MaxAxes;
            public string[] AxisNames = new string[0];
            public string MainProgram = "", CurrentProgram = "", Mode = "", Status = "", Alarm = "", Emergency = "";
            public int Sequence;
            public float OverrideFeed, OverrideSpeed, ActFeed;
            public int ActSpeed;
            public int PowerOnTime, CuttingTime, CycleTime, WorkTime;
            public int PartCount, RequiredPartCount, TotalPartCount;
        }

        /// <summary>Controllers on the network by IP.</summary>
        public static readonly Dictionary<string, Controller> Controllers = new Dictionary<string, Controller>();

        readonly string ip;
        bool closed;

        public SyntecRemoteCNC(string ip) => this.ip = ip;

        Controller C
        {
            get { lock (Controllers) return !closed && Controllers.TryGetValue(ip, out var c) ? c : null; }
        }

        public bool isConnected() => C != null;

        public string SeriesNo => C?.SeriesNo;

        /// <summary>0 when read, -1 when the controller does not answer.</summary>
        public short READ_information(out short axes, out string series, out short maxAxes, out string cncType, out string version, out string[] axisName)
        {
            var c = C ?? new Controller();
            axes = (short)c.AxisNames.Length; series = c.Series; maxAxes = c.MaxAxes; cncType = c.CncType; version = c.Version; axisName = c.AxisNames;
            return (short)(C == null ? -1 : 0);
        }

        public short READ_status(out string mainProg, out string curProg, out int curSeq, out string mode, out string status, out string alarm, out string EMG)
        {
            var c = C ?? new Controller();
            mainProg = c.MainProgram; curProg = c.CurrentProgram; curSeq = c.Sequence; mode = c.Mode; status = c.Status; alarm = c.Alarm; EMG = c.Emergency;
            return (short)(C == null ? -1 : 0);
        }

        public short READ_spindle(out float ovFeed, out float ovSpeed, out float actFeed, out int actSpeed)
        {
            var c = C ?? new Controller();
            ovFeed = c.OverrideFeed; ovSpeed = c.OverrideSpeed; actFeed = c.ActFeed; actSpeed = c.ActSpeed;
            return (short)(C == null ? -1 : 0);
        }

        public short READ_time(out int powerOn, out int accumulateCutting, out int cuttingPerCycle, out int work)
        {
            var c = C ?? new Controller();
            powerOn = c.PowerOnTime; accumulateCutting = c.CuttingTime; cuttingPerCycle = c.CycleTime; work = c.WorkTime;
            return (short)(C == null ? -1 : 0);
        }

        public short READ_part_count(out int partCount, out int requirePartCount, out int totalPartCount)
        {
            var c = C ?? new Controller();
            partCount = c.PartCount; requirePartCount = c.RequiredPartCount; totalPartCount = c.TotalPartCount;
            return (short)(C == null ? -1 : 0);
        }

        public void Close() => closed = true;
    }
}
