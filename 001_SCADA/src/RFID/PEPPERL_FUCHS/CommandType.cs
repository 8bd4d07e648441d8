namespace SCADA.RFID.PEPPERL_FUCHS
{
    /// <summary>
    /// IQT1 命令,枚举名即命令文本
    /// </summary>
    public enum CommandType
    {
        /// <summary>
        /// 读版本
        /// </summary>
        VE,
        /// <summary>
        /// 读固定码(ID)
        /// </summary>
        SF,
        /// <summary>
        /// 读用户数据
        /// </summary>
        SR,
        /// <summary>
        /// 写用户数据
        /// </summary>
        SW
    }
}
