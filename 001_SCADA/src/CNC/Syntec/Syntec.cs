/*
 * Polls a Syntec CNC by loading a version-specific remote-CNC class at runtime and copying its
 * readings into ListenReg registers. The constructor requires a socket-based comm and builds the
 * remote object from its IP address. OnScan first checks the connection, then runs five read
 * groups: information, status, spindle, time and part count. A group that returns code 0 writes
 * its values and the scan timestamp, and each group then sets one shared Good or Bad state on the
 * registers it covers. A disconnect or any exception marks every register Bad and sets the device
 * to UnConnect.
 */
using SCADA.Comm;
using SCADA.Drive;
using System;

namespace SCADA.CNC.Syntec
{
    /// <summary>
    /// 新代
    /// </summary>
    public abstract class Syntec : BaseCNCDevice
    {
        /// <summary>
        /// Typed dynamic because the remote class exists only after the assembly is loaded at run
        /// time, so calls like READ_status are bound at run time; a missing member or a mismatched
        /// signature surfaces as an exception inside OnScan's try block.
        /// </summary>
        private dynamic cnc { get; set; }

        /// <summary>
        /// 新代
        /// </summary>
        /// <param name="comm">通讯方式</param>
        /// <param name="version">SyntecLib版本</param>
        /// <param name="addr">通讯地址</param>
        public Syntec(IComm comm, SyntecVersion version, int addr) : base(comm)
        {
            // Registered here so the MainProgram key exists before OnScan writes to it; the other
            // register keys that OnScan indexes are not added in this constructor.
            ListenReg.Add(MainProgram, new RegInfo { RegName = MainProgram, Comment = new RegAnnotation { ViewType = RegViewType.String, Unit = "", Annotation = "主程序名称" } });
            if (comm is BaseSocketComm sock)
            {
                // The folder name comes from the enum value, so SyntecVersion.V2 gives
                // "SyntecLib_V2/Syntec.RemoteCNC.dll", a relative path; if GetType finds no such
                // type it returns null and CreateInstance then throws.
                var type = System.Reflection.Assembly.LoadFrom($"SyntecLib_{version}" + "/Syntec.RemoteCNC.dll").GetType("Syntec.Remote.SyntecRemoteCNC");

                // The remote object's constructor receives only the IP address taken from the
                // socket comm.
                cnc = Activator.CreateInstance(type, sock.IPAddress);
            }
            else
            {
                // Any comm that is not a BaseSocketComm fails at construction, so no device object
                // is created for it.
                throw new Exception("Syntec CNC 只支持网络通信");
            }
        }
        /// <summary>
        /// 新代
        /// </summary>
        /// <param name="comm">通讯方式</param>
        /// <param name="version">SyntecLib版本</param>
        /// <param name="addr">通讯地址</param>
        public Syntec(IComm comm, SyntecVersion version, string addr) : this(comm, version, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr)) { }
        /// <summary>
        /// Returns true only when the controller reports connected and every read group completes
        /// without throwing; otherwise it falls through to the all-Bad block at the end.
        /// </summary>
        protected override bool OnScan()
        {
            DateTime now;
            RegState regState; 
            try
            {
                // When isConnected is false, execution skips to the code after the catch, which
                // marks all registers Bad and sets the device to UnConnect.
                if (cnc.isConnected())
                {
                    // One timestamp is taken per scan, so every register updated in this pass
                    // shares the same LastUpdateTime.
                    now = DateTime.Now;
                    ConnectState = ConnectStates.Connected;
                    // SeriesNo is read as a property of the remote object, not from a READ_ call,
                    // and its state is not set here.
                    ListenReg[SeriesNo].StringValue = cnc.SeriesNo;  //序列号

                    short axes; string series;
                    short maxAxes; string cncType, version;
                    string[] axisName;

                    // regState is reused by all five read groups; each group reassigns it before
                    // applying it, so one group's failure does not affect the next group's state.
                    regState = RegState.Bad;
                    // The return code is cast to short and only 0 counts as success; on any other
                    // code the previous values and timestamps stay, but the group's registers are
                    // marked Bad.
                    if ((short)cnc.READ_information(out axes, out series, out maxAxes, out cncType, out version, out axisName) == 0)
                    {
                        regState = RegState.Good;

                        //轴数
                        ListenReg[Axes].Value = axes;
                        ListenReg[Axes].LastUpdateTime = now;
                        //Type（controller type）
                        ListenReg[CncType].StringValue = cncType;
                        ListenReg[CncType].LastUpdateTime = now;
                        //（available max control axis number）
                        ListenReg[MaxAxes].Value = maxAxes;
                        ListenReg[MaxAxes].LastUpdateTime = now;
                        //Series（controller series）
                        ListenReg[Series].StringValue = series;
                        ListenReg[Series].LastUpdateTime = now;
                        //Version（version number of the control system）
                        ListenReg[Version].StringValue = version;
                        ListenReg[Version].LastUpdateTime = now;

                        // Axis registers are created on demand from the returned array: three
                        // names yield AxisName[0], AxisName[1] and AxisName[2], added only the
                        // first time each index appears.
                        for (int i = 0; i < axisName.Length; i++)
                        {
                            if (!ListenReg.ContainsKey($"AxisName[{i}]"))
                                AddVarToListenReg($"AxisName[{i}]", new RegInfo { RegName = $"AxisName[{i}]", Comment = new RegAnnotation { ViewType = RegViewType.String, Unit = "", Annotation = "轴名称" } });
                            ListenReg[$"AxisName[{i}]"].StringValue = axisName[i];
                            ListenReg[$"AxisName[{i}]"].LastUpdateTime = now;
                        }
                    }
                    else
                    {
                        regState = RegState.Bad;
                    }
                    ListenReg[Axes].State = regState;
                    ListenReg[CncType].State = regState;
                    ListenReg[MaxAxes].State = regState;
                    ListenReg[Series].State = regState;
                    ListenReg[Version].State = regState;
                    // The axis registers get the same state as the information group, looping over
                    // the array returned by this scan.
                    for (int i = 0; i < axisName.Length; i++)
                    {
                        ListenReg[$"AxisName[{i}]"].State = regState;
                    }

                    string mainprogram; string currentProgram; int currentSequence; string runMode; string alarm; string emergency;

                    // status is declared inline in the call, unlike the other out variables.
                    if ((short)cnc.READ_status(out mainprogram, out currentProgram, out currentSequence, out runMode, out string status, out alarm, out emergency) == 0)
                    {
                        regState = RegState.Good;

                        //Main program（main program number running in CNC）
                        ListenReg[MainProgram].StringValue = mainprogram;
                        ListenReg[MainProgram].LastUpdateTime = now;
                        //Current program（current program being executed）
                        ListenReg[CurrentProgram].StringValue = currentProgram;
                        ListenReg[CurrentProgram].LastUpdateTime = now;
                        //Current Run Mode （current mode of the control system）
                        ListenReg[CurrentRunMode].StringValue = runMode;
                        ListenReg[CurrentRunMode].LastUpdateTime = now;
                        //Status of the program （running status）
                        ListenReg[Status].StringValue = status;
                        ListenReg[Status].LastUpdateTime = now;
                        //Status（alarm code）
                        ListenReg[Alarm].StringValue = alarm;
                        ListenReg[Alarm].LastUpdateTime = now;
                        //Emergency（emergency status）
                        ListenReg[Emergency].Value = emergency == "EMG" ? 1 : 0;
                        ListenReg[Emergency].LastUpdateTime = now;
                    }
                    else
                    {
                        regState = RegState.Bad;
                    }
                    ListenReg[MainProgram].State = regState;
                    ListenReg[CurrentProgram].State = regState;
                    ListenReg[Status].State = regState;
                    ListenReg[Alarm].State = regState;
                    ListenReg[Emergency].State = regState;

                    // The two overrides and the actual feed are floats, while the actual spindle
                    // speed is an int and is written through Int32.
                    float override_feed; float override_speed; float act_feed; int act_speed;

                    if ((short)cnc.READ_spindle(out override_feed, out override_speed, out act_feed, out act_speed) == 0)
                    {
                        regState = RegState.Good;

                        ListenReg[OvFeedRate].Float = override_feed;
                        ListenReg[OvFeedRate].LastUpdateTime = now;
                        ListenReg[OvSpindleSpeed].Float = override_speed;
                        ListenReg[OvSpindleSpeed].LastUpdateTime = now;
                        ListenReg[ActFeedRate].Float = act_feed;
                        ListenReg[ActFeedRate].LastUpdateTime = now;
                        ListenReg[ActSpindleSpeed].Int32 = act_speed;
                        ListenReg[ActSpindleSpeed].LastUpdateTime = now;
                    }
                    else
                    {
                        regState = RegState.Bad;
                    }
                    ListenReg[OvFeedRate].State = regState;
                    ListenReg[OvSpindleSpeed].State = regState;
                    ListenReg[ActFeedRate].State = regState;
                    ListenReg[ActSpindleSpeed].State = regState;

                    int power_on_time; int accumulate_cutting_time; int cutting_time_per_cycle; int work_time;

                    // The four time values are copied as returned, with no unit conversion.
                    if ((short)cnc.READ_time(out power_on_time, out accumulate_cutting_time, out cutting_time_per_cycle, out work_time) == 0)
                    {
                        regState = RegState.Good;

                        //total time after control system power on（控制系统通电后的总时间）
                        ListenReg[PowerOnTime].Int32 = power_on_time;
                        ListenReg[PowerOnTime].LastUpdateTime = now;
                        //process time: total time after control system CYCLE start（处理时间：控制系统自动运行后的总时间）
                        ListenReg[AccumulateCuttingTime].Int32 = accumulate_cutting_time;
                        ListenReg[AccumulateCuttingTime].LastUpdateTime = now;
                        //cutting time in one cycle（单循环的切削时间）
                        ListenReg[CuttingTimePerCycle].Int32 = cutting_time_per_cycle;
                        ListenReg[CuttingTimePerCycle].LastUpdateTime = now;
                        //time for one cycle（单个循环的时间）
                        ListenReg[WorkTime].Int32 = work_time;
                        ListenReg[WorkTime].LastUpdateTime = now;
                    }
                    else
                    {
                        regState = RegState.Bad;
                    }
                    ListenReg[PowerOnTime].State = regState;
                    ListenReg[AccumulateCuttingTime].State = regState;
                    ListenReg[CuttingTimePerCycle].State = regState;
                    ListenReg[WorkTime].State = regState;

                    int part_count; int require_part_count; int total_part_count;

                    // The three counts are copied as returned, and their states follow the same
                    // success rule as the other groups.
                    if ((short)cnc.READ_part_count(out part_count, out require_part_count, out total_part_count) == 0)
                    {
                        regState = RegState.Good;
                        //部件数1
                        ListenReg[PartCount].Int32 = part_count;
                        ListenReg[PartCount].LastUpdateTime = now;
                        //required part count1
                        ListenReg[RequirePartCount].Int32 = require_part_count;
                        ListenReg[RequirePartCount].LastUpdateTime = now;
                        //total part count1
                        ListenReg[TotalpartCount].Int32 = total_part_count;
                        ListenReg[TotalpartCount].LastUpdateTime = now;
                    }
                    else
                    {
                        regState = RegState.Bad;
                    }
                    ListenReg[PartCount].State = regState;
                    ListenReg[RequirePartCount].State = regState;
                    ListenReg[TotalpartCount].State = regState;

                    // Returning here skips the all-Bad block below, which runs only on a
                    // disconnect or an exception.
                    return true;
                }
            }
            catch (Exception)
            {
            }
            // Covers every key in ListenReg, including axis-name registers added during earlier
            // scans; only each entry's State is assigned, so the collection itself is not changed
            // during the loop.
            foreach (var reg in ListenReg)
            {
                ListenReg[reg.Key].State = RegState.Bad;
            }
            ConnectState = ConnectStates.UnConnect;
            return false;
        }

        /// <summary>
        /// Base disposal runs first, then the remote connection is closed; the null-conditional
        /// call skips Close when cnc was never assigned.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            cnc?.Close();
        }
    }
}
