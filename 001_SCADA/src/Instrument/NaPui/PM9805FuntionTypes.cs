namespace SCADA.Instrument.NaPui
{
    /// <summary>
    /// PM9805 功能码
    /// </summary>
    public enum PM9805FuntionTypes : byte
    {
        /// <summary>
        /// 读测量值
        /// </summary>
        Read = 0x03
    }
}
