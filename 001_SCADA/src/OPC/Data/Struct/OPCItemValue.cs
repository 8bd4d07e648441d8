using System;

namespace OPC.Data.Struct
{
    /// <summary>
    /// 读到的项值（OPCITEMSTATE 与回调中的值）
    /// </summary>
    public struct OPCItemValue
    {
        public int ClientId; //客户端句柄
        public DateTime Timestamp; //时间戳
        public short Quality; //质量
        public object Value; //值
        public int Error; //错误码
    }
}
