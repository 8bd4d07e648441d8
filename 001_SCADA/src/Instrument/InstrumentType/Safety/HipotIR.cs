using SCADA.Comm;

namespace SCADA.Instrument.InstrumentType.Safety
{
    /// <summary>
    /// Hipot IR
    /// </summary>
    public class HipotIR: BaseHipot
    {
        public HipotIR(BaseInstrument instrument) : base(instrument)
        {
            HipotType = HipotTypes.IR;
        }

        /// <summary>
        /// 电阻上限
        /// 单位(Ω)
        /// </summary>
        public double UpperResistance { get; set; }

        /// <summary>
        /// 电阻下限
        /// 单位(Ω)
        /// </summary>
        public double LowerResistance { get; set; }
    }
}
