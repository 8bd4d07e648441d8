/*
 * Provides VariantSize, the native VARIANT stride for walking VARIANT arrays (16 bytes in 32-bit
 * processes, 24 in 64-bit ones), and an oleaut32 VariantClear import that releases what a VARIANT
 * owns.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

namespace SCADA.OpcDa
{
    internal static class Helper
    {
        public static readonly int VariantSize;

        [DllImport("oleaut32.dll", PreserveSig = false), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SuppressUnmanagedCodeSecurity]
        [SecurityCritical]
        public static extern void VariantClear(IntPtr variant);

        static Helper()
        {
            VariantSize = ((IntPtr.Size == 4) ? 0x10 : 0x18);
        }
    }
}
