/*
 * COM string enumerator, which the browsing calls return to list names.
 */
namespace OPC.Data.Interface
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000101-0000-0000-C000-000000000046"), ComImport, ComVisible(true)]
    public interface IEnumString
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT: 0 when all celt strings were filled, or 1
        /// (S_FALSE) when fewer came back, which ends a browse loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int RemoteNext([In] int celt, [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.LPWStr), Out] string[] rgelt, out int pceltFetched);
        int Skip([In] int celt);
        void Reset();
        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumString ppUnk);
    }
}
