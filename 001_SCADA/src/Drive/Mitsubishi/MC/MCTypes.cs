namespace SCADA.Drive.Mitsubishi.MC
{
    /// <summary>
    /// MC 协议的帧格式
    /// </summary>
    public enum MCTypes
    {
        Format1 = 1,
        Format4 = 4
    }
}
