/*
 * Reads and changes a group's state. SetState takes each setting as an optional pointer; here the
 * settings pass by ref, so all of them are sent.
 */
namespace OPC.Data.Interface
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("39c13a50-011e-11d0-9675-0020afd8adb3"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IOPCGroupStateMgt
    {
        void GetState(out int pUpdateRate, [MarshalAs(UnmanagedType.Bool)] out bool pActive, [MarshalAs(UnmanagedType.LPWStr)] out string ppName, out int pTimeBias, out float pPercentDeadband, out int pLCID, out int phClientGroup, out int phServerGroup);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetState([In] ref int pRequestedUpdateRate, out int pRevisedUpdateRate, [In, MarshalAs(UnmanagedType.Bool)] ref bool pActive, [In] ref int pTimeBias, [In] ref float pPercentDeadband, [In] ref int pLCID, [In] ref int phClientGroup);
        void SetName([In, MarshalAs(UnmanagedType.LPWStr)] string szName);
        void CloneGroup([In, MarshalAs(UnmanagedType.LPWStr)] string szName, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppUnk);
    }
}
