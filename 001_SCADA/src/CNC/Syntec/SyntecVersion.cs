namespace SCADA.CNC.Syntec
{
    /// <summary>
    /// SyntecLib 版本,即库目录 SyntecLib_V2 / SyntecLib_V4
    /// </summary>
    public enum SyntecVersion
    {
        V2,
        V4
    }
}
