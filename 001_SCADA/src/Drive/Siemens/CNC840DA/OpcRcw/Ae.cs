/*
 * COM interface of an OPC AE server's event area browser (opc_ae.idl), with its two enums.
 */
using System.Runtime.InteropServices;
using OPC.Data.Interface;

namespace SCADA.Drive.Siemens.CNC840DA.OpcRcw.Ae
{
    /// <summary>
    /// The numbers follow the OPC AE IDL and are the same ones BrowseDirection uses, so one enum
    /// can be cast to the other.
    /// </summary>
    public enum OPCAEBROWSEDIRECTION
    {
        OPCAE_BROWSE_UP = 1,
        OPCAE_BROWSE_DOWN = 2,
        OPCAE_BROWSE_TO = 3
    }

    public enum OPCAEBROWSETYPE
    {
        OPC_AREA = 1,
        OPC_SOURCE = 2
    }

    /// <summary>
    /// With an IUnknown-based ComImport interface, calls go by vtable slot, so the methods must
    /// stay in the IDL order; reordering them calls the wrong server method.
    /// </summary>
    [ComImport, Guid("65168857-5783-11D1-84A0-00608CB8A7E9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOPCEventAreaBrowser
    {
        /// <summary>
        /// Without PreserveSig a failing HRESULT is raised as a COMException instead of being
        /// returned.
        /// </summary>
        void ChangeBrowsePosition(OPCAEBROWSEDIRECTION dwBrowseDirection, [MarshalAs(UnmanagedType.LPWStr)] string szString);
        /// <summary>
        /// The returned enumerator is read out with Helper.GetStringsFromEnum and should then be
        /// passed to Helper.ReleaseObject.
        /// </summary>
        void BrowseOPCAreas(OPCAEBROWSETYPE dwBrowseFilterType, [MarshalAs(UnmanagedType.LPWStr)] string szFilterCriteria, out IEnumString ppIEnumString);
        /// <summary>
        /// The out strings are marshalled as wide strings and the interop marshaller frees the
        /// COM-allocated buffer.
        /// </summary>
        void GetQualifiedAreaName([MarshalAs(UnmanagedType.LPWStr)] string szAreaName, [MarshalAs(UnmanagedType.LPWStr)] out string pszQualifiedAreaName);
        void GetQualifiedSourceName([MarshalAs(UnmanagedType.LPWStr)] string szSourceName, [MarshalAs(UnmanagedType.LPWStr)] out string pszQualifiedSourceName);
    }
}
