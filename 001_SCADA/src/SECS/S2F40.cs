using System.Collections.Generic;

namespace SCADA.SECS
{
    /// <summary>
    /// 修改设备状态指令(设备状态和数据列表)
    /// </summary>
    public class S2F40 : S2F2
    {
        /// <summary>
        /// 空构造函数
        /// </summary>
        public S2F40() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F40(List<byte> bytes) : base(bytes)
        { }
    }
}
