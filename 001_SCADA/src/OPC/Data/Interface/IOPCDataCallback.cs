/*
 * Implemented by the client and called by the server. Data changes and the completions of async
 * reads, writes and cancels all arrive here, matched to the request by dwTransid and to the group
 * by hGroup.
 */
namespace OPC.Data.Interface
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("39c13a70-011e-11d0-9675-0020afd8adb3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true), ComImport]
    public interface IOPCDataCallback
    {
        /// <summary>
        /// Each array holds dwCount entries (SizeParamIndex 4). pvValues points to dwCount
        /// VARIANTs, pwQualities decode with the OPC_QUALITY masks, and each long in pftTimeStamps
        /// is a FILETIME that DateTime.FromFileTime converts.
        /// </summary>
        void OnDataChange([In] int dwTransid, [In] int hGroup, [In] int hrMasterquality, [In] int hrMastererror, [In] int dwCount, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=4), In] int[] pClientIdItems, [In] IntPtr pvValues, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=4), In] short[] pwQualities, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=4), In] long[] pftTimeStamps, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=4), In] int[] ppErrors);
        void OnReadComplete([In] int dwTransid, [In] int hGroup, [In] int hrMasterquality, [In] int hrMastererror, [In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=4)] int[] pClientIdItems, [In] IntPtr pvValues, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=4), In] short[] pwQualities, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=4)] long[] pftTimeStamps, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=4)] int[] ppErrors);
        /// <summary>
        /// Here the array length comes from parameter 3, because write results carry no value,
        /// quality or timestamp arrays.
        /// </summary>
        void OnWriteComplete([In] int dwTransid, [In] int hGroup, [In] int hrMastererr, [In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] int[] pClienthandles, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3), In] int[] ppErrors);
        void OnCancelComplete([In] int dwTransid, [In] int hGroup);
    }
}
