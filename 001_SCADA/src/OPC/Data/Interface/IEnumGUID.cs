/*
 * COM GUID enumerator. Next copies up to celt GUIDs into the caller's array and reports the count
 * in pceltFetched; a count below celt marks the end.
 */
namespace OPC.Data.Interface
{
    using System;
    using System.Runtime.InteropServices;

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0002E000-0000-0000-C000-000000000046"), ComImport, ComVisible(true)]
    public interface IEnumGUID
    {
        int Next([In] int celt, [Out] Guid[] rgelt, out int pceltFetched);
        int Skip([In] int celt);
        void Reset();
        void Clone([MarshalAs(UnmanagedType.IUnknown)] out object ppUnk);
    }
}
