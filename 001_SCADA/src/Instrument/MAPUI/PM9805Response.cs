/*
 * Result type for PM9805 reads, holding only the base response fields and the owning instrument.
 */
using SCADA.Comm;
using SCADA.Instrument.InstrumentType.Power;

namespace SCADA.Instrument.MAPUI
{
    /// <summary>
    /// PM9805功率因数计返回的结果
    /// </summary>
    public class PM9805Response : InstrumentResponsePara
    {
        public PM9805Response(BaseInstrument instrument) : base(instrument)
        {
            Instrument = instrument;
        }
    }
}
