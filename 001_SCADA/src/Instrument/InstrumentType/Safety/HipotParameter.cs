using SCADA.Comm;

namespace SCADA.Instrument.InstrumentType.Safety
{
    /// <summary>
    /// Hipot 参数
    /// </summary>
    public class HipotParameter : InstrumentResponsePara
    {
        public HipotParameter(BaseInstrument instrument) : base(instrument)
        {
        }

        /// <summary>
        /// Hipot AC 参数
        /// </summary>
        public HipotAC HipotAC { get; set; }

        /// <summary>
        /// Hipot DC 参数
        /// </summary>
        public HipotDC HipotDC { get; set; }

        /// <summary>
        /// Hipot IR 参数
        /// </summary>
        public HipotIR HipotIR { get; set; }
    }
}
