namespace SCADA
{
    /// <summary>
    /// 内置标签的名字
    /// </summary>
    public class SysTagNames
    {
        /// <summary>
        /// 表示设备连接状态
        /// </summary>
        public const string SystemTag_ConnectState = "Sys_ConnectState";
        /// <summary>
        /// 表示设备扫描周期
        /// </summary>
        public const string SystemTag_ScanPeriod = "Sys_ScanPeriod";
        /// <summary>
        /// 表示设备号
        /// </summary>
        public const string SystemTag_DeviceId = "Sys_DeviceId";
        /// <summary>
        /// 条码
        /// </summary>
        public const string SystemTag_Barcode = "Sys_Barcode";
        /// <summary>
        /// 表示设备100毫秒循环
        /// </summary>
        public const string SystemTag_100msPlus = "Sys_100msPlus";
        /// <summary>
        /// 表示设备1s循环
        /// </summary>
        public const string SystemTag_1sPlus = "Sys_1sPlus";
        /// <summary>
        /// 表示设备1min循环
        /// </summary>
        public const string SystemTag_1minPlus = "Sys_1minPlus";
        /// <summary>
        /// 当前系统扫描的时间
        /// </summary>
        public const string SystemTag_LastScanTime = "Sys_LastScanTime";

    }
}
