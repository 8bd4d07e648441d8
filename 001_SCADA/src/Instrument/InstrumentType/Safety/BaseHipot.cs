using SCADA.Comm;

namespace SCADA.Instrument.InstrumentType.Safety
{
    /// <summary>
    /// 耐压基础设备
    /// </summary>
    public abstract class BaseHipot : InstrumentResponsePara
    {
        public BaseHipot(BaseInstrument instrument) : base(instrument)
        {
        }

        /// <summary>
        /// HipoT 类型
        /// </summary>
        public HipotTypes HipotType { get; set; }

        /// <summary>
        /// 电压
        /// 单位(V)
        /// </summary>
        public double Voltage { get; set; }
        /// <summary>
        /// 电流
        /// 单位(mA)
        /// </summary>
        public double Current { get; set; }

        /// <summary>
        /// 电流上限
        /// 单位(mA)
        /// </summary>
        public double UpperCurrent { get; set; }

        /// <summary>
        /// 电流下限
        /// 单位(mA)
        /// </summary>
        public double LowCurrent { get; set; }

        /// <summary>
        /// 升压时间
        /// </summary>
        public double RaiseTime { get; set; }

        /// <summary>
        /// 降压时间
        /// </summary>
        public double FallTime { get; set; }

        /// <summary>
        /// 电弧电流
        /// </summary>
        public double ARCCurrent { get; set; }
    }
}
