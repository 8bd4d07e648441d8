namespace SCADA.Drive.Yaskawa
{
    /// <summary>
    /// Extended MEMOBUS 主功能码
    /// </summary>
    public enum MemobusMainFuntionCode : byte
    {
        Extend = 0x43
    }

    /// <summary>
    /// Extended MEMOBUS 子功能码
    /// </summary>
    public enum MemoBusSubFunctionCode : byte
    {
        ReadBit = 0x41,
        ReadRegister = 0x49,
        WriteMulRegister = 0x4B,
        WritMulBit = 0x4F
    }

    /// <summary>
    /// Extended MEMOBUS 寄存器类型(区域首字母的ASCII码)
    /// </summary>
    public enum MemoBusAddressType : byte
    {
        G = 0x47,
        I = 0x49,
        M = 0x4D,
        O = 0x4F,
        S = 0x53
    }

    /// <summary>
    /// MPE720 通信的寄存器类型; MP3000 发送 0x40+值,即区域首字母的ASCII码
    /// </summary>
    public enum MPEthernetAddressType : byte
    {
        G = 0x07,
        I = 0x09,
        M = 0x0D,
        O = 0x0F,
        S = 0x13
    }
}
