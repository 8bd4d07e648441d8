namespace SCADA.Instrument
{
    /// <summary>
    /// 测量结果
    /// </summary>
    public enum MeasureResult
    {
        /// <summary>
        /// 未判断
        /// </summary>
        None,
        OK,
        NG
    }
}
