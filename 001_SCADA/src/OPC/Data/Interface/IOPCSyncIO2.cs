/*
 * OPC DA 3.0 synchronous IO: the IOPCSyncIO slots in the same order, then reads bounded by the
 * value's age and writes that carry quality and timestamp.
 */
namespace OPC.Data.Interface
{
    using OPC.Data.Enum;
    using OPC.Data.Struct;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("730F5F0F-55B1-4c81-9E18-FF8A0904E1FA"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IOPCSyncIO2
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Read([In, MarshalAs(UnmanagedType.U4)] OPCDATASOURCE dwSource, [In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] int[] phServer, out IntPtr ppItemValues, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Write([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] object[] pItemValues, out IntPtr ppErrors);
        /// <summary>
        /// Values, qualities, timestamps and errors come back as four unmanaged arrays of dwCount.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReadMaxAge([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] pdwMaxAge, out IntPtr ppvValues, out IntPtr ppwQualities, out IntPtr ppftTimeStamps, out IntPtr ppErrors);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int WriteVQT([In] int dwCount, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] int[] phServer, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.Struct, SizeParamIndex=0)] OPCItemVQT[] pItemVQT, out IntPtr ppErrors);
    }
}
