/*
 * Asynchronous read and write on a group's items. Each call returns at once with a cancel id, and
 * the results arrive later through IOPCDataCallback, carrying the same dwTransactionID.
 */
namespace OPC.Data.Interface
{
    using OPC.Data.Enum;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComVisible(true), Guid("39c13a71-011e-11d0-9675-0020afd8adb3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IOPCAsyncIO2
    {
        /// <summary>
        /// Arrays are sized by dwCount (SizeParamIndex 0). ppErrors points to dwCount per-item
        /// HRESULTs in unmanaged memory, and the method's own HRESULT is returned rather than
        /// thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Read([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [In] int dwTransactionID, out int pdwCancelID, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Write([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), In] object[] pItemValues, [In] int dwTransactionID, out int pdwCancelID, out IntPtr ppErrors);
        /// <summary>
        /// Refresh2 reports the group's items through OnDataChange, read from either the cache or
        /// the device as dwSource selects.
        /// </summary>
        void Refresh2([In, MarshalAs(UnmanagedType.U4)] OPCDATASOURCE dwSource, [In] int dwTransactionID, out int pdwCancelID);
        void Cancel2([In] int dwCancelID);
        void SetEnable([In, MarshalAs(UnmanagedType.Bool)] bool bEnable);
        void GetEnable([MarshalAs(UnmanagedType.Bool)] out bool pbEnable);
    }
}
