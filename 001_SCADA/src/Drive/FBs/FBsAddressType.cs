namespace SCADA.Drive.FBs
{
    /// <summary>
    /// 永宏 FBs 的寄存器区
    /// </summary>
    public enum FBsAddressType
    {
        R
    }
}
