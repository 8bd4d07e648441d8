namespace OPC.Data
{
    /// <summary>
    /// COM HRESULT 判断：最高位为 1 表示失败
    /// </summary>
    public static class HRESULTS
    {
        public static bool Failed(int hresult) => hresult < 0;

        public static bool Succeeded(int hresult) => hresult >= 0;
    }
}
