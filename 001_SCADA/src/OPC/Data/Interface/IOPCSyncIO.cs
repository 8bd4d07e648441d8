/*
 * Synchronous read and write of a group's items. Read hands back dwCount OPCITEMSTATE records and
 * dwCount HRESULTs in unmanaged memory that the caller frees; both methods return their HRESULT.
 */
namespace OPC.Data.Interface
{
    using OPC.Data.Enum;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("39c13a52-011e-11d0-9675-0020afd8adb3"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IOPCSyncIO
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Read([In, MarshalAs(UnmanagedType.U4)] OPCDATASOURCE dwSource, [In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] int[] phServer, out IntPtr ppItemValues, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Write([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] object[] pItemValues, out IntPtr ppErrors);
    }
}
