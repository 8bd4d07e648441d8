namespace SCADA.Drive.Modbus
{
    /// <summary>
    /// Modbus 功能码
    /// </summary>
    public enum ModbusCmdCode : byte
    {
        ReadMultipleCoil = 0x01,
        ReadInputStatus = 0x02,
        ReadMultipleHoldRegister = 0x03,
        ReadInputRegister = 0x04,
        WriteSingleCoil = 0x05,
        WriteSingleRegister = 0x06,
        WriteMultipleCoil = 0x0F,
        WriteMultipleRegister = 0x10,
        Ws2812Control = 0x41,
        /// <summary>
        /// 汇川 AC800 自定义功能码(Modbus 用户自定义区 100~110):读写 SM/SD
        /// </summary>
        InovanceSMReadMul = 0x64,
        InovanceSMWriteMul = 0x65,
        InovanceSDReadMul = 0x66,
        InovanceSDWriteMul = 0x67
    }

    /// <summary>
    /// Modbus 地址区,值为读取该区的功能码
    /// </summary>
    public enum ModbusAddressType
    {
        C = 1,
        DI = 2,
        HR = 3,
        IR = 4
    }
}
