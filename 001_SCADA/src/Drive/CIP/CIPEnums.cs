namespace SCADA.Drive.CIP
{
    /// <summary>
    /// EtherNet/IP 封装命令
    /// </summary>
    public enum CIPCmdType : ushort
    {
        /// <summary>RegisterSession</summary>
        RequestRegister = 0x65,
        /// <summary>SendRRData(非连接,Forward Open 等)</summary>
        RequestOpen = 0x6F,
        /// <summary>SendUnitData(连接数据读写)</summary>
        RequestDataReadWrite = 0x70
    }

    /// <summary>
    /// CIP 数据类型码;Logix5000 以 ToString() 名作区域名,未知类型一律按 String 处理
    /// </summary>
    public enum CipDataType : byte
    {
        Bool = 0xC1,
        Byte = 0xC2,
        Short = 0xC3,
        Int = 0xC4,
        Long = 0xC5,
        UShort = 0xC7,
        UInt = 0xC8,
        ULong = 0xC9,
        Float = 0xCA,
        Double = 0xCB,
        String = 0xD0
    }
}
