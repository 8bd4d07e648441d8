/*
 * Server-wide settings: locale, client name and error text. SetLocaleID and
 * QueryAvailableLocaleIDs return their HRESULT, while the other methods throw COMException on
 * failure.
 */
namespace OPC.Data.Interface
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("F31DFDE2-07B6-11d2-B2D8-0060083BA1FB"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IOPCCommon
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetLocaleID([In] int dwLcid);
        void GetLocaleID(out int pdwLcid);
        /// <summary>
        /// pdwLcid points to pdwCount locale ids in unmanaged memory.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryAvailableLocaleIDs(out int pdwCount, out IntPtr pdwLcid);
        void GetErrorString([In] int dwError, [MarshalAs(UnmanagedType.LPWStr)] out string ppString);
        void SetClientName([MarshalAs(UnmanagedType.LPWStr), In] string szName);
    }
}
