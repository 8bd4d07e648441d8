namespace SCADA.Drive.IDEC
{
    /// <summary>
    /// IDEC 维护通信协议的操作数字符;位读取时转为大写
    /// </summary>
    public enum IDECAddressType
    {
        I = 'x',
        Q = 'y',
        M = 'm',
        r = 'r',
        CP = 'k',
        CC = 'c',
        TP = 'j',
        TC = 't',
        D = 'D'
    }
}
