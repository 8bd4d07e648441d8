/*
 * Receives the status block that IOPCServer.GetStatus returns. The times are FILETIMEs, and
 * szVendorInfo arrives as a string pointer into server memory, which is why the caller destroys
 * the structure after copying it.
 */
using OPC.Data.Enum;
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace OPC.Data.Struct
{
    /// <summary>
    /// OPCSERVERSTATUS 服务器状态
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OPCServerStatus
    {
        public FILETIME ftStartTime;
        public FILETIME ftCurrentTime;
        public FILETIME ftLastUpdateTime;
        public OPCSERVERSTATE dwServerState;
        public int dwGroupCount;
        public int dwBandWidth;
        public short wMajorVersion;
        public short wMinorVersion;
        public short wBuildNumber;
        public short wReserved;
        [MarshalAs(UnmanagedType.LPWStr)] public string szVendorInfo;
    }
}
