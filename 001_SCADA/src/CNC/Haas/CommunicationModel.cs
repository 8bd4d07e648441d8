namespace SCADA.CNC.Haas
{
    /// <summary>
    /// 哈斯通讯方式
    /// </summary>
    public enum CommunicationModel
    {
        Serial,
        Tcp
    }
}
