/*
 * Describes one item for IOPCItemMgt.AddItems. It is laid out sequentially so the marshaller
 * writes it as the native record, with Unicode string pointers and a four-byte BOOL.
 */
using System;
using System.Runtime.InteropServices;

namespace OPC.Data.Struct
{
    /// <summary>
    /// OPCITEMDEF 添加项的定义，字段顺序即非托管布局
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OPCItem
    {
        [MarshalAs(UnmanagedType.LPWStr)] public string szAccessPath; //访问路径
        [MarshalAs(UnmanagedType.LPWStr)] public string ItemID; //项名
        [MarshalAs(UnmanagedType.Bool)] public bool bActive; //是否激活
        public int ClientId; //客户端句柄
        public int dwBlobSize;
        public IntPtr pBlob;
        public short vtRequestedDataType; //请求的数据类型(VARTYPE)
        public short wReserved;
    }
}
