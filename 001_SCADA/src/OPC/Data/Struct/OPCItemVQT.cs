/*
 * Carries one value for IOPCSyncIO2.WriteVQT. The value marshals as a VARIANT, and quality and
 * timestamp count only when their Specified flag is true.
 */
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace OPC.Data.Struct
{
    /// <summary>
    /// OPCITEMVQT 带质量与时间戳的写入值
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OPCItemVQT
    {
        [MarshalAs(UnmanagedType.Struct)] public object vDataValue;
        [MarshalAs(UnmanagedType.Bool)] public bool bQualitySpecified;
        public short wQuality;
        public short wReserved;
        [MarshalAs(UnmanagedType.Bool)] public bool bTimeStampSpecified;
        public int dwReserved;
        public FILETIME ftTimeStamp;
    }
}
