namespace SCADA.Drive.Koyo
{
    /// <summary>
    /// CCM(DirectNET) 帧常量
    /// </summary>
    internal static class CCMConst
    {
        /// <summary>读操作</summary>
        public const char FrameRead = '0';
        /// <summary>写操作</summary>
        public const char FrameWrite = '8';
    }

    /// <summary>
    /// CCM 数据类型码:字区按字(V存储器 '1')访问,位区按字节访问(输入 '2',输出及继电器 '3')
    /// </summary>
    internal enum CCMAddressType
    {
        R = '1',
        T = '1',
        I = '2',
        GI = '2',
        Q = '3',
        GQ = '3',
        M = '3',
        S = '3',
        C = '3',
        SP = '3'
    }

    /// <summary>
    /// CCM 各区的起始参考地址(DirectNET 地址从1起)
    /// </summary>
    internal enum CCMAddressShift
    {
        T = 0x0001,
        R = 0x0401,
        I = 0x0001,
        GI = 0x0081,
        Q = 0x0001,
        GQ = 0x0081,
        M = 0x0181,
        S = 0x0281,
        C = 0x0301,
        SP = 0x0321
    }
}
