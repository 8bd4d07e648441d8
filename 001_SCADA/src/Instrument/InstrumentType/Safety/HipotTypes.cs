namespace SCADA.Instrument.InstrumentType.Safety
{
    /// <summary>
    /// Hipot 测试项: 交流耐压, 直流耐压, 绝缘电阻
    /// </summary>
    public enum HipotTypes
    {
        AC,
        DC,
        IR
    }
}
