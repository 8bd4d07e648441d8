/*
 * Enumerates item attribute records. Next returns in ppItemArray an unmanaged array of
 * pceltFetched records, which the caller reads through Marshal and then frees.
 */
namespace OPC.Data.Interface
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("39c13a55-011e-11d0-9675-0020afd8adb3"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IEnumOPCItemAttributes
    {
        void Next([In] int celt, out IntPtr ppItemArray, out int pceltFetched);
        void Skip([In] int celt);
        void Reset();
        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumOPCItemAttributes ppUnk);
    }
}
