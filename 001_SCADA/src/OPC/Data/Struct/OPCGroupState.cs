namespace OPC.Data.Struct
{
    /// <summary>
    /// 组状态（IOPCGroupStateMgt.GetState/SetState 的各参数）
    /// </summary>
    public struct OPCGroupState
    {
        public int UpdateRate; //更新速率(ms)
        public bool Active; //是否激活
        public string Name; //组名
        public int TimeBias; //时区偏差(分钟)
        public float Deadband; //死区百分比
        public int LocaleId; //区域
        public int ClientId; //客户端句柄
        public int ServerId; //服务器句柄
    }
}
