namespace SCADA.SECS
{
    /// <summary>
    /// SECS-II 数据项格式码(SEMI E5, 八进制), 名称与 .NET 类型名一致, 供 TypeToFormatCode 按 type.Name 匹配
    /// </summary>
    public enum SECSFormatCode : byte
    {
        List = 0x00,
        Bin = 0x08,
        Boolean = 0x09,
        String = 0x10,
        JIS8 = 0x11,
        Int64 = 0x18,
        SByte = 0x19,
        Int16 = 0x1A,
        Int32 = 0x1C,
        Double = 0x20,
        Float = 0x24,
        /// <summary>float 的 .NET 类型名</summary>
        Single = Float,
        UInt64 = 0x28,
        Byte = 0x29,
        UInt16 = 0x2A,
        UInt32 = 0x2C,
    }

    /// <summary>
    /// ALCD 第8位: 报警发生/清除
    /// </summary>
    public enum AlarmAction : byte
    {
        Clear = 0,
        Set = 1,
    }

    /// <summary>
    /// ALCD 第1~7位: 报警类别(SEMI E5)
    /// </summary>
    public enum AlarmType : byte
    {
        NotUsed = 0,
        PersonalSafety = 1,
        EquipmentSafety = 2,
        ParameterControlWarning = 3,
        ParameterControlError = 4,
        IrrecoverableError = 5,
        EquipmentStatusWarning = 6,
        AttentionFlags = 7,
        DataIntegrity = 8,
    }

    /// <summary>
    /// PPGNT 授权状态(SEMI E5)
    /// </summary>
    public enum GrantStatus : byte
    {
        OK = 0,
        AlreadyHave = 1,
        NoSpace = 2,
        InvalidPPID = 3,
        BusyTryLater = 4,
        WillNotAccept = 5,
    }
}
