using System.Runtime.InteropServices;

namespace OPC.Data.Struct
{
 #pragma warning disable 0649
 /// <summary>
 /// OPCITEMRESULT 定义添加项返回的结果
 /// </summary>
 /// <remarks>
 /// 服务器返回的该结构中包含加入后项的服务器控制句柄
 /// 客户通过这一数据结构 ’得到其所需的一些相关数据类型、
 /// 访问权定义及错误情况
 /// </remarks>
 public struct OPCItemResult
 {
  public int ServerId;// 服务器对组中的项定义的句柄，客户以后将要使用这一句柄

  public VarEnum CanonicalDataType; //是服务器中数据项的标准数据类型

  public VarEnum CanonicalDataSubType;// 是OpcCanonicalDataType进一步的子类型定义

  public short Reserved; //保留数据项

  public int AccessRights;// 这是服务器允许的访问权定义 大于等于client指定的值

  public int BlobSize; //变长数据块的长度，如果为0，则不使用该项

  byte[] lc;
  /// <summary>
  /// Blob reads and writes lc directly, with no copy and no length check against BlobSize.
  /// </summary>
  public byte[] Blob {
   get { return lc; }
   set { lc = value; }
  }

  public int Error; //该数据项的错误情况
 }
}
