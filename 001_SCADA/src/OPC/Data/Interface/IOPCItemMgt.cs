/*
 * Adds, checks and removes the items of a group. Results and per-item errors come back as
 * unmanaged arrays (OPCITEMRESULT, HRESULT) that the caller reads through Marshal and frees; every
 * method returns its HRESULT.
 */
namespace OPC.Data.Interface
{
    using OPC.Data.Struct;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("39c13a54-011e-11d0-9675-0020afd8adb3"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IOPCItemMgt
    {
        /// <summary>
        /// pItemArray points to dwCount OPCITEMDEF records.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int AddItems([In] int dwCount, [In] IntPtr pItemArray, out IntPtr ppAddResults, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ValidateItems([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] OPCItem[] pItemArray, [In, MarshalAs(UnmanagedType.Bool)] bool bBlobUpdate, out IntPtr ppValidationResults, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int RemoveItems([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetActiveState([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [In, MarshalAs(UnmanagedType.Bool)] bool bActive, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetClientHandles([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phClient, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetDatatypes([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] short[] pRequestedDatatypes, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateEnumerator([In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppUnk);
    }
}
