namespace SCADA.Drive.Mitsubishi.FX
{
    /// <summary>
    /// FX 系列 CPU 型号，选用 Fx 中的地址偏移表和指令格式
    /// </summary>
    public enum FxType
    {
        FX0N,
        FX1S,
        FX1N,
        FX2N,
        FX2NC,
        FX3U,
        FX3UC,
        FX3G
    }

    /// <summary>
    /// FX 编程口指令，以字符发送
    /// </summary>
    public enum FxCommandConst
    {
        FxCmdRead = '0',
        FxCmdWrite = '1',
        FxCmdForceOn = '7',
        FxCmdForceOff = '8'
    }

    /// <summary>
    /// FX 软元件类型，名称由区域名解析(Enum.Parse)，所以各值互不相同。
    /// GX..RC、SD、B 为汇川(Inovance)的软元件。
    /// </summary>
    public enum FxAddressType
    {
        X,
        Y,
        M,
        S,
        T,
        C,
        D,
        TC,
        CC,
        R,
        Z,
        E,
        CT,
        GX,
        GY,
        GM,
        GT,
        GC,
        RD,
        RT,
        RTV,
        RC,
        SD,
        B
    }
}
