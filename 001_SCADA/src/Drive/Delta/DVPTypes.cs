namespace SCADA.Drive.Delta
{
    /// <summary>
    /// 台达 PLC 型号,选用 DVPES3 中的地址偏移表
    /// </summary>
    public enum DVPTypes
    {
        DVPEX2,
        AH500
    }

    /// <summary>
    /// 台达软元件,名称由区域名解析
    /// </summary>
    public enum DVPAddressType
    {
        S, X, Y, T, TC, M, C, CC, D, SM, SR, E
    }
}
