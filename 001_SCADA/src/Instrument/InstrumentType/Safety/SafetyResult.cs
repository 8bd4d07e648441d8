namespace SCADA.Instrument.InstrumentType.Safety
{
    /// <summary>
    /// 安规仪器的结果
    /// </summary>
    public class SafetyResult : InstrumentResponsePara
    {
        public SafetyResult(BaseInstrument instrument) : base(instrument)
        {
        }

        /// <summary>
        /// 直流电压
        /// </summary>
        public double DCVoltage { get; set; }

        /// <summary>
        /// 直流电流
        /// </summary>
        public double DCCurrent { get; set; }

        /// <summary>
        /// 功率
        /// </summary>
        public double Power { get; set; }

        /// <summary>
        /// 频率
        /// </summary>
        public double Frequence { get; set; }

        /// <summary>
        /// 功率因数
        /// </summary>
        public double PowerFactor { get; set; }

        /// <summary>
        /// 相位
        /// </summary>
        public double Phase { get; set; }

    }
}
