/*
 * The server object's main interface (OPC DA 2.0): adds and removes groups and reports status.
 * AddGroup returns its HRESULT; GetStatus hands back an OPCSERVERSTATUS in unmanaged memory that
 * the caller frees.
 */
namespace OPC.Data.Interface
{
    using OPC.Data.Enum;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("39c13a4d-011e-11d0-9675-0020afd8adb3"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IOPCServer
    {
        /// <summary>
        /// pTimeBias and pPercentDeadband are optional pointers (IntPtr.Zero leaves the default).
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int AddGroup([In, MarshalAs(UnmanagedType.LPWStr)] string szName, [In, MarshalAs(UnmanagedType.Bool)] bool bActive, [In] int dwRequestedUpdateRate, [In] int hClientGroup, [In] IntPtr pTimeBias, [In] IntPtr pPercentDeadband, [In] int dwLCID, out int phServerGroup, out int pRevisedUpdateRate, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppUnk);
        void GetErrorString([In] int dwError, [In] int dwLocale, [MarshalAs(UnmanagedType.LPWStr)] out string ppString);
        void GetGroupByName([In, MarshalAs(UnmanagedType.LPWStr)] string szName, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppUnk);
        void GetStatus(out IntPtr ppServerStatus);
        void RemoveGroup([In] int hServerGroup, [In, MarshalAs(UnmanagedType.Bool)] bool bForce);
        void CreateGroupEnumerator([In, MarshalAs(UnmanagedType.U4)] OPCENUMSCOPE dwScope, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppUnk);
    }
}
