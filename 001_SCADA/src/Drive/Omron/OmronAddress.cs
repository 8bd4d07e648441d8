namespace SCADA.Drive.Omron
{
    /// <summary>
    /// FINS 存储区代码(位访问码;字访问为 +0x80)。E 为 EM 区 0 库,库号加在代码上。
    /// </summary>
    public enum OmronAddress : byte
    {
        DM = 0x02,
        TIM = 0x09,
        CNT = 0x09,
        E = 0x20,
        CIO = 0x30,
        WR = 0x31,
        HR = 0x32,
        AR = 0x33
    }
}
