namespace SCADA
{
    /// <summary>
    /// 设备接口
    /// </summary>
    public interface IDevice
    {
    }
}
