/*
 * Base for values decoded from an instrument. It carries the owning instrument, the test time, the
 * measure result and an error message that is echoed to debug output when set.
 */
namespace SCADA.Instrument
{
    /// <summary>
    /// 返回的参数
    /// </summary>
    public abstract class InstrumentResponsePara : BaseNotifyPropertyChanged
    {
        public BaseInstrument Instrument { get; set; }

        public InstrumentResponsePara(BaseInstrument instrument)
        {
            Instrument = instrument;
        }
        /// <summary>
        /// 测试用时
        /// </summary>
        public double TestTime { get; set; }
        /// <summary>
        /// 测试结果
        /// </summary>
        public MeasureResult Resutl { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg
        {
            get => _errorMsg;
            set
            {
                _errorMsg = value;
                // Instrument and its Comm must both be non-null whenever ErrorMsg is assigned, or
                // building this debug line throws.
                ScadaExtersion.PrintDebugLine($"[{Instrument}({GetType()})({Instrument.Comm.CommInfo})] {_errorMsg}");
            }
        }

        private string _errorMsg;
    }
}
