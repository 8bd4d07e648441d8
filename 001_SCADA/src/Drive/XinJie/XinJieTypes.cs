namespace SCADA.Drive.XinJie
{
    /// <summary>
    /// 信捷 PLC 型号
    /// </summary>
    public enum XinJieTypes
    {
        XD
    }

    /// <summary>
    /// 信捷软元件,名称由区域名解析
    /// </summary>
    public enum XinJieAddressType
    {
        X, Y, M, S, SM, T, C, ET, SEM, HM, HS, HT, HC, HSC,
        D, ID, QD, SD, TD, CD, ETD, HD, HSD, HTD, HCD, HSCD, FD, SFD, FS
    }
}
