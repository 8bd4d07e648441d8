namespace SCADA.SECS
{
    /// <summary>
    /// 处理的时间同步(TIAck)
    /// </summary>
    public class S2F31 : S2F18
    {
        /// <summary>
        /// 空构造函数
        /// </summary>
        public S2F31() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F31(System.Collections.Generic.List<byte> bytes) : base(bytes)
        { }
    }
}
