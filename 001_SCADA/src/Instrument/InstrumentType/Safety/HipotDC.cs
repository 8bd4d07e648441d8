using SCADA.Comm;

namespace SCADA.Instrument.InstrumentType.Safety
{
    /// <summary>
    /// Hipot DC
    /// </summary>
    public class HipotDC : BaseHipot
    {
        public HipotDC(BaseInstrument instrument) : base(instrument)
        {
            HipotType = HipotTypes.DC;
        }

        /// <summary>
        /// 等待时间
        /// 单位(s)
        /// </summary>
        public double WaitTime { get; set; }
    }
}
