/*
 * OPC DA 3.0 group state: the IOPCGroupStateMgt slots in the same order, then the keep-alive
 * calls. SetState takes one-element arrays, and a null array leaves that setting unchanged.
 */
namespace OPC.Data.Interface
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The interface is IUnknown-based, so the runtime calls its methods by vtable slot. The member
    /// order below must stay as it is, because inserting or reordering members would call the wrong
    /// server method.
    /// </summary>
    [Guid("8E368666-D72E-4f78-87ED-647611C61C9F"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IOPCGroupStateMgt2
    {
        void GetState(out int pUpdateRate, [MarshalAs(UnmanagedType.Bool)] out bool pActive, [MarshalAs(UnmanagedType.LPWStr)] out string ppName, out int pTimeBias, out float pPercentDeadband, out int pLCID, out int phClientGroup, out int phServerGroup);
        /// <summary>
        /// With PreserveSig the HRESULT comes back as the int result. The other members turn a
        /// failing HRESULT into an exception instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetState([In, MarshalAs(UnmanagedType.LPArray)] int[] pRequestedUpdateRate, out int pRevisedUpdateRate, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Bool)] bool[] pActive, [In, MarshalAs(UnmanagedType.LPArray)] int[] pTimeBias, [In, MarshalAs(UnmanagedType.LPArray)] float[] pPercentDeadband, [In, MarshalAs(UnmanagedType.LPArray)] int[] pLCID, [In, MarshalAs(UnmanagedType.LPArray)] int[] phClientGroup);
        void SetName([In, MarshalAs(UnmanagedType.LPWStr)] string szName);
        void CloneGroup([In, MarshalAs(UnmanagedType.LPWStr)] string szName, [In] ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppUnk);
        /// <summary>
        /// The server may adjust the requested keep-alive time and reports the value it accepts in
        /// pdwRevisedKeepAliveTime.
        /// </summary>
        void SetKeepAlive([In] int dwKeepAliveTime, out int pdwRevisedKeepAliveTime);
        void GetKeepAlive(out int pdwKeepAliveTime);
    }
}
