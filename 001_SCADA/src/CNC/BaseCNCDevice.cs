/*
 * Describes a CNC machine as a virtual device by registering a fixed set of named monitoring
 * registers, each with a display type and a Chinese annotation. The registers cover identity,
 * program, mode, status, alarms, feed and spindle values, time counters, part counts and tool
 * number. Each name constant is used both as the ListenReg key and as RegName, so a derived device
 * and any reader of ListenReg refer to a register through one string. The constructor stores the
 * communication channel first and then fills ListenReg, and register writes are refused at this
 * level.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SCADA.Comm;
using SCADA.Drive;

namespace SCADA.CNC
{
    /// <summary>
    /// Abstract, so only a derived controller class can be created; it fills the inherited
    /// ListenReg and Comm with CNC-specific content and answers WriteReg.
    /// </summary>
    public abstract class BaseCNCDevice : VirtualDevice
    {
        #region 声明监听寄存器参数名

        /// <summary>
        /// 序列号
        /// </summary>
        internal const string SeriesNo = "SeriesNo";
        /// <summary>
        /// 主程序名称
        /// </summary>
        internal const string MainProgram = "MainProgram";

        /// <summary>
        /// 轴数
        /// </summary>
        internal const string Axes = "Axes";

        /// <summary>
        /// 进给倍率
        /// </summary>
        internal const string ActFeedRate = "ActFeedRate";

        /// <summary>
        /// 最大轴数
        /// </summary>
        internal const string MaxAxes = "MaxAxes";

        /// <summary>
        /// 系列
        /// </summary>
        internal const string Series = "Series";

        /// <summary>
        /// 版本
        /// </summary>
        internal const string Version = "Version";

        /// <summary>
        /// 机床类型
        /// </summary>
        internal const string CncType = "CncType";

        /// <summary>
        /// 当前NC程序
        /// </summary>
        internal const string CurrentProgram = "CurrentProgram";
        /// <summary>
        ///  运行模式
        /// </summary>
        internal const string CurrentRunMode = "CurrentRunMode";

        /// <summary>
        ///  运行状态
        /// </summary>
        internal const string Status = "Status";

        /// <summary>
        ///  报警
        /// </summary>
        internal const string Alarm = "Alarm";

        /// <summary>
        ///  急停
        /// </summary>
        internal const string Emergency = "Emergency";

        /// <summary>
        ///  预设进给值
        /// </summary>
        internal const string OvFeedRate = "OvFeedRate";

        /// <summary>
        /// 预设主轴转速
        /// </summary>
        internal const string OvSpindleSpeed = "OvSpindleSpeed";

        /// <summary>
        ///  实际主轴转速
        /// </summary>
        internal const string ActSpindleSpeed = "ActSpindleSpeed";
        /// <summary>
        /// 通电时间
        /// </summary>
        internal const string PowerOnTime = "PowerOnTime";
        /// <summary>
        ///  切削时间
        /// </summary>
        internal const string AccumulateCuttingTime = "AccumulateCuttingTime";

        /// <summary>
        ///  Cycle time
        /// </summary>
        internal const string CuttingTimePerCycle = "CuttingTimePerCycle";

        /// <summary>
        ///  加工时间
        /// </summary>
        internal const string WorkTime = "WorkTime";

        /// <summary>
        ///  完成数量
        /// </summary>
        internal const string PartCount = "PartCount";

        /// <summary>
        ///  需求数量
        /// </summary>
        internal const string RequirePartCount = "RequirePartCount";

        /// <summary>
        ///  累计数量
        /// </summary>
        internal const string TotalpartCount = "TotalpartCount";
        /// <summary>
        ///  报警内容
        /// </summary>
        internal const string AlarmMessage = "AlarmMessage";

        /// <summary>
        /// 刀号
        /// </summary>
        internal const string ToolNumber = "ToolNumber";
        #endregion

        #region 构造方法

        /// <summary>
        /// 初始化标准数控机床设备
        /// </summary>
        /// <param name="comm">通讯接口</param>
        protected BaseCNCDevice(IComm comm)
        {
            // The channel is stored before any register is added, so Comm and the full register
            // list are both in place by the time a derived constructor body runs.
            Comm = comm;

            // The same constant serves as key and as RegName, so a lookup by key and the name
            // carried inside the RegInfo always match; a new register needs a new constant, a name
            // not used before, and this same pattern.
            ListenReg.Add(SeriesNo, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Unit = "",
                    Annotation = "序列号"
                },
                RegName = SeriesNo
            });
             
            // Identity registers such as SeriesNo, Series, CncType and Version use the String view
            // type, so their values are shown as text rather than numbers.
            ListenReg.Add(Series, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Unit = "",
                    Annotation = "系列"
                },
                RegName = Series
            });
            // Axes uses the Default view type while MaxAxes below uses Int32, so the current and
            // maximum axis counts are not declared with the same display type.
            ListenReg.Add(Axes, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Default,
                    Unit = "",
                    Annotation = "当前控制轴数"
                },
                RegName = Axes
            });
            ListenReg.Add(CncType, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Unit = "",
                    Annotation = "机床类型"
                },
                RegName = CncType
            });
            ListenReg.Add(MaxAxes, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Int32,
                    Unit = "",
                    Annotation = "最大轴数"
                },
                RegName = MaxAxes
            });

            ListenReg.Add(Version, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Unit = "",
                    Annotation = "NC版本"
                },
                RegName = Version
            });

            // Run mode, current program and running status are all declared String, so the monitor
            // presents them as text and not as numeric codes.
            ListenReg.Add(CurrentRunMode, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Unit = "",
                    Annotation = "当前模式"
                },
                RegName = CurrentRunMode
            });

            ListenReg.Add(CurrentProgram, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Unit = "",
                    Annotation = "当前程序名称"
                },
                RegName = CurrentProgram
            });

            ListenReg.Add(Status, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Unit = "",
                    Annotation = "运行状态"
                },
                RegName = Status
            });

            // Alarm is a separate register from AlarmMessage further down; both are String, one
            // for the alarm state and one for its text.
            ListenReg.Add(Alarm, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Unit = "",
                    Annotation = "报警"
                },
                RegName = Alarm
            });

            // Emergency uses the Default view type, and its annotation defines three codes: 0
            // normal, 1 emergency stop, 2 reset; no meaning is given here for any other value.
            ListenReg.Add(Emergency, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Default,
                    Unit = "",
                    Annotation = "急停状态 0:正常 1:急停 2:复位"
                },
                RegName = Emergency
            });

            // Preset feed, preset spindle speed and actual feed rate are declared Float, while
            // actual spindle speed below is declared Int32.
            ListenReg.Add(OvFeedRate, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Float,
                    Unit = "",
                    Annotation = "预设进给率"
                },
                RegName = OvFeedRate
            });

            ListenReg.Add(OvSpindleSpeed, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Float,
                    Unit = "",
                    Annotation = "预设主轴转速"
                },
                RegName = OvSpindleSpeed
            });

            ListenReg.Add(ActFeedRate, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Float,
                    Unit = "",
                    Annotation = "实际进给率"
                },
                RegName = ActFeedRate
            });

            // Actual spindle speed is the one speed register declared Int32 rather than Float,
            // unlike its preset counterpart.
            ListenReg.Add(ActSpindleSpeed, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Int32,
                    Unit = "",
                    Annotation = "实际主轴转速"
                },
                RegName = ActSpindleSpeed
            });

            // The time registers from here through WorkTime are all Int32, and Unit stays empty,
            // so "seconds" appears only inside the annotation text.
            ListenReg.Add(PowerOnTime, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Int32,
                    Unit = "",
                    Annotation = "开机时间(秒)"
                },
                RegName = PowerOnTime
            });

            ListenReg.Add(AccumulateCuttingTime, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Int32,
                    Unit = "",
                    Annotation = "切削时间(秒)"
                },
                RegName = AccumulateCuttingTime
            });

            ListenReg.Add(CuttingTimePerCycle, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Int32,
                    Unit = "",
                    Annotation = "Cycle time(秒)"
                },
                RegName = CuttingTimePerCycle
            });

            ListenReg.Add(WorkTime, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Int32,
                    Unit = "",
                    Annotation = "加工时间(秒)"
                },
                RegName = WorkTime
            });

            // Finished, required and total part counts are three separate Int32 registers; nothing
            // in this class links or checks one against another.
            ListenReg.Add(PartCount, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Int32,
                    Unit = "",
                    Annotation = "工件数"
                },
                RegName = PartCount
            });

            ListenReg.Add(RequirePartCount, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Int32,
                    Unit = "",
                    Annotation = "需求工件数"
                },
                RegName = RequirePartCount
            });

            ListenReg.Add(TotalpartCount, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.Int32,
                    Unit = "",
                    Annotation = "总工件数"
                },
                RegName = TotalpartCount
            });

            // AlarmMessage carries the alarm text, kept apart from the Alarm register added
            // earlier.
            ListenReg.Add(AlarmMessage, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String,
                    Unit = "",
                    Annotation = "报警内容"
                },
                RegName = AlarmMessage
            });
            // ToolNumber is the last register added and is declared String, so the tool identifier
            // is shown as text.
            ListenReg.Add(ToolNumber, new RegInfo()
            {
                Comment = new RegAnnotation
                {
                    ViewType = RegViewType.String, 
                    Unit = "",
                    Annotation = "当前刀号"
                },
                RegName = ToolNumber
            });

        }
        #endregion
     
        /// <summary>
        /// Every write is answered with false, whatever regName and params are, through an implicit
        /// conversion from bool to ExecuteResult&lt;bool&gt;; a derived device has to override
        /// WriteReg for writes to succeed.
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params) => false;
    }

}
