/*
 * Safety-tester result that adds three things to the SafetyResult readings: which hipot test ran,
 * the leakage current and the insulation resistance.
 */
using SCADA.Comm;

namespace SCADA.Instrument.InstrumentType.Safety
{
    public class HiPortResutl : SafetyResult
    {
        public HiPortResutl(BaseInstrument instrument) : base(instrument)
        {
        }

        /// <summary>
        /// Hi 测试项目
        /// </summary>
        public HipotTypes HipotType { get; set; }

        /// <summary>
        /// 漏电流
        /// </summary>
        public double LeakageCurrent { get; set; }

        /// <summary>
        /// 绝缘电阻
        /// </summary>
        public double InsulationResistance { get; set; }
    }
}
