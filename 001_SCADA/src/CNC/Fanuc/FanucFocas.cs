/*
 * Polls a Fanuc CNC through the FOCAS library on each scan. It copies system info, run state,
 * alarms, feed rate, spindle speed and load, the running program and three macro values into the
 * inherited ListenReg registers, and marks each register Good or Bad by the result of its own
 * call. One library handle, Flibhndl, is shared by the scan, StartCNC and Dispose; zero means not
 * connected. After a failed connect, the scan retries at most once every 30 seconds. Alarms read
 * in each scan are compared with AlarmInfo to raise trigger and reset events. Program upload and
 * download open and free their own handle, using the IP and port taken from a socket channel in
 * the constructor.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SCADA.CNC.Fanuc
{
    [Company("发那科(Fanuc)")]
    [DisplayName("发那科(Focas)")]
    [Description("此协议支持Fanuc CNC 默认端口8193")]
    [DefaultCommWay(typeof(TcpComm), Port = 8193)]
    public class FanucFocas : BaseCNCDevice
    {
        /// <summary>
        /// 主轴负载率
        /// </summary>
        const string SpindleLoadRate = nameof(SpindleLoadRate);

        public FanucFocas(IComm comm, int addr) : base(comm)
        {
            // Adds a spindle load register on top of the registers the base CNC device defines;
            // OnScan fills it from cnc_rdspload.
            ListenReg.Add(SpindleLoadRate, new RegInfo()
            {
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.Float,
                    Unit = "",
                    Annotation = "主轴负载率"
                },
                RegName = SpindleLoadRate
            });
            // ipaddr and port are filled only for socket channels; with any other channel they
            // keep their defaults, and every connect call passes those defaults.
            if (comm is BaseSocketComm socket)
            {
                ipaddr = socket.IPAddress;
                port = (ushort)socket.Port;
            }
        }
        /// <summary>
        /// An empty or null address becomes 0; any other text must parse as an int or construction
        /// throws.
        /// </summary>
        public FanucFocas(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {
        }

        /// <summary>
        /// Handle returned by cnc_allclibhndl3; zero is treated as not connected, and OnScan resets
        /// it to zero after a failure so the next scan reconnects.
        /// </summary>
        private ushort Flibhndl;
        private DateTime lastConnectFailTime { set; get; }
        /// <summary>
        /// Alarms seen on the previous scan, keyed like ReadCurrentAlarm's result; this is what
        /// lets OnScan raise reset events for alarms that have gone away.
        /// </summary>
        private Dictionary<string, string> AlarmInfo { set; get; } = new Dictionary<string, string>();
        private string ipaddr;
        private ushort port;

        protected override bool OnScan()
        {
            if (Flibhndl == 0)
            {
                // Throttles reconnects: lastConnectFailTime starts at DateTime.MinValue, so the
                // first attempt happens at once; after a failure, the next one waits 30 seconds.
                if ((DateTime.UtcNow - lastConnectFailTime).TotalSeconds >= 30)
                {
                    var ret = Focas1.cnc_allclibhndl3(ipaddr, port, 10, out Flibhndl);
                    if (ret != (short)Focas1.focas_ret.EW_OK)
                    {
                        Flibhndl = 0;
                        ConnectState = ConnectStates.UnConnect;
                        ScadaExtersion.PrintTraceError($"Focas 连接 {Comm.CommInfo} 时出现错误,错误是 {(Focas1.focas_ret)ret}");
                        lastConnectFailTime = DateTime.UtcNow;
                        return false;
                    }
                }
            }

            try
            {
                short ret = 0;
                ConnectState = ConnectStates.Connected;
                var osysinfo = new Focas1.ODBSYS();
                ret = Focas1.cnc_sysinfo(Flibhndl, osysinfo);

                var nowTime = DateTime.Now;
                RegState regState;
                if (ret == (short)Focas1.focas_ret.EW_OK)
                {
                    regState = RegState.Good;
                    // The axes field is a char array parsed as an int; non-digit content throws
                    // and lands in the catch below, so the scan returns false.
                    ListenReg[Axes].Value = int.Parse(new string(osysinfo.axes));
                    ListenReg[Axes].LastUpdateTime = nowTime;
                    ListenReg[MaxAxes].Value = osysinfo.max_axis;
                    ListenReg[MaxAxes].LastUpdateTime = nowTime;
                    ListenReg[SeriesNo].StringValue = new string(osysinfo.series);
                    ListenReg[SeriesNo].LastUpdateTime = nowTime;
                    ListenReg[Version].StringValue = new string(osysinfo.version);
                    ListenReg[Version].LastUpdateTime = nowTime;
                    ListenReg[CncType].StringValue = new string(osysinfo.mt_type);
                    ListenReg[CncType].LastUpdateTime = nowTime;
                }
                else
                {
                    regState = RegState.Bad;
                }
                ListenReg[Axes].State = regState;
                ListenReg[CncType].State = regState;
                ListenReg[MaxAxes].State = regState;
                ListenReg[Version].State = regState;

                //运行状态信息
                var modal = new Focas1.ODBST();
                ret = Focas1.cnc_statinfo(Flibhndl, modal);
                if (ret == (short)Focas1.focas_ret.EW_OK)
                {
                    regState = RegState.Good;
                    ListenReg[CurrentRunMode].StringValue = ((FanucRunMode)modal.aut).ToString();
                    ListenReg[CurrentRunMode].LastUpdateTime = nowTime;
                    // The Alarm register holds only a flag string, "ALARM" or empty; detailed text
                    // goes to AlarmMessage through ReadCurrentAlarm.
                    ListenReg[Alarm].StringValue = modal.alarm == 0 ? "" : "ALARM";
                    ListenReg[Alarm].LastUpdateTime = nowTime;
                    ListenReg[Emergency].Value = modal.emergency;
                    ListenReg[Emergency].LastUpdateTime = nowTime;
                    ListenReg[Status].StringValue = ((FanucStatus)modal.run).ToString();
                    ListenReg[Status].LastUpdateTime = nowTime;
                    ListenReg[Series].StringValue = new string(osysinfo.cnc_type);
                    ListenReg[Series].LastUpdateTime = nowTime;
                    if (modal.alarm != 0)
                    {
                        var currentAarms = ReadCurrentAlarm(Flibhndl);
                        // Works on a copy so the new set can be built from the old one and then
                        // swapped in. Example: previous {SV401}, current {SV401, OT500} raises a
                        // trigger for OT500 only; on a later scan with current {OT500}, SV401 gets
                        // a reset and is dropped.
                        var previousAlarmCodes = AlarmInfo.ToDictionary(t => t.Key, t => t.Value);
                        foreach (var item in currentAarms)
                        {
                            if (!previousAlarmCodes.ContainsKey(item.Key))
                            {
                                OnAlarmTrigger(new Alarm { AlarmCode = item.Key, Desc = item.Value });
                                previousAlarmCodes.Add(item.Key, item.Value);
                            }
                        }
                        // ToList takes a snapshot, because removing entries from the dictionary
                        // while enumerating it directly would throw.
                        foreach (var item in previousAlarmCodes.ToList())
                        {
                            if (!currentAarms.ContainsKey(item.Key))
                            {
                                OnAlarmReset(new Alarm { AlarmCode = item.Key, Desc = item.Value });
                                previousAlarmCodes.Remove(item.Key);
                            }
                        }
                        AlarmInfo = previousAlarmCodes;
                    }
                    else
                    {
                        // The controller reports no alarm, so every remembered alarm gets a reset
                        // event before the set is emptied.
                        foreach (var item in AlarmInfo)
                        {
                            OnAlarmReset(new Alarm { AlarmCode = item.Key, Desc = item.Value });
                        }
                        AlarmInfo.Clear();
                    }
                }
                else
                {
                    regState = RegState.Bad;
                }
                ListenReg[CurrentRunMode].State = regState;
                ListenReg[Alarm].State = regState;
                ListenReg[Emergency].State = regState;
                ListenReg[Status].State = regState;
                ListenReg[Series].State = regState;

                //当前加工信息
                Focas1.ODBACT act = new Focas1.ODBACT();
                ret = Focas1.cnc_actf(Flibhndl, act);
                if (ret == (short)Focas1.focas_ret.EW_OK)
                {
                    regState = RegState.Good;
                    ListenReg[ActFeedRate].Float = act.data;
                    ListenReg[ActFeedRate].LastUpdateTime = nowTime;
                }
                else
                {
                    regState = RegState.Bad;
                }
                ListenReg[ActFeedRate].State = regState;
                // The same ODBACT instance is reused; cnc_acts overwrites act.data with the
                // spindle speed.
                ret = Focas1.cnc_acts(Flibhndl, act);
                if (ret == (short)Focas1.focas_ret.EW_OK)
                {
                    regState = RegState.Good;
                    ListenReg[ActSpindleSpeed].Int32 = act.data;
                    ListenReg[ActSpindleSpeed].LastUpdateTime = nowTime;
                }
                else
                {
                    regState = RegState.Bad;
                }
                ListenReg[ActSpindleSpeed].State = regState;
                var sply = new Focas1.ODBSPN();
                ret = Focas1.cnc_rdspload(Flibhndl, 0, sply);
                if (ret == (short)Focas1.focas_ret.EW_OK)
                {
                    regState = RegState.Good;
                    // Only the first element of the returned load array is published.
                    ListenReg[SpindleLoadRate].Float = sply.data[0];
                    ListenReg[SpindleLoadRate].LastUpdateTime = nowTime;
                }
                else
                {
                    regState = RegState.Bad;
                }
                ListenReg[SpindleLoadRate].State = regState;
                var prg = new Focas1.ODBEXEPRG() { };
                ret = Focas1.cnc_exeprgname(Flibhndl, prg);
                if (ret == (short)Focas1.focas_ret.EW_OK)
                {
                    regState = RegState.Good;
                    // Trim removes 'o' and 'O' from both ends of the name, so "O1234" becomes
                    // "1234".
                    ListenReg[CurrentProgram].StringValue = new string(prg.name).Trim('o', 'O');
                    ListenReg[CurrentProgram].LastUpdateTime = nowTime;
                }
                else
                {
                    regState = RegState.Bad;
                }
                ListenReg[CurrentProgram].State = regState;
                // GetMacroValue returns null when the read fails, which marks the register Bad.
                // The scaled double is cast to int, dropping any fraction.
                var partCount = GetMacroValue(Flibhndl, 3901);
                if (partCount != null)
                {
                    regState = RegState.Good;
                    ListenReg[PartCount].Value = (int)partCount;
                    ListenReg[PartCount].LastUpdateTime = nowTime;
                }
                else
                {
                    regState = RegState.Bad;
                }
                ListenReg[PartCount].State = regState;
                var requirePartCount = GetMacroValue(Flibhndl, 3902);
                if (requirePartCount != null)
                {
                    regState = RegState.Good;
                    ListenReg[RequirePartCount].Value = (int)requirePartCount;
                    ListenReg[RequirePartCount].LastUpdateTime = nowTime;
                }
                else
                {
                    regState = RegState.Bad;
                }
                ListenReg[RequirePartCount].State = regState;
                var toolNO = GetMacroValue(Flibhndl, 4120);
                if (toolNO != null)
                {
                    regState = RegState.Good;
                    ListenReg[ToolNumber].StringValue = toolNO.Value.ToString();
                    ListenReg[ToolNumber].LastUpdateTime = nowTime;
                }
                else
                {
                    regState = RegState.Bad;
                }
                ListenReg[ToolNumber].State = regState;
                // ret still holds the result of cnc_exeprgname, because the macro reads do not
                // assign it. Only when that call succeeded does the scan report success; otherwise
                // the handle is freed and zeroed so the next scan reconnects.
                if (ret == (short)Focas1.focas_ret.EW_OK)
                {
                    return true;
                }
                ConnectState = ConnectStates.UnConnect;
                ScadaExtersion.PrintTraceError($"Focas 通信错误,错误是 {(Focas1.focas_ret)ret}");
                if (Flibhndl != 0)
                {
                    Focas1.cnc_freelibhndl(Flibhndl);
                }
                Flibhndl = 0;
            }
            catch (Exception ex)
            {
                // Exceptions are only printed and the scan returns false; ConnectState and
                // Flibhndl are left as they were.
                ScadaExtersion.Print(ex);
            }
            return false;
        }

        /// <summary>
        /// Scales the raw integer by the decimal count the controller returns. Example: mcr_val
        /// 12345 with dec_val 3 gives 12345 × 10^-3 = 12.345. A failed read returns null instead of
        /// throwing.
        /// </summary>
        public double? GetMacroValue(ushort hndl, short macroNo)
        {
            var val = new Focas1.ODBM();
            var ret = Focas1.cnc_rdmacro(hndl, macroNo, 10, val);
            if (ret == (short)Focas1.focas_ret.EW_OK)
            {
                return val.mcr_val * Math.Pow(10, -val.dec_val);
            }
            return null;
        }

        /// <summary>
        /// 获取报警,返回报警类型,报警编号,报警内容
        /// </summary>
        public Dictionary<string, string> ReadCurrentAlarm(ushort hndl)
        {
            var almMsg = new Focas1.ODBALMMSG2();
            short blk_no = -1;
            short num = 10;
            var ret = Focas1.cnc_rdalmmsg2(hndl, blk_no, ref num, almMsg);
            Dictionary<string, string> alarmInfo = new Dictionary<string, string>();
            if (ret == (short)Focas1.focas_ret.EW_OK && num > 0)
            {
                ListenReg[AlarmMessage].StringValue = $"{(FanucAlarmType)almMsg.msg1.type}{almMsg.msg1.alm_no}  {almMsg.msg1.alm_msg.Trim()}";
                if (num > 0)
                {
                    alarmInfo[$"{(FanucAlarmType)almMsg.msg1.type}{almMsg.msg1.alm_no}"] = almMsg.msg1.alm_msg;
                }
                if (num > 1)
                {
                    alarmInfo[$"{(FanucAlarmType)almMsg.msg2.type}{almMsg.msg2.alm_no}"] = almMsg.msg2.alm_msg;
                }
                if (num > 2)
                {
                    alarmInfo[$"{(FanucAlarmType)almMsg.msg3.type}{almMsg.msg3.alm_no}"] = almMsg.msg3.alm_msg;
                }
                if (num > 3)
                {
                    alarmInfo[$"{(FanucAlarmType)almMsg.msg4.type}{almMsg.msg4.alm_no}"] = almMsg.msg4.alm_msg;
                }
                if (num > 4)
                {
                    alarmInfo[$"{(FanucAlarmType)almMsg.msg5.type}{almMsg.msg5.alm_no}"] = almMsg.msg5.alm_msg;
                }
                if (num > 5)
                {
                    alarmInfo[$"{(FanucAlarmType)almMsg.msg6.type}{almMsg.msg6.alm_no}"] = almMsg.msg6.alm_msg;
                }
                if (num > 6)
                {
                    alarmInfo[$"{(FanucAlarmType)almMsg.msg7.type}{almMsg.msg7.alm_no}"] = almMsg.msg7.alm_msg;
                }
                if (num > 7)
                {
                    alarmInfo[$"{(FanucAlarmType)almMsg.msg8.type}{almMsg.msg8.alm_no}"] = almMsg.msg8.alm_msg;
                }
                if (num > 8)
                {
                    alarmInfo[$"{(FanucAlarmType)almMsg.msg9.type}{almMsg.msg9.alm_no}"] = almMsg.msg9.alm_msg;
                }
                if (num > 9)
                {
                    alarmInfo[$"{(FanucAlarmType)almMsg.msg10.type}{almMsg.msg10.alm_no}"] = almMsg.msg10.alm_msg;
                }
            }
            else
            {
                ListenReg[AlarmMessage].StringValue = "";
            }
            return alarmInfo;
        }

        /// <summary>
        /// 启动加工
        /// </summary>
        public short StartCNC()
        {
            // Uses the shared scan handle, so it only reaches the controller after OnScan has
            // connected.
            return Focas1.cnc_start(Flibhndl);
        }

        /// <summary>
        /// Opens a separate handle so the transfer does not disturb the scan's handle. It reads the
        /// program in chunks of up to 1280 bytes and retries a chunk while the library answers
        /// EW_BUFFER. It stops when a chunk's last byte equals 37 or a read fails. It returns null
        /// if connecting or starting the upload fails; otherwise it returns the bytes collected so
        /// far.
        /// </summary>
        public List<byte> UpLoadProgram(string programName)
        {
            var ret = Focas1.cnc_allclibhndl3(ipaddr, port, 10, out ushort flibhndl);
            if (ret != (short)Focas1.focas_ret.EW_OK)
            {
                System.Diagnostics.Trace.WriteLine($"上传程序时链接错误,错误码是{ret}");
                return null;
            }
            string ncfile_name = programName;
            List<byte> ByteValue = new List<byte>();
            byte[] buf = new byte[256 * 5];
            int romance;
            ret = Focas1.cnc_upstart4(flibhndl, 0, ncfile_name);
            if (ret != (short)Focas1.focas_ret.EW_OK)
            {
                Focas1.cnc_freelibhndl(flibhndl);
                return null;
            }
            do
            {
                // romance is in/out: it is set to the buffer size before each read, and the
                // library overwrites it with the number of bytes delivered, which Take uses to
                // copy only the valid part.
                romance = 256 * 5;
                do
                {
                    ret = Focas1.cnc_upload4(flibhndl, ref romance, buf);
                } while (ret == (short)Focas1.focas_ret.EW_BUFFER);
                if (ret == (short)Focas1.focas_ret.EW_OK)
                {
                    ByteValue.AddRange(buf.Take(romance));
                }
            } while (buf[romance - 1] != 37 && ret == (short)Focas1.focas_ret.EW_OK);
            ret = Focas1.cnc_upend4(flibhndl);
            Focas1.cnc_freelibhndl(flibhndl);
            return ByteValue;
        }

        /// <summary>
        /// Sends the data, decoded as UTF-8 text, over its own handle. Each cnc_download3 call may
        /// accept only part of the string. Example: 1000 characters with 600 accepted leaves the
        /// last 400 to send and remaing 400. The method returns whether cnc_dwnend3 succeeded, and
        /// the handle is always freed after a successful connect.
        /// </summary>
        public bool DownLoadProgram(byte[] data)
        {
            var ret = Focas1.cnc_allclibhndl3(ipaddr, port, 10, out ushort flibhndl);
            if (ret != (short)Focas1.focas_ret.EW_OK)
            {
                System.Diagnostics.Trace.WriteLine($"下载程序时链接错误,错误码是{ret}");
                return false;
            }
            string str = Encoding.UTF8.GetString(data);
            int remaing = 0;
            int actual = 0;
            ret = Focas1.cnc_dwnstart3(flibhndl, 0x00);
            if (ret != (short)Focas1.focas_ret.EW_OK)
            {
                Focas1.cnc_freelibhndl(flibhndl);
                return false;
            }
            remaing = str.Length;
            while (remaing > 0)
            {
                actual = remaing;
                ret = Focas1.cnc_download3(flibhndl, ref actual, str);
                // EW_BUFFER means the controller is busy, so the same remaining text is sent again
                // with no delay between tries.
                if (ret == (short)Focas1.focas_ret.EW_BUFFER)
                {
                    continue;
                }
                if (ret == (short)Focas1.focas_ret.EW_OK)
                {
                    str = str.Substring(actual);
                    remaing -= actual;
                }
                if (ret != (short)Focas1.focas_ret.EW_OK)
                {
                    break;
                }
            }
            ret = Focas1.cnc_dwnend3(flibhndl);
            Focas1.cnc_freelibhndl(flibhndl);
            if (ret != (short)Focas1.focas_ret.EW_OK)
            {
                System.Diagnostics.Trace.WriteLine($"下载程序时链接错误,错误码是{ret}");
            }
            return ret == (short)Focas1.focas_ret.EW_OK;
        }

        /// <summary>
        /// Frees the scan handle after base cleanup; any exception from the library call is
        /// swallowed so disposal always completes.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            try
            {
                Focas1.cnc_freelibhndl(Flibhndl);
            }
            catch (Exception ex)
            {

            }
        }
    }
}
