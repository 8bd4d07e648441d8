namespace SCADA.Drive.CIP
{
    /// <summary>
    /// 产品属性
    /// </summary>
    class ProductAttribute
    {

        /// <summary>
        /// 在 Rockwell Customer Support Center (RSCC) 站点上分配的供应商 ID 代码。
        /// </summary>
        public short VendorID{ get; set; }
        /// <summary>
        /// 返回设备的一般类型。 
        /// </summary>
        public short DeviceType{ get; set; }
        /// <summary>
        /// 指定由供应商定义的设备的具体类型。
        /// </summary>
        public short ProductCode{ get; set; }
        /// <summary>
        /// 返回高和低的组合，它们一起组成修订。 高字节表示修订的主要部分。 次要修订代表低字节。
        /// </summary>
        public short Revision{ get; set; }
        /// <summary>
        /// 当前设备状态
        /// </summary>
        public short Status{ get; set; }
        /// <summary>
        /// 包含供应商供应商 ID 和产品代码的唯一 32 位数字。 
        /// </summary>
        public int SerialNumber{ get; set; }
        /// <summary>
        /// 文本描述
        /// </summary>
        public string ProductName{ get; set; }
    }
}
