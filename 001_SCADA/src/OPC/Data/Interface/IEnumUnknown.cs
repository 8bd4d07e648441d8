/*
 * COM enumerator of interface pointers, which are handed out as objects.
 */
namespace OPC.Data.Interface
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000100-0000-0000-C000-000000000046"), ComImport, ComVisible(true)]
    public interface IEnumUnknown
    {
        /// <summary>
        /// Both PreserveSig methods return the HRESULT unchanged, so the caller sees S_FALSE (1)
        /// when fewer than celt items remain; rgelt must have room for celt entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int RemoteNext(int celt, [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.IUnknown), Out] object[] rgelt, out int pceltFetched);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip(int celt);
        void Reset();
        void Clone(out IEnumUnknown ppenum);
    }
}
