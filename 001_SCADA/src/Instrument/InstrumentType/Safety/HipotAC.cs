using SCADA.Comm;

namespace SCADA.Instrument.InstrumentType.Safety
{
    /// <summary>
    /// hipot AC测试项
    /// </summary>
    public class HipotAC : BaseHipot
    {
        public HipotAC(BaseInstrument instrument) : base(instrument)
        {
            HipotType = HipotTypes.AC;
        }

        /// <summary>
        /// 频率
        /// 单位(Hz)
        /// </summary>
        public double Frequence { get; set; }
    }
}
