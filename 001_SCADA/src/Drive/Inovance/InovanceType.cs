namespace SCADA.Drive.Inovance
{
    /// <summary>
    /// 汇川 PLC 型号,选用 HuModbusAddress 中的地址偏移表
    /// </summary>
    public enum InovanceType
    {
        H2U,
        H3U,
        H5U
    }
}
