/*
 * Extends the IOPCAsyncIO2 calls with reads bounded by the age of the value and with writes that
 * carry quality and timestamp; completions still come through IOPCDataCallback.
 */
namespace OPC.Data.Interface
{
    using OPC.Data;
    using OPC.Data.Enum;
    using OPC.Data.Struct;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("0967B97B-36EF-423E-B6F8-6BFF1E40D39D"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IOPCAsyncIO3
    {
        /// <summary>
        /// The first six methods repeat IOPCAsyncIO2 in the same order because COM calls them by
        /// slot position in declaration order, and reordering them would break every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Read([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [In] int dwTransactionID, out int pdwCancelID, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Write([In] int dwCount, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), In] int[] phServer, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] object[] pItemValues, [In] int dwTransactionID, out int pdwCancelID, out IntPtr ppErrors);
        void Refresh2([MarshalAs(UnmanagedType.U4), In] OPCDATASOURCE dwSource, [In] int dwTransactionID, out int pdwCancelID);
        void Cancel2([In] int dwCancelID);
        void SetEnable([MarshalAs(UnmanagedType.Bool), In] bool bEnable);
        void GetEnable([MarshalAs(UnmanagedType.Bool)] out bool pbEnable);
        /// <summary>
        /// pdwMaxAge gives one age limit per handle, matched to phServer by index. Unlike Read,
        /// this call throws on a failing HRESULT instead of returning it.
        /// </summary>
        void ReadMaxAge([In] int dwCount, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), In] int[] phServer, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0), In] int[] pdwMaxAge, [In] int dwTransactionID, out int pdwCancelID, out IntPtr ppErrors);
        /// <summary>
        /// pItemVQT is marshalled as an inline array of dwCount structs, one
        /// value-quality-timestamp record per handle.
        /// </summary>
        void WriteVQT([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Struct, SizeParamIndex=0), In] OPCItemVQT[] pItemVQT, [In] int dwTransactionID, out int pdwCancelID, out IntPtr ppErrors);
        void RefreshMaxAge([In] int dwMaxAge, [In] int dwTransactionID, out int pdwCancelID);
    }
}
