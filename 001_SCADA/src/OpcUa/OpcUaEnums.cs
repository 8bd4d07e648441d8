namespace SCADA.OpcUa
{
    /// <summary>
    /// 登录模式
    /// </summary>
    public enum LoginMode
    {
        Anonymous,
        User,
        Certificate
    }

    /// <summary>
    /// 信息安全策略
    /// </summary>
    public enum Policy
    {
        None,
        Basic128Rsa15,
        Basic256,
        Basic256Sha256
    }
}
