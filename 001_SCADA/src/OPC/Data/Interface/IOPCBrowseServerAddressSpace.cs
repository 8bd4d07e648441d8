/*
 * Walks a server's item namespace. QueryOrganization tells whether the namespace is hierarchical
 * or flat, ChangeBrowsePosition moves the current branch, BrowseOPCItemIDs lists the names under
 * it, and GetItemID turns a listed name into the item ID used to add items. Every method returns
 * its HRESULT rather than throwing.
 */
namespace OPC.Data.Interface
{
    using OPC.Data.Enum;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("39c13a4f-011e-11d0-9675-0020afd8adb3"), ComVisible(true), ComImport]
    public interface IOPCBrowseServerAddressSpace
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryOrganization([MarshalAs(UnmanagedType.U4), Out] out OPCNAMESPACETYPE pNameSpaceType);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ChangeBrowsePosition([MarshalAs(UnmanagedType.U4), In] OPCBROWSEDIRECTION dwBrowseDirection, [In, MarshalAs(UnmanagedType.LPWStr)] string szName);
        /// <summary>
        /// The filters combine: browse type, name pattern, VARTYPE passed as an unsigned 16-bit
        /// value, and access rights. The matches come back as an IEnumString.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BrowseOPCItemIDs([In, MarshalAs(UnmanagedType.U4)] OPCBROWSETYPE dwBrowseFilterType, [MarshalAs(UnmanagedType.LPWStr), In] string szFilterCriteria, [In, MarshalAs(UnmanagedType.U2)] short vtDataTypeFilter, [In, MarshalAs(UnmanagedType.U4)] OPCACCESSRIGHTS dwAccessRightsFilter, [Out, MarshalAs(UnmanagedType.Interface)] out IEnumString ppUnk);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetItemID([MarshalAs(UnmanagedType.LPWStr), In] string szItemDataID, [MarshalAs(UnmanagedType.LPWStr)] out string ItemID);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BrowseAccessPaths([MarshalAs(UnmanagedType.LPWStr), In] string ItemID, [Out, MarshalAs(UnmanagedType.Interface)] out IEnumString ppUnk);
    }
}
