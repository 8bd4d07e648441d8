namespace SCADA.Drive.AllenBradley
{
    /// <summary>
    /// Ab 结构句柄
    /// </summary>
    public class AbStructHandle
    {
        /// <summary>
        /// 对象数量.
        /// </summary>
        public ushort Count { get; set; }
        /// <summary>
        /// 模板对象定义大小(UDINT)。
        /// </summary>
        public uint TemplateObjectDefinitionSize { get; set; }
        /// <summary>
        /// 模板结构大小(UDINT)
        /// </summary>
        public uint TemplateStructureSize { get; set; }
        /// <summary>
        /// 成员数量(UINT)。
        /// </summary>
        public ushort MemberCount { get; set; }
        /// <summary>
        /// 结构句柄(UINT)
        /// </summary>
        public ushort StructureHandle { get; set; }
    }
}
