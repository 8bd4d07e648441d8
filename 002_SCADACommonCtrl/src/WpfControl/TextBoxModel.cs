namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// 文本框的类型
    /// </summary>
    public enum TextBoxModel
    {
        /// <summary>
        /// 默认的模式
        /// </summary>
        Normal,

        /// <summary>
        /// 支持过滤的模式
        /// </summary>
        FilterModel,

        /// <summary>
        /// 支持扫描枪的模式
        /// </summary>
        ScanModel,

        /// <summary>
        /// 文件选择的模式
        /// </summary>
        FileSelectModel,

        /// <summary>
        /// 文件夹选择的模式
        /// </summary>
        FolderSelectModel,

        /// <summary>
        /// 扩展的模式
        /// </summary>
        Extended
    }
}
