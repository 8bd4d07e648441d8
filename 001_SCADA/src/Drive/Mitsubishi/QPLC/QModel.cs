namespace SCADA.Drive.Mitsubishi.QPLC
{
    /// <summary>
    /// QJ71E71 访问的对象：CPU 或 IO 模块
    /// </summary>
    public enum QModelType
    {
        CPU,
        IO
    }

    /// <summary>
    /// Q 系列型号(仅作 QCmd.Model 的类型)
    /// </summary>
    public class QModel
    {
    }
}
