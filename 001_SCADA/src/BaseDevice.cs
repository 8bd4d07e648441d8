/*
 * Provides the shared machinery of a polled device driver. BeginListen starts a background thread
 * that, once per poll interval, passes a pause gate, runs OnScan (or a random delay when
 * Simulated), updates the connection state and the built-in Sys_ tags, and repacks registers when
 * PackageIsChanged is set. Each register raises PropertyChanged, and this class turns that into
 * RegValueChanged and RegReadValueChanged events, while three timers toggle pulse tags on their
 * own schedule. Reads and writes go through hooks a concrete driver supplies (the abstract
 * WriteReg, plus ReadNReg, GetRegArea, GetWriteByte and GetRegsRange). On top of those hooks this
 * class adds name resolution, bit-in-word handling, retries and merging of adjacent writes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using SCADA.Comm;
using SCADA.Drive;
using SCADA.Drive.Mitsubishi;

namespace SCADA
{
    /// <summary>
    /// Subclasses supply the protocol: WriteReg is required, and ReadNReg, GetRegArea,
    /// GetWriteByte, GetRegsRange and OnScan return empty, null or fixed results here until
    /// overridden. The constructor builds the system tags first, so SystemReg and its entries exist
    /// before any call to BeginListen.
    /// </summary>
    public abstract class BaseDevice : IDevice, IDisposable, INotifyPropertyChanged
    {
        #region 系统变量

        /// <summary>
        /// 系统变量： 设备连接状态【BOOL】0 ：Unknow,1 : Connected,2:UnConnected
        /// </summary>
        public const string SystemTag_ConnectState = "Sys_ConnectState";

        /// <summary>
        /// 系统变量：扫描周期,单位ms【INT32】
        /// </summary>
        public const string SystemTag_ScanPeriod = "Sys_ScanPeriod";

        /// <summary>
        /// 系统变量：设备ID【String】
        /// </summary>
        public const string SystemTag_DeviceId = "Sys_DeviceId";

        /// <summary>
        /// 系统变量：条码	【String】扫描器在使用
        /// </summary>
        public const string SystemTag_Barcode = "Sys_Barcode";

        /// <summary>
        /// 系统变量：100ms脉冲信号【BOOL】1,0
        /// </summary>
        public const string SystemTag_100msPlus = "Sys_100msPlus";

        /// <summary>
        /// 系统变量：1s脉冲信号	【BOOL】1,0
        /// </summary>
        public const string SystemTag_1sPlus = "Sys_1sPlus";

        /// <summary>
        /// 系统变量：60s脉冲信号	【BOOL】1,0
        /// </summary>
        public const string SystemTag_1minPlus = "Sys_1minPlus";

        /// <summary>
        /// 系统变量：最后扫描时间	【String】
        /// </summary>
        public const string SystemTag_LastScanTime = "Sys_LastScanTime";

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }

        #endregion 系统变量

        #region 字段

        /// <summary>
        /// 监听寄存器名字,逗号分割
        /// </summary>
        public string ListenRegNames { get; set; }

        /// <summary>
        /// 所属的设备组
        /// </summary>
        public string DeviceGroup { get; set; }

        /// <summary>
        /// 打包规则是否改变
        /// 如果5new出来的对象就需要重新打包否则打包没有必要
        /// </summary>
        public bool PackageIsChanged { get; set; }

        private bool _Simulated;

        public bool Simulated
        {
            get => _Simulated; set
            {
                // Only a real change is applied; the flag is also pushed to Comm when one is set,
                // and PropertyChanged fires once per change.
                if (value != _Simulated)
                {
                    _Simulated = value;
                    if (Comm != null)
                    {
                        Comm.Simulated = _Simulated;
                    }
                    OnPropertyChanged(nameof(Simulated));
                }
            }
        }

        /// <summary>
        /// 设备是否准备
        /// </summary>
        public bool IsReady { get; set; }

        /// <summary>
        /// 最后值发生变化
        /// </summary>
        public DateTime LastValueChangeTime { get; set; }

        /// <summary>
        /// 扫描线程
        /// </summary>
        protected Thread ScanThread;

        /// <summary>
        /// 是否开始扫描
        /// </summary>
        protected bool IsBeginScan;

        /// <summary>
        /// 读取次数
        /// </summary>
        protected int ReadCount;

        private string _DeviceID;

        private int _deviceAddress;

        private ConnectStates _ConnectState;

        /// <summary>
        /// Each tick of these timers flips a pulse tag between 0 and 1. A 50 ms interval therefore
        /// gives a full 0-1-0 cycle every 100 ms, 500 ms gives 1 s and 30000 ms gives 60 s.
        /// TickTimer_Elapsed tells the timers apart by Interval, so these values must stay in step
        /// with that method.
        /// </summary>
        private readonly System.Timers.Timer tickTimer50 = new System.Timers.Timer(50);

        private readonly System.Timers.Timer tickTimer500 = new System.Timers.Timer(500);

        private readonly System.Timers.Timer tickTimer30s = new System.Timers.Timer(30000);

        /// <summary>
        /// 命令缓存
        /// </summary>
        protected readonly ConcurrentDictionary<string, BaseCmd> CmdBuffer = new ConcurrentDictionary<string, BaseCmd>();

        protected readonly ConcurrentDictionary<string, string> RegLenRegRangeName = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Starts signalled, so the scan loop runs. Pause resets it and the loop blocks at the top
        /// of its next cycle; Resume sets it again. A scan already in progress is not interrupted.
        /// </summary>
        private readonly ManualResetEvent PauseLock = new ManualResetEvent(true);

        #endregion 字段

        #region 事件

        /// <summary>
        /// 寄存器值发生变化
        /// </summary>
        public event EventHandler<RegValueChangedEventArgs> RegValueChanged;

        /// <summary>
        /// 寄存器读数发生变化
        /// </summary>
        public event EventHandler<RegReadValueChangedEventArgs> RegReadValueChanged;

        /// <summary>
        /// 报警触发
        /// </summary>
        public event EventHandler<AlarmTriggedEventArgs> AlarmTriggered;

        /// <summary>
        /// 报警复位
        /// </summary>
        public event EventHandler<AlarmTriggedEventArgs> AlarmReset;

        #endregion 事件

        #region 通讯变量

        /// <summary>
        /// 监听寄存器具有注解的变量
        /// </summary>
        public Dictionary<string, RegInfo> ListenReg { get; protected set; } = new Dictionary<string, RegInfo>();

        /// <summary>
        /// 用户自定义的变量,优先级要大于用户监听的变量
        /// 并且用户自定义的变量不会进行打包及扫描
        /// </summary>
        public Dictionary<string, RegInfo> UserDefinedReg { get; set; } = new Dictionary<string, RegInfo>();

        /// <summary>
        /// 系统变量 会自动写好注释信息，不需要用户自己添加
        /// </summary>
        public Dictionary<string, RegInfo> SystemReg => _systemReg;

        /// <summary>
        /// 整个Scada中所有的寄存器,包含【系统，用户自定义、用户监听寄存器】
        ///
        /// 外部可以对RegAnnotations进行赋值
        /// </summary>
        public readonly Dictionary<string, RegAnnotation> RegAnnotations = new Dictionary<string, RegAnnotation>();

        /// <summary>
        /// Cache used by GetRegisters, keyed by the exact range string passed in, so "D0;D1" and
        /// "D0; D1" are cached separately. Nothing in this class removes entries, and callers
        /// receive the cached dictionary itself.
        /// </summary>
        internal readonly ConcurrentDictionary<string, Dictionary<string, RegInfo>> RegPackageBuffer =
            new ConcurrentDictionary<string, Dictionary<string, RegInfo>>();

        #endregion 通讯变量

        #region 设备属性

        /// <summary>
        /// 设备ID
        /// </summary>
        public string DeviceID
        {
            get => _DeviceID;
            set
            {
                if (value != _DeviceID)
                {
                    _DeviceID = value;
                    OnPropertyChanged(nameof(DeviceID));
                }
            }
        }

        /// <summary>
        /// 设备地址
        /// </summary>
        public int DeviceAddress
        {
            get => _deviceAddress;
            set
            {
                // Clearing CmdBuffer on a real change means no command cached under the previous
                // address is reused; assigning the same value keeps the cache.
                if (_deviceAddress != value)
                {
                    _deviceAddress = value;
                    CmdBuffer.Clear();
                }
            }
        }

        /// <summary>
        /// 代码类型
        /// </summary>
        public CodeType CodeType { get; set; } = CodeType.ASCII;

        /// <summary>
        /// 通讯对象
        /// </summary>
        public IComm Comm { get; protected set; }

        /// <summary>
        /// 工作目标设备
        /// </summary>
        public string TargetDevice { get; protected set; } = "";

        /// <summary>
        /// 设备描述
        /// </summary>
        public string DeviceDesc { get; set; }

        /// <summary>
        /// 区域设置
        /// </summary>
        public List<RegArea> RegAreas { get; set; } = new List<RegArea>();

        /// <summary>
        /// 连接状态改变，执行次函数
        /// </summary>
        public event EventHandler<ConnectStateChangedEventArgs> ConnectStateChanged;

        /// <summary>
        /// 触发器的变量信息（报警变量)
        /// </summary>
        protected Dictionary<string, RegAnnotation> VariableInfos { get; set; } =
            new Dictionary<string, RegAnnotation>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion 设备属性

        #region 虚方法

        /// <summary>
        /// 释放
        /// </summary>
        public virtual void Dispose()
        {
            // Clearing IsBeginScan first lets the scan loop leave its 10 ms wait steps and exit at
            // its next loop check. The timers and Comm are disposed before the join, so no further
            // pulse ticks are raised. A running loop's pause gate is opened, so a paused loop wakes and
            // exits.
            IsBeginScan = false;
            tickTimer50?.Dispose();
            tickTimer500?.Dispose();
            tickTimer30s?.Dispose();
            Comm?.Dispose();
            if (ScanThread?.IsAlive == true) PauseLock.Set();
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // Waits at most 3 s for the scan thread; on timeout only a console line is written and
            // disposal carries on.
            if (ScanThread != null && ScanThread.Join(3000) == false)
            {
                Console.WriteLine(DeviceID + " 释放超时");
                stopwatch.Stop();
            }

            PauseLock?.Dispose();
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            if (Comm != null)
            {
                // Resetting the gate and pausing Comm happen under a lock on Comm, so other code
                // that locks the same object sees both changes together. With no Comm, only
                // RunState changes.
                lock (Comm)
                {
                    PauseLock.Reset();
                    Comm.Pause();
                }
            }

            RunState = RunState.Pause;
        }

        /// <summary>
        /// 继续
        /// </summary>
        public void Resume()
        {
            // Comm, when there is one, is resumed before the gate opens, so the next OnScan after
            // the pause finds the transport already resumed.
            Comm?.Resume();
            PauseLock.Set();
            RunState = RunState.Runing;
        }

        protected BaseDevice()
        {
            SystemRegInit();
        }

        #endregion 虚方法

        #region 扫描

        /// <summary>
        /// 开始监听寄存器
        /// </summary>
        /// <param name="regNames">寄存器名</param>
        /// <param name="pollRate">轮询速率,单位ms</param>
        public virtual void BeginListen(List<string> regNames, int pollRate = 500)
        {
            StartTime = DateTime.Now;
            // Seeding from a new Guid's hash instead of the default clock-based seed gives several
            // devices started in the same instant different simulated delays.
            var randomTime = new Random(Guid.NewGuid().GetHashCode());
            // Calling BeginListen again while IsBeginScan is true throws, so only one scan thread
            // runs per device.
            if (IsBeginScan)
            {
                throw new Exception("监听已经启动不要重复监听");
            }

            IsBeginScan = true;
            // OnBeforeScan runs on the calling thread before the scan thread exists, so an
            // override can fill ListenReg without racing the loop.
            OnBeforeScan(regNames);
            PollRate = pollRate;
            SystemReg[SystemTag_DeviceId].StringValue = DeviceID;
            ScanThread = new Thread(() =>
            {
                // The first scan starts one second after the thread begins, and RunState switches
                // to Runing only at that point.
                Thread.Sleep(1000);
                var stopwatch = new Stopwatch();
                RunState = RunState.Runing;
                while (IsBeginScan)
                {
                    // Blocks here while paused; the gate is checked once per cycle.
                    PauseLock.WaitOne();
                    stopwatch.Restart();
                    var scanOk = false;
                    try
                    {
                        // In simulation no device is contacted. The thread sleeps a random 10-29
                        // ms for a TcpComm or 80-99 ms otherwise (Next excludes its upper bound).
                        // The scan counts as good, and every listened register gets the current
                        // time as LastUpdateTime while its value is left as it is.
                        if (Simulated)
                        {
                            if (Comm is TcpComm)
                            {
                                Thread.Sleep(randomTime.Next(10, 30));
                            }
                            else
                            {
                                Thread.Sleep(randomTime.Next(80, 100));
                            }

                            scanOk = true;
                            var now = DateTime.Now;
                            foreach (var reg in ListenReg.Values)
                            {
                                reg.LastUpdateTime = now;
                            }
                        }
                        else
                        {
                            scanOk = OnScan();
                        }

                        // A good scan marks the device Connected and ready and raises
                        // ScanCompleted. It then takes LastValueChangeTime as the newest change
                        // among the listened registers, skipped when there are none because Max on
                        // an empty set throws. Finally it stamps Sys_LastScanTime as text with
                        // milliseconds.
                        if (scanOk)
                        {
                            ConnectState = ConnectStates.Connected;
                            IsReady = true;
                            OnScanCompleted();
                            if (ListenReg.Count > 0)
                            {
                                LastValueChangeTime = ListenReg.Max(t => t.Value.LastValueChangeTime);
                            }

                            lastScanTimeReg.StringValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                        }
                        else
                        {
                            // A failed scan only changes ConnectState; IsReady keeps whatever
                            // value it had.
                            ConnectState = ConnectStates.UnConnect;
                        }

                        if (PackageIsChanged)
                        {
                            // Repacking uses only ListenReg entries whose key equals their
                            // RegName, which leaves out entries stored under any other key.
                            // CmdBuffer is then cleared so no command built for the old packing
                            // remains. The flag is cleared last, so a throw during repacking
                            // leaves it set and the repack runs again on the next cycle.
                            GetRegsRange(ListenReg.Where(t => t.Key == t.Value.RegName)
                                .ToDictionary(t => t.Key, t => t.Value));
                            CmdBuffer.Clear();
                            PackageIsChanged = false;
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        // A thread abort leaves the loop instead of being handled as a scan error.
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception counts as a lost connection; it is printed and the
                        // next cycle runs as usual.
                        ConnectState = ConnectStates.UnConnect;
                        ScadaExtersion.Print(ex);
                    }

                    // ScanPeriod measures only this cycle's work, from just after the pause gate
                    // to here; the wait below is not included. Both the property and the
                    // Sys_ScanPeriod tag receive the value.
                    ScanPeriod = (int)stopwatch.ElapsedMilliseconds;
                    scanPeriodReg.Value = ScanPeriod;
                    scanPeriodReg.LastUpdateTime = DateTime.Now;
                    if (IsBeginScan)
                    {
                        var begin = DateTime.UtcNow;
                        var current = DateTime.UtcNow;
                        // The wait starts after the scan and runs in 10 ms sleeps, so a full cycle
                        // is roughly scan time plus PollRate: with PollRate 500 and a 120 ms scan,
                        // a cycle takes about 620 ms. Checking IsBeginScan on each step lets
                        // Dispose end the wait early, and the current >= begin test ends it if the
                        // clock steps backward. UtcNow does not move with local time-zone or
                        // daylight-saving changes.
                        while ((current - begin).TotalMilliseconds < PollRate && IsBeginScan && current >= begin)
                        {
                            current = DateTime.UtcNow;
                            Thread.Sleep(10);
                        }
                    }
                }
            })
            { IsBackground = true };

            // System tags are wired to RegInfo_PropertyChanged here, so pulse, connection and
            // scan-time tag changes reach RegValueChanged subscribers in the same way as listened
            // registers.
            foreach (var reg in SystemReg.Values)
            {
                reg.PropertyChanged += RegInfo_PropertyChanged;
            }

            ScanThread.Start();
            // The timers begin only here, so the pulse tags stay at 0 until BeginListen has been
            // called.
            tickTimer50.Start();
            tickTimer50.Elapsed += TickTimer_Elapsed;
            tickTimer500.Start();
            tickTimer500.Elapsed += TickTimer_Elapsed;
            tickTimer30s.Start();
            tickTimer30s.Elapsed += TickTimer_Elapsed;
        }

        /// <summary>
        /// 开始监听寄存器
        /// </summary>
        /// <param name="regNames">寄存器名,逗号分割</param>
        /// <param name="pollTime">轮询速率,单位ms</param>
        public virtual void BeginListen(string regNames, int pollTime = 500)
        {
            // The raw text is kept in ListenRegNames with CR-LF pairs removed and its ends
            // trimmed, while parsing uses SplitRegNames on the original string. A null or empty
            // string starts scanning with an empty name list.
            ListenRegNames = regNames?.Replace("\r\n", "").Trim();
            if (!string.IsNullOrEmpty(regNames))
            {
                BeginListen(TagExtersion.SplitRegNames(regNames), pollTime);
            }
            else
            {
                BeginListen(new List<string>(), pollTime);
            }
        }

        /// <summary>
        /// 对监听的寄存器进行打包
        /// </summary>
        /// <param name="regs"></param>
        /// <returns></returns>
        protected virtual List<ListenPackage> GetRegsRange(Dictionary<string, RegInfo> regs)
        {
            // Returns an empty list here; the scan loop calls this with the listened registers
            // whenever PackageIsChanged is set.
            return new List<ListenPackage>();
        }

        /// <summary>
        /// 脉冲信号翻转
        /// </summary>
        private void TickTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The flip runs on a task so the timer's thread returns at once; each timer's ticks
            // can therefore run concurrently with one another.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var timer = (System.Timers.Timer)sender;
                    RegInfo plusReg = null;
                    // The timer is recognised only by its Interval: 50 selects the 100 ms pulse,
                    // 500 the 1 s pulse and 30000 the 1 min pulse.
                    if (timer.Interval == 50)
                    {
                        plusReg = _100msPlusReg;
                    }
                    else if (timer.Interval == 500)
                    {
                        plusReg = _1sPlusReg;
                    }

                    if (timer.Interval == 30000)
                    {
                        plusReg = _1minPlusReg;
                    }

                    // (Value + 1) % 2 maps 0 to 1 and 1 to 0, and LastUpdateTime records when the
                    // flip happened.
                    plusReg.Value = (plusReg.Value + 1) % 2;
                    plusReg.LastUpdateTime = DateTime.Now;
                }
                catch (Exception ex)
                {
                    // Exceptions are printed here instead of escaping into the task.
                    ScadaExtersion.Print(ex);
                }
            });
        }

        /// <summary>
        /// 扫描前的准备
        /// </summary>
        /// <param name="regNames"></param>
        /// <returns></returns>
        public virtual bool OnBeforeScan(List<string> regNames)
        {
            if (ListenReg != null)
            {
                // The base ignores regNames and only re-registers what ListenReg already holds. It
                // iterates a copy so AddVarToListenReg can touch the dictionaries during the loop.
                // Re-registering keeps one handler per register and refreshes each alias in
                // UserDefinedReg.
                foreach (var item in ListenReg.ToDictionary(t => t.Key, t => t.Value))
                {
                    AddVarToListenReg(item.Key, item.Value);
                }
            }

            return true;
        }

        protected void RegInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Value changes become RegValueChanged and Reading changes become RegReadValueChanged,
            // with the register as sender and old and new values taken from it; other property
            // names are ignored. Subscriber exceptions are printed and swallowed, so they never
            // reach the code that set the value, such as the scan thread.
            var reg = (RegInfo)sender;
            if (e.PropertyName == "Value")
            {
                try
                {
                    OnRegValueChanged(reg, new RegValueChangedEventArgs
                    {
                        NewValue = reg.Value,
                        OldValue = reg.OldValue
                    });
                }
                catch (Exception ex)
                {
                    ScadaExtersion.Print(ex);
                }
            }
            else if (e.PropertyName == "Reading")
            {
                try
                {
                    OnRegReadValueChanged(reg, new RegReadValueChangedEventArgs
                    {
                        NewValue = reg.Reading,
                        OldValue = reg.OldReading
                    });
                }
                catch (Exception ex)
                {
                    ScadaExtersion.Print(ex);
                }
            }
        }

        /// <summary>
        /// 添加到监听寄存器
        /// </summary>
        /// <param name="regName"></param>
        /// <param name="regInfo"></param>
        protected void AddVarToListenReg(string regName, RegInfo regInfo)
        {
            // An existing entry under regName is kept, so a call with a different object does not
            // replace it, although that object still gets the handler below.
            if (!ListenReg.ContainsKey(regName))
            {
                ListenReg.Add(regName, regInfo);
            }

            // Removing before adding keeps exactly one subscription, so repeated calls, for
            // example through HotLoadConfig, do not raise each change twice.
            regInfo.PropertyChanged -= RegInfo_PropertyChanged;
            regInfo.PropertyChanged += RegInfo_PropertyChanged;
            // When the annotation's Variable differs from the register name, the register is also
            // filed in UserDefinedReg under that variable. This lets the indexer find it by
            // variable name. A later register with the same Variable overwrites the entry.
            if (regInfo.Comment?.Variable != null && regInfo.Comment.Variable != regInfo.RegName)
            {
                UserDefinedReg[regInfo.Comment.Variable] = regInfo;
            }
        }

        /// <summary>
        /// 从监听寄存器中移除
        /// </summary>
        /// <param name="regName"></param>
        /// <returns></returns>
        protected RegInfo RemoveListenReg(string regName)
        {
            if (ListenReg.TryGetValue(regName, out var reg))
            {
                // The handler is detached first so a removed register no longer raises device
                // events; an alias in UserDefinedReg stays. Returns null when nothing was listed
                // under regName.
                reg.PropertyChanged -= RegInfo_PropertyChanged;
                ListenReg.Remove(regName);
                return reg;
            }

            return null;
        }

        /// <summary>
        /// 执行一次扫描
        /// </summary>
        /// <returns></returns>
        protected virtual bool OnScan()
        {
            // Base success means only that Comm reports Connected; with a null Comm the lifted
            // comparison is false, so the scan counts as failed.
            return Comm?.ConnectState == ConnectStates.Connected;
        }

        protected virtual void OnRegValueChanged(object sender, RegValueChangedEventArgs e)
        {
            RegValueChanged?.Invoke(sender, e);
        }

        protected void OnScanCompleted()
        {
            ScanCompleted?.Invoke(this, null);
        }

        protected virtual void OnRegReadValueChanged(object sender, RegReadValueChangedEventArgs e)
        {
            RegReadValueChanged?.Invoke(sender, e);
        }

        #endregion 扫描

        #region 虚属性

        /// <summary>
        /// 扫描是否完成
        /// </summary>
        public event EventHandler<EventArgs> ScanCompleted;

        /// <summary>
        /// 连接状态
        /// </summary>
        public ConnectStates ConnectState
        {
            get => _ConnectState;
            set
            {
                if (value != _ConnectState)
                {
                    // The event args are built before the field changes so OldState holds the
                    // previous state. ConnectStateChanged subscribers run before Sys_ConnectState
                    // is updated, and the tag stores 1 for Connected and 0 for any other state, so
                    // UnConnect gives 0.
                    var changedEvent = new ConnectStateChangedEventArgs
                    {
                        ConnectState = value,
                        OldState = _ConnectState
                    };
                    _ConnectState = value;
                    ConnectStateChanged?.Invoke(this, changedEvent);
                    SystemReg[SystemTag_ConnectState].Value = value == ConnectStates.Connected ? 1 : 0;
                    OnPropertyChanged(nameof(ConnectState));
                }
            }
        }

        #endregion 虚属性

        #region 报警触发器

        private ConcurrentDictionary<string, Alarm> Alarms { get; set; } = new ConcurrentDictionary<string, Alarm>();

        public bool IsAlarmed => Alarms.Count > 0;

        public List<Alarm> GetAlarms()
        {
            return Alarms.Values.ToList();
        }

        /// <summary>
        /// 触发报警
        /// </summary>
        /// <param name="alarm"></param>
        public virtual void OnAlarmTrigger(Alarm alarm)
        {
            // Alarms are keyed by AlarmCode: triggering a code that is already active raises
            // nothing. IsAlarmed stays true while at least one code is active.
            if (!Alarms.ContainsKey(alarm.AlarmCode))
            {
                Alarms.TryAdd(alarm.AlarmCode, alarm);
                AlarmTriggered?.Invoke(this, new AlarmTriggedEventArgs { Alarm = alarm });
                OnPropertyChanged(nameof(IsAlarmed));
            }
        }

        /// <summary>
        /// 复位报警
        /// </summary>
        /// <param name="alarm"></param>
        public virtual void OnAlarmReset(Alarm alarm)
        {
            if (Alarms.ContainsKey(alarm.AlarmCode))
            {
                // Reset acts only for an active code. It removes the stored entry, then closes the
                // alarm object passed in (which may be a different instance with the same code),
                // then raises AlarmReset.
                Alarms.TryRemove(alarm.AlarmCode, out _);
                alarm.Close();
                AlarmReset?.Invoke(this, new AlarmTriggedEventArgs { Alarm = alarm });
                OnPropertyChanged(nameof(IsAlarmed));
            }
        }

        #endregion 报警触发器

        #region 子类实现抽象方法

        /// <summary>
        /// 设置设备的HeartHeart
        /// </summary>
        public string HeartHeatRegName { get; set; } = "";

        #endregion 子类实现抽象方法

        #region 链接参数设置

        /// <summary>
        /// 重连次数的设定值
        /// </summary>
        protected int ReadNGCntOut = 3;

        /// <summary>
        /// 读失败记数
        /// </summary>
        private int _ReadNGCnt = -1;

        public int ReadNGCnt
        {
            get => _ReadNGCnt;
            set
            {
                _ReadNGCnt = value;
                OnPropertyChanged(nameof(ReadNGCnt));
                // Every assignment raises PropertyChanged. Reaching ReadNGCntOut, 3 by default,
                // marks the device UnConnect. Setting 0 marks it Connected, but only once
                // ReadCount is above 0. Values 1 and 2, and the initial -1, leave the state alone.
                if (value >= ReadNGCntOut)
                {
                    ConnectState = ConnectStates.UnConnect;
                }
                else if (value == 0 && ReadCount > 0)
                {
                    ConnectState = ConnectStates.Connected;
                }
            }
        }

        #endregion 链接参数设置

        #region 单个寄存器读写

        public virtual ExecuteResult<bool> ResetBit(string regName)
        {
            // Like SetBit, resetting goes through WriteBit, so "D0.12" clears only that bit.
            return WriteBit(regName, false);
        }

        public virtual Task<ExecuteResult<bool>> AsyncResetBit(string regName)
        {
            return Task.Factory.StartNew(() => ResetBit(regName));
        }

        /// <summary>
        /// 带重试的功能的复位方法
        /// 在复位寄存器的时候，使用此方法返回值才具应参考价值
        /// </summary>
        /// <param name="regName">寄存器地址</param>
        /// <param name="retry">重试次数</param>
        /// <param name="retryInterval">重试间隔,单位ms</param>
        /// <returns></returns>
        public Task<ExecuteResult<bool>> ResetBitWithRetry(string regName, int retry = 3, int retryInterval = 100)
        {
            return Task.Factory.StartNew(() =>
            {
                var times = 0;
                // Runs on a task; each attempt calls ResetBit and the first success returns true.
                // After every failure it logs the attempt number and sleeps retryInterval,
                // including after the last try, so three failures with the defaults take at least
                // 300 ms. A retry of 0 or less returns failure without writing anything.
                while (times < retry)
                {
                    if (ResetBit(regName))
                    {
                        return new ExecuteResult<bool>(true);
                    }

                    times++;
                    ScadaExtersion.PrintTraceLine(
                        $"{GetType()}({Comm?.CommInfo}) 在复位{regName}时,第 {times} 次写入失败, {retryInterval}ms 后重试");
                    Thread.Sleep(retryInterval);
                }

                return new ExecuteResult<bool>(false)
                {
                    ErrorMessage = regName + " 复位连续3次执行失败"
                };
            });
        }

        public virtual ExecuteResult<bool> SetBit(string regName)
        {
            return WriteBit(regName, true);
        }

        public virtual Task<ExecuteResult<bool>> AsyncSetBit(string regName)
        {
            return Task.Factory.StartNew(() => WriteBit(regName, true));
        }

        /// <summary>
        /// 带重试的置位方法
        /// </summary>
        /// <param name="regName">寄存器</param>
        /// <param name="retry">重试次数</param>
        /// <param name="retryInterval">重试间隔,单位ms</param>
        /// <returns></returns>
        public Task<ExecuteResult<bool>> SetBitWithRetry(string regName, int retry = 3, int retryInterval = 100)
        {
            // Same loop as ResetBitWithRetry but around SetBit, so for a bit-in-word name each
            // attempt reads, changes and rewrites the whole word.
            return Task.Factory.StartNew(() =>
            {
                var times = 0;
                while (times < retry)
                {
                    if (SetBit(regName))
                    {
                        return new ExecuteResult<bool>(true);
                    }

                    times++;
                    ScadaExtersion.PrintTraceLine(
                        $"{GetType()}({Comm?.CommInfo}) 在置位{regName}时,第 {times} 次写入失败, {retryInterval}ms 后重试");
                    Thread.Sleep(retryInterval);
                }

                return new ExecuteResult<bool>(false)
                {
                    ErrorMessage = regName + " 置位连续3次执行失败"
                };
            });
        }

        /// <summary>
        /// 读指定长度的寄存器
        /// </summary>
        /// <param name="regName">起始寄存器</param>
        /// <param name="length">寄存器宽度</param>
        /// <returns></returns>
        public virtual Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            // Returns null here, so ReadReg on a driver that does not override this always reports
            // the null-data failure.
            return null;
        }

        /// <summary>
        /// 直接读设备中的寄存器
        /// </summary>
        /// <param name="regName"></param>
        /// <returns></returns>
        public ExecuteResult<int?> ReadReg(string regName)
        {
            // Reads one register with ReadNReg and picks it out by its exact name. The result
            // either carries that register's Value, or fails with a message. The message tells "no
            // data" apart from "data without this name", and in the second case lists the names
            // that came back.
            var res = ReadNReg(regName);
            if (res != null && res.ContainsKey(regName))
            {
                return res[regName].Value;
            }

            if (res == null || res.Count <= 0)
            {
                return new ExecuteResult<int?>()
                {
                    IsSucceed = false,
                    ErrorMessage = "读取时设备返回来的数据为null"
                };
            }
            else
            {
                var readRes = new ExecuteResult<int?>();
                readRes.IsSucceed = false;
                readRes.ErrorMessage = "读取" + regName + "时设备返回的数据中没有找到 " + regName +
                                       ",返回的寄存器是 " +
                                       string.Join(",", res.Keys);
                return readRes;
            }
        }

        /// <summary>
        /// 读多个寄存器
        /// </summary>
        /// <param name="regNames"></param>
        /// <returns></returns>
        public virtual Dictionary<string, RegInfo> ReadMulReg(params string[] regNames)
        {
            return null;
        }

        /// <summary>
        /// 批量写入多个寄存器的值
        ///
        /// Key ： 寄存器名
        /// Value ： 寄存器值
        /// </summary>
        /// <param name="values"></param>
        /// <param name="encoding">字符串的编码格式</param>
        /// <returns></returns>
        public virtual bool WriteMulReg(Dictionary<string, string> values, Encoding encoding = null)
        {
            encoding = encoding ?? Encoding.UTF8;
            var registers = new Dictionary<RegInfo, List<object>>();
            // Each key is resolved in order: ListenReg, then UserDefinedReg, then an annotation
            // stored under that name, then an annotation whose Variable equals it, and finally the
            // key upper-cased. The last three paths go through GetRegisters and take its first
            // register.
            foreach (var item in values)
            {
                if (!ListenReg.TryGetValue(item.Key, out var reg))
                {
                    if (!UserDefinedReg.TryGetValue(item.Key, out reg))
                    {
                        var varName = item.Key.ToUpper();
                        string regName;
                        if (RegAnnotations.TryGetValue(item.Key, out var varInfo))
                        {
                            regName = varInfo.RegName;
                        }
                        else
                        {
                            var fr = RegAnnotations.Values.FirstOrDefault(t => t.Variable == item.Key);
                            if (fr != null)
                            {
                                regName = fr.RegName;
                            }
                            else
                            {
                                regName = varName;
                            }
                        }

                        reg = GetRegisters(regName).FirstOrDefault().Value;
                    }
                }

                // In simulation the text is stored straight into the RegInfo and nothing is sent,
                // and the method returns true once all keys are stored.
                if (Simulated)
                {
                    reg.WriteReg(item.Value);
                }
                else
                {
                    // Otherwise the text is converted with the register's own encoding, and the
                    // lists go to the object[] overload keyed by RegName.
                    registers[reg] = GetWriteByte(reg, reg.GetEncoding(), item.Value);
                }
            }

            if (Simulated)
            {
                return true;
            }

            return WriteMulReg(registers.ToDictionary(t => t.Key.RegName, t => t.Value.ToArray()));
        }

        /// <summary>
        /// 写多个寄存器的值,尽量按寄存器区域顺序去写
        /// Key ： 寄存器名
        /// Value ： 寄存器值
        /// </summary>
        /// <param name="values"></param>
        /// <param name="encoding">字符串的编码格式</param>
        /// <returns></returns>
        public virtual bool WriteMulReg(Dictionary<string, object[]> values, Encoding encoding = null)
        {

            var registers = new Dictionary<RegInfo, object[]>();

            foreach (var item in values)
            {
                var varName = item.Key.ToUpper();
                // A key matches an annotation by Variable or by RegName; without a match, the
                // upper-cased key is used as the register name and the first register GetRegisters
                // yields for it is taken.
                string regName = RegAnnotations.Values.FirstOrDefault(t => t.Variable == item.Key || t.RegName == item.Key)
                      ?.RegName ?? varName;

                var reg = GetRegisters(regName).FirstOrDefault().Value;

                //当单个寄存器长度大于1时会报错
                registers[reg] = item.Value;
            }

            registers = registers.OrderBy(t => t.Key.Address).ToDictionary(t => t.Key, t => t.Value);

            var registerByteList = new Dictionary<RegInfo, List<int>>();
            foreach (var item in registers)
            {
                registerByteList[item.Key] = GetWriteByte(item.Key, encoding ?? item.Key.Comment?.GetEncoding() ?? Encoding.UTF8, item.Value);
            }

            // 对寄存器进行预打包处理；
            foreach (var areaGroup in registerByteList.GroupBy(t => t.Key.RegArea.AreaName))
            {
                // Within one area and in address order, a block whose address equals the current
                // block's address plus its value count is appended to the current block and
                // removed from the dictionary, and the current block keeps growing. For example,
                // D100 with 2 values, D102 with 1 and D103 with 1 become one 4-value write at
                // D100, while D100 with 2 and D105 stay two writes.
                var arr = areaGroup.Select(t => t).OrderBy(t => t.Key.Address).ToList();
                if (arr.Count == 1)
                {
                    registerByteList[arr[0].Key] = arr[0].Value;
                }

                if (arr.Count > 1)
                {
                    var currItem = arr[0];
                    for (int i = 1; i < arr.Count; i++)
                    {
                        var nextItem = arr[i];
                        // AddRange changes the list that registerByteList still holds for the
                        // current register, so the merged data is what gets written below.
                        if (currItem.Key.Address + currItem.Value.Count == nextItem.Key.Address)
                        {
                            currItem.Value.AddRange(nextItem.Value);
                            registerByteList.Remove(nextItem.Key);
                        }
                        else
                        {
                            currItem = arr[i];
                        }
                    }
                }
            }

            // Every remaining block is written even after an earlier one fails; the result is true
            // only if all writes succeed.
            var writeRes = true;
            foreach (var item in registerByteList)
            {
                var r = WriteReg(item.Key.RegName, item.Value.ToArray());
                if (!r.IsSucceed || r.ReturnValue == false)
                {
                    writeRes = false;
                }
            }

            return writeRes;
        }

        #endregion 单个寄存器读写

        #region 封装的方法

        protected virtual ExecuteResult<bool> WriteBit(string regName, bool value)
        {
            // For areas whose AddressType is MixHex, a name such as D0.12 addresses one bit inside
            // a word register, so the word is read, changed and written back.
            var regArea = GetRegArea(regName);
            if (regArea.AddressType == AddressType.MixHex)
            {
                //三菱：D0.12
                //欧姆龙：D0.4 M10.11 C10.3

                //这种数据类型每16个表示一个寄存器。
                //例如，当指定了D0.16时，表示将D1的指定位作为位数据来控制。
                //下表记载了各地址的对应情况。
                //地址 对应的位
                //D0.0~D0.15 D0的bit0~bit15

                var range = MitsubishiExtersions.DataRegBitRangeParse(regName, regArea.ParentRegArea.AddressType);
                // The pattern removes a dot and the hex digits after it, so D0.12 and D0.C both
                // become D0.
                var regname = Regex.Replace(regName, @"\.[A-Fa-f0-9]{1,}", "");
                var res = (int?)ReadReg(regname);
                // A failed read returns false without writing anything.
                if (res.HasValue == false)
                {
                    return false;
                }

                // Bit index is range.Min % 16, so a Min of 12 selects bit 12 and a Min of 18
                // selects bit 2; only that bit of the value just read is set or cleared.
                var regValue = value
                            ? BitHelper.SetBit(res.Value, range.Min % 16)
                            : BitHelper.ReSetBit(res.Value, range.Min % 16);
                return WriteReg(regname, regValue);
            }
            // Other areas write 1 or 0 directly to the named register.
            return WriteReg(regName, value ? 1 : 0);
        }

        /// <summary>
        /// 获取当前的运行状态
        /// </summary>
        public RunState RunState { get; protected set; }

        #endregion 封装的方法

        #region 通讯参数

        /// <summary>
        /// 周期扫描时间
        /// </summary>
        private int _ScanPeriod;
        public int ScanPeriod
        {
            get => _ScanPeriod;
            protected set
            {
                if (value != _ScanPeriod)
                {
                    _ScanPeriod = value;
                    OnPropertyChanged(nameof(ScanPeriod));
                }
            }
        }

        /// <summary>
        /// 轮询速率,指完成一次扫描需要用的时间（ms）
        /// </summary>
        private int _PollRate;
        public int PollRate
        {
            get => _PollRate;
            protected set
            {
                if (value != _PollRate)
                {
                    _PollRate = value;
                    // Values below 5 are stored as 10, so 0 or 3 become 10 while 5 stays 5. The
                    // comparison with the old value comes first, so PropertyChanged can fire even
                    // when the stored value ends up the same.
                    if (_PollRate < 5)
                    {
                        _PollRate = 10;
                    }
                    OnPropertyChanged(nameof(PollRate));
                }
            }
        }

        #endregion 通讯参数

        #region 寄存器名解析

        /// <summary>
        /// 设置寄存器注解
        /// </summary>
        /// <param name="regAnnotations"></param>
        public virtual void SetRegAnnotation(IEnumerable<RegAnnotation> regAnnotations)
        {
            if (regAnnotations != null)
            {
                // Annotations are stored by RegName, a later one replacing an earlier one, and
                // entries without a RegName are skipped. A listened register with that name gets
                // the annotation as its Comment at once.
                foreach (var item in regAnnotations)
                {
                    if (!string.IsNullOrEmpty(item.RegName))
                    {
                        RegAnnotations[item.RegName] = item;
                        if (ListenReg.TryGetValue(item.RegName, out var reg))
                        {
                            reg.Comment = item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 寄存器分割
        /// </summary>
        /// <param name="regNames"></param>
        /// <returns></returns>
        protected string[] RegGroupSplit(string regNames)
        {
            // Runs of commas, vertical bars, semicolons or their full-width forms collapse to one
            // ';', outer separators are trimmed, and the text is split. For example, "D0,,D5；D9;"
            // gives D0, D5 and D9.
            return Regex.Split(Regex.Replace(regNames, @"[,|，|;|；]{1,}", ";").Trim(';'), ";");
        }

        #endregion 寄存器名解析

        #region Debug

        protected void PrintDebug(string msg)
        {
        }

        #endregion Debug

        #region 文件IO操作

        public RegInfo this[string key]
        {
            get
            {
                // Lookup order is ListenReg, then UserDefinedReg, then SystemReg, so a listened
                // register hides a user-defined one with the same key; unknown keys give null
                // instead of throwing.
                if (ListenReg.TryGetValue(key, out var reg))
                {
                    return reg;
                }
                if (UserDefinedReg.TryGetValue(key, out reg))
                {
                    return reg;
                }
                if (SystemReg.TryGetValue(key, out reg))
                {
                    return reg;
                }
                return null;
            }
        }

        #endregion 文件IO操作

        #region 重发方法

        /// <summary>
        ///     写入参数,需要有回复信息的
        /// </summary>
        /// <returns></returns>
        public Task<ExecuteResult<bool>> WriteRegWithRetry(string regName, int[] @params, int retry = 3,
            int retryInterval = 100)
        {
            return Task.Factory.StartNew(() =>
            {
                // Same retry loop as SetBitWithRetry but around WriteReg with the given values;
                // the failure result carries no message.
                var times = 0;
                while (times < retry)
                {
                    if (WriteReg(regName, @params))
                    {
                        return new ExecuteResult<bool>(true);
                    }

                    times++;
                    ScadaExtersion.PrintTraceLine(
                        $"{GetType()}({Comm?.CommInfo}),在写入{regName}时, 第 {times} 次写入失败, {retryInterval}ms 后重试");
                    Thread.Sleep(retryInterval);
                }

                return new ExecuteResult<bool>(false);
            });
        }

        /// <summary>
        /// 异步写入
        /// </summary>
        /// <param name="regName"></param>
        /// <param name="params"></param>
        /// <returns></returns>
        public Task<ExecuteResult<bool>> AsyncWriteReg(string regName, params int[] @params)
        {
            return Task.Factory.StartNew(() => WriteReg(regName, @params));
        }

        #endregion 重发方法

        #region 写寄存器

        /// <summary>
        /// 直接向设备中写入寄存器的方法
        /// </summary>
        /// <returns></returns>
        public abstract ExecuteResult<bool> WriteReg(string regName, params int[] @params);

        /// <summary>
        /// 向寄存器写入对象（字符串等）
        /// </summary>
        /// <param name="regName">寄存器</param>
        /// <param name="encoding">字符串的编码格式</param>
        /// <param name="objs">写入的对象</param>
        /// <returns></returns>
        public virtual ExecuteResult<bool> WriteObject(string regName, Encoding encoding, params object[] objs)
        {
            // The range is expanded first; a name that yields no registers returns a failed result
            // instead of writing.
            var regs = GetRegisters(regName);
            if (regs.Count > 0)
            {
                var firstReg = regs.FirstOrDefault();
                // Bit areas are rejected with an exception rather than a failed result.
                if (firstReg.Value.RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    throw new Exception(regName + " 是位寄存器不支持字符串写入");
                }

                // The objects are encoded for the first register of the range, and the whole
                // sequence is written starting at regName.
                var bytes = GetWriteByte(regs.FirstOrDefault().Value, encoding, objs);
                return WriteReg(regName, bytes.ToArray());
            }

            return new ExecuteResult<bool>
            {
                IsSucceed = false,
                ErrorMessage = regName + " 寄存器地址格式不正确"
            };
        }

        /// <summary>
        /// 获取写入的数据
        /// </summary>
        /// <param name="firstReg">起始寄存器</param>
        /// <param name="encoding">字符串的编码格式</param>
        /// <param name="objs">写入的对象</param>
        /// <returns></returns>
        public virtual List<int> GetWriteByte(RegInfo firstReg, Encoding encoding, object[] objs)
        {
            // Empty here; WriteObject and the object[] WriteMulReg overload rely on an override to
            // turn values into register data.
            return new List<int>();
        }

        /// <summary>
        /// 获取写入的数据
        /// </summary>
        /// <param name="reg">寄存器</param>
        /// <param name="encoding">字符串的编码格式</param>
        /// <param name="value">写入的值</param>
        /// <returns></returns>
        public virtual List<object> GetWriteByte(RegInfo reg, Encoding encoding, string value)
        {
            // Empty here; the string-based WriteMulReg relies on an override to turn text into
            // register values.
            return new List<object>();
        }

        private Dictionary<string, RegInfo> _systemReg;
        private RegInfo connectStateReg;
        private RegInfo scanPeriodReg;
        private RegInfo deviceIdReg;
        private RegInfo barcodeReg;
        private RegInfo _100msPlusReg;
        private RegInfo _1sPlusReg;
        private RegInfo _1minPlusReg;
        private RegInfo lastScanTimeReg;
        /// <summary>
        /// Bit-type system tags use SystemBitArea and the rest use the DoubleWord area; both areas
        /// carry the name Sys.
        /// </summary>
        private RegArea SystemBitArea { get; set; } = new RegArea() { AreaName = "Sys", RegDataType = RegDataType.Bit };
        private RegArea SystemWordArea { get; set; } = new RegArea() { AreaName = "Sys", RegDataType = RegDataType.DoubleWord };

        /// <summary>
        /// 系统寄存器初始化
        /// </summary>
        private void SystemRegInit()
        {
            // Each system tag points back at this device as Protocol, is marked RegKind.System and
            // carries a read-only annotation whose Variable is its own tag name. The three pulse
            // tags start at 0, so their first tick flips them to 1.
            connectStateReg = new RegInfo()
            {
                RegName = SystemTag_ConnectState,
                Protocol = this,
                RegArea = SystemBitArea,
                RegKind = RegKind.System,
                Comment = new RegAnnotation()
                {
                    Variable = SystemTag_ConnectState,
                    Annotation = "连接状态,0:Unknow,1:Connected,2:UnConnected",
                    IsReadOnly = true,
                },
            };

            scanPeriodReg = new RegInfo()
            {
                RegName = SystemTag_ScanPeriod,
                Protocol = this,
                RegKind = RegKind.System,
                RegArea = SystemWordArea,
                Comment = new RegAnnotation()
                {
                    Variable = SystemTag_ScanPeriod,
                    Annotation = "扫描周期(ms)",
                    IsReadOnly = true,
                },
            };

            deviceIdReg = new RegInfo()
            {
                RegName = SystemTag_DeviceId,
                Protocol = this,
                RegKind = RegKind.System,
                RegArea = SystemWordArea,
                Comment = new RegAnnotation()
                {
                    Variable = SystemTag_DeviceId,
                    Annotation = "设备ID",
                    IsReadOnly = true
                }
            };

            barcodeReg = new RegInfo()
            {
                RegName = SystemTag_Barcode,
                Protocol = this,
                RegKind = RegKind.System,
                RegArea = SystemWordArea,
                Comment = new RegAnnotation()
                {
                    Variable = SystemTag_Barcode,
                    Annotation = "条码",
                    IsReadOnly = true
                }
            };

            _100msPlusReg = new RegInfo()
            {
                RegName = SystemTag_100msPlus,
                Protocol = this,
                RegKind = RegKind.System,
                RegArea = SystemBitArea,
                Value = 0,
                Comment = new RegAnnotation()
                {
                    Variable = SystemTag_100msPlus,
                    Annotation = "100ms脉冲",
                    IsReadOnly = true
                }
            };

            _1sPlusReg = new RegInfo()
            {
                RegName = SystemTag_1sPlus,
                Protocol = this,
                RegKind = RegKind.System,
                RegArea = SystemBitArea,
                Value = 0,
                Comment = new RegAnnotation()
                {
                    Variable = SystemTag_1sPlus,
                    Annotation = "1s钟脉冲",
                    IsReadOnly = true
                }
            };

            _1minPlusReg = new RegInfo()
            {
                RegName = SystemTag_1minPlus,
                Protocol = this,
                RegKind = RegKind.System,
                RegArea = SystemBitArea,
                Value = 0,
                Comment = new RegAnnotation()
                {
                    Variable = SystemTag_1minPlus,
                    Annotation = "1分钟脉冲",
                    IsReadOnly = true
                }
            };

            lastScanTimeReg = new RegInfo
            {
                RegName = SystemTag_LastScanTime,
                Protocol = this,
                RegKind = RegKind.System,
                RegArea = SystemWordArea,
                Comment = new RegAnnotation()
                {
                    ViewType = RegViewType.String,
                    Variable = SystemTag_LastScanTime,
                    Annotation = "最后扫描时间",
                    IsReadOnly = true
                }
            };

            // SystemReg is keyed by the same constants, which is how the scan loop and the
            // ConnectState setter reach these entries by name.
            _systemReg = new Dictionary<string, RegInfo>
            {
                { SystemTag_ConnectState, connectStateReg },
                { SystemTag_ScanPeriod, scanPeriodReg },
                { SystemTag_DeviceId, deviceIdReg },
                { SystemTag_Barcode, barcodeReg },
                { SystemTag_100msPlus, _100msPlusReg },
                { SystemTag_1sPlus, _1sPlusReg },
                { SystemTag_1minPlus, _1minPlusReg },
                { SystemTag_LastScanTime, lastScanTimeReg }
            };
        }

        /// <summary>
        /// 获取变量的所在的寄存器区域【bit,word】
        /// </summary>
        /// <param name="regName"></param>
        /// <returns></returns>
        public virtual RegArea GetRegArea(string regName)
        {
            // Returns null here; WriteBit and GetRegistersByRangeName read properties of the area
            // this returns.
            return null;
        }

        #endregion 获取寄存器信息

        #region 解析参数

        /// <summary>
        /// 获取寄存器范围内的所有寄存器,多个范围用逗号或分号分割
        /// </summary>
        /// <param name="regNameRange"></param>
        /// <returns></returns>
        public virtual Dictionary<string, RegInfo> GetRegisters(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange))
            {
                return new Dictionary<string, RegInfo>();
            }

            // Null or empty input gives a new empty dictionary that is not cached; otherwise the
            // cache is tried before any parsing.
            if (RegPackageBuffer.TryGetValue(regNameRange, out var buffered))
            {
                return buffered;
            }

            var regs = new Dictionary<string, RegInfo>();
            // On a cache miss each separated range is trimmed and expanded. The first register
            // seen for a name wins, and the merged result is cached under the original string.
            // Callers get the cached instance, so changing it changes what later calls with the
            // same string return.
            foreach (var rangeName in RegGroupSplit(regNameRange).Select(t => t?.Trim()))
            {
                foreach (var item in GetRegistersByRangeName(rangeName))
                {
                    if (!regs.ContainsKey(item.Key))
                    {
                        regs.Add(item.Key, item.Value);
                    }
                }
            }

            RegPackageBuffer.TryAdd(regNameRange, regs);
            return regs;
        }

        /// <summary>
        /// 格式化寄存器名
        /// </summary>
        /// <param name="regArea"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        protected virtual string RegNameFormat(RegArea regArea, int address)
        {
            return TagExtersion.IntToAddr(address, regArea);
        }

        /// <summary>
        /// 获取单个寄存器范围内的所有寄存器
        /// </summary>
        /// <param name="regNameRange"></param>
        /// <returns></returns>
        internal virtual Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange))
            {
                return new Dictionary<string, RegInfo>();
            }

            var regs = new Dictionary<string, RegInfo>();
            var regArea = GetRegArea(AreaParse(regNameRange.ToUpper()));
            var range = GetRegRange(regNameRange, regArea.AddressType);
            // The area comes from the upper-cased name, and the range is parsed with that area's
            // address type. One RegInfo is then made per address from Min to Max inclusive: Min 10
            // and Max 12 give registers at 10, 11 and 12, while Max below Min gives none.
            for (int i = 0; i < range.Max - range.Min + 1; i++)
            {
                var regName = RegNameFormat(regArea, range.Min + i);
                regs.Add(regName, new RegInfo(this, regName, regArea, range.Min + i));
            }

            return regs;
        }

        /// <summary>
        /// 解析寄存器范围
        /// </summary>
        /// <param name="regNameRange"></param>
        /// <param name="addressType"></param>
        /// <returns></returns>
        internal virtual RegRange GetRegRange(string regNameRange, AddressType addressType = AddressType.DEC)
        {
            return TagExtersion.RangeParse(regNameRange, addressType);
        }

        /// <summary>
        /// 解析寄存器区域名
        /// </summary>
        /// <param name="regNameRange"></param>
        /// <returns></returns>
        internal virtual string AreaParse(string regNameRange)
        {
            return TagExtersion.AreaParse(regNameRange.Trim());
        }

        #endregion 解析参数

        public string DeviceGroupName { get; set; }

        public void HotLoadConfig(List<string> regNames)
        {
            // Re-runs OnBeforeScan with the new names while the scan thread keeps going; any
            // repacking follows only from what OnBeforeScan sets, such as PackageIsChanged.
            OnBeforeScan(regNames);
        }

        public void HotLoadConfig(string regNames)
        {
            HotLoadConfig(regNames.SplitRegNames());
        }

        /// <summary>
        /// 更新通讯
        /// </summary>
        /// <param name="comm"></param>
        public void UpdateComm(IComm comm)
        {
            // Only the reference is replaced; the scan loop and later calls use the new object
            // from their next access.
            Comm = comm;
        }

        /// <summary>
        /// 更新轮询速率
        /// </summary>
        /// <param name="pollRate"></param>
        public void UpdatePollRate(int pollRate)
        {
            // Goes through the PollRate setter, so the below-5 rule applies, and the scan loop
            // uses the new value in its next wait.
            PollRate = pollRate;
        }
    }
}
