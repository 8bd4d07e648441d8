namespace SCADA.CommonCtrl.Dashboard
{
    /// <summary>
    /// 进度条类型
    /// </summary>
    public enum ProgressBarType
    {
        /// <summary>
        /// 普通
        /// </summary>
        Normal,
        /// <summary>
        /// 圆形
        /// </summary>
        Cricle,
        /// <summary>
        /// 水位
        /// </summary>
        WaterLevel,
        /// <summary>
        /// 电池
        /// </summary>
        Battery
    }
}
