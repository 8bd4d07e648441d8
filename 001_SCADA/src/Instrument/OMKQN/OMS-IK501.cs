/*
 * Response types for two measuring instruments. YG110AResultResponse carries a single integer
 * CoilNumber as its test data. YG211SResultResponse carries its waveform as a list of integer
 * Points. Both otherwise rely on the base response fields.
 */
using SCADA.Comm;
using System.Collections.Generic;
using System.Drawing;

namespace SCADA.Instrument.OMKQN
{
    /// <summary>
    /// YG110A 振摆测量仪
    /// </summary>
    public class YG110AResultResponse : InstrumentResponsePara
    {
        public YG110AResultResponse(BaseInstrument instrument) : base(instrument)
        {
        }

        /// <summary>
        /// 测试数据
        /// </summary>
        public int CoilNumber { get; set; }
    }
    /// <summary>
    /// 垂直度检查仪 YG211S
    /// </summary>
    public class YG211SResultResponse : InstrumentResponsePara
    {
        public YG211SResultResponse(BaseInstrument instrument) : base(instrument)
        {
        }
        /// <summary>
        /// 波形数据
        /// </summary>
        public List<Point> Wave { get; set; }
    }
}
