/*
 * GUID enumerator with the same shape as IEnumGUID but its own interface id. Next fills rgelt with
 * up to celt GUIDs marshalled as structs and reports the count in pceltFetched.
 */
namespace OPC.Data.Interface
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("55C382C8-21C7-4E88-96C1-BECFB1E3F483"), ComVisible(true), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOPCEnumGUID
    {
        int Next([In] int celt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Struct)] Guid[] rgelt, out int pceltFetched);
        int Skip([In] int celt);
        void Reset();
        void Clone([Out, MarshalAs(UnmanagedType.Interface)] out IOPCEnumGUID ppUnk);
    }
}
