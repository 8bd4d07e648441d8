using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SCADA.Drive.CIP
{
    class CIPCmd : BaseCmd
    {
        int cmdIndex = 1;
        public ushort CmdIndex { get => (ushort)Interlocked.Increment(ref cmdIndex); }
        public uint ConnectionID { get; set; }
        public uint SessionID { get; set; }
        public string TagName;
        public List<CIPRequestItem> Tags { get; set; }
        public override List<byte> Encoding()
        {
            var tags = TagName.Split(';').ToList();
            Tags = tags.Select(t => CIPRequestItem.CreateRequestItem(t)).ToList();
            var requestMessage = new CIPRequestMessage() { Tags = Tags };
            var cmdSpecific = new CIPCmdSpecific()
            {
                ConnectionID = ConnectionID,
                CIPSequenceCount = CmdIndex,
                CipRequestMessage = requestMessage
            }.Encoding();
            var cipRequest = new CIPHeader
            {
                CIPCmd = CIPCmdType.RequestOpen,
                SessionID = SessionID,
                CommandSpecificData = cmdSpecific,
            }.Encoding();
            SendByte = cipRequest;
            return SendByte;
        }
    }
    class CIPCmdSpecific
    {
        /// <summary>
        /// CIP通用服务接口,固定为0 0 0 0
        /// </summary>
        public uint CIP { get; set; }
        /// <summary>
        /// 超时
        /// </summary>
        public ushort TimeOut { get; set; } = 1;
        /// <summary>
        /// 项数，必须为2
        /// </summary>
        public ushort ItemCount { get; set; } = 2;
        /// <summary>
        /// 第1项,地址类型
        /// </summary>
        public ushort ConnectedAddressItem { get; set; }
        /// <summary>
        /// 第1项,地址类型长度
        /// </summary>
        public ushort ConnectedAddressItemLength { get; set; }
        /// <summary>
        /// 连接ID
        /// </summary>
        public uint ConnectionID { get; set; }
        /// <summary>
        /// 第2项,数据类型
        /// </summary>
        public ushort ConnectedDataItem { get; set; } = 0xb2;
        /// <summary>
        /// 第2项，数据长度
        /// </summary>
        public ushort ConnectedDataItemLength { get; set; }
        /// <summary>
        /// CIP序列
        /// </summary>
        public ushort CIPSequenceCount { get; set; }


        /// <summary>
        /// CIP命令请求
        /// </summary>
        public CIPRequestMessage CipRequestMessage { get; set; }
        /// <summary>
        /// 命令请求长度：CIPCmd
        /// </summary>
        public ushort CipCodeLen { get; set; }
        public List<byte> Encoding()
        {
            var cipCode = CipRequestMessage.Encoding();
            CipCodeLen = (ushort)cipCode.Count;
            ConnectedDataItemLength = (ushort)(CipCodeLen + 14);
            var byteArray = new List<byte>();
            byteArray.AddRange(BitConverter.GetBytes(CIP));
            byteArray.AddRange(BitConverter.GetBytes(TimeOut));
            byteArray.AddRange(BitConverter.GetBytes(ItemCount));
            byteArray.AddRange(BitConverter.GetBytes(ConnectedAddressItem));
            byteArray.AddRange(BitConverter.GetBytes(ConnectedAddressItemLength));
            byteArray.AddRange(BitConverter.GetBytes(ConnectedDataItem));
            byteArray.AddRange(BitConverter.GetBytes(ConnectedDataItemLength));
            byteArray.Add(0x52);
            byteArray.Add(0x02);
            byteArray.Add(0x20);
            byteArray.Add(0x06);
            byteArray.Add(0x24);
            byteArray.Add(0x01);
            byteArray.Add(0x0A);
            byteArray.Add(0xF0);
            byteArray.AddRange(BitConverter.GetBytes(CipCodeLen));
            byteArray.AddRange(cipCode);
            byteArray.Add(0x01);
            byteArray.Add(0x00);
            byteArray.Add(0x01);
            byteArray.Add(0x00);
            return byteArray;
        }
    }
    public class CIPCommandSpecific
    {
        /// <summary>
        /// 总项数
        /// </summary>
        public ushort ItemCount { get; set; } = 2;
        /// <summary>
        /// 地址类型 A1连接类型
        /// </summary>
        public ushort ConnectedAddressItem { get; set; } = 0xA1;
        /// <summary>
        /// 地址长度
        /// </summary>
        public ushort ConnectedAddressItemLength { get; set; } = 4;

        public ushort ConnectedDataItem { get; set; } = 0x00B1;
        public uint InterfaceHandle { get; set; }
        public ushort Timeout { get; set; }
        public ushort AddressTypeID { get; set; }
        public ushort AddressLength { get; set; }
        public ushort DataTypeID { get; set; }
        public List<byte> MRRequestPacket { get; set; }

        public uint ConnectionID { get; set; }
        public ushort ConnectedDataItemLength { get; set; }
        public ushort CIPSequenceCount { get; set; }

        public List<byte> Encoding()
        {
            var byteList = new List<byte>();
            return byteList;
        }
    }
    public static class CIPEx
    {
        /// <summary>
        /// 为使用CIP的PLC(如ControlLogix)编码标记名称
        /// </summary>
        /// <param name="tagName">标记名</param>
        public static List<byte> EncodeCIPTagName(this string tagName)
        {
            byte[] tagBytes;
            using (var memoryStream = new MemoryStream())
            {
                var tagSplit = tagName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < tagSplit.Length; j++)
                {
                    if (!Regex.IsMatch(tagSplit[j], @"^\d{1,}$"))// PLC离散量地址名避开纯数字，如0.0 格式的PLC离散量地址名
                    {
                        var index = string.Empty;
                        var subIndex0 = tagSplit[j].IndexOf('[');
                        var subIndex1 = tagSplit[j].IndexOf(']');
                        if (subIndex0 > 0 && subIndex1 > 0 && subIndex1 > subIndex0)
                        {
                            index = tagSplit[j].Substring(subIndex0 + 1, subIndex1 - subIndex0 - 1);
                            tagSplit[j] = tagSplit[j].Substring(0, subIndex0);

                        }
                        memoryStream.WriteByte(0x91);
                        memoryStream.WriteByte((byte)tagSplit[j].Length);

                        byte[] buffer = Encoding.UTF8.GetBytes(tagSplit[j]);
                        memoryStream.Write(buffer, 0, buffer.Length);

                        if (buffer.Length % 2 == 1) //补0
                        {
                            memoryStream.WriteByte(0);
                        }
                        if (!string.IsNullOrEmpty(index))
                        {
                            foreach (var item in index.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                int k = Convert.ToInt32(item);
                                if (k < 256)
                                {
                                    memoryStream.WriteByte(0x28);
                                    memoryStream.WriteByte((byte)k);
                                }
                                else
                                {
                                    memoryStream.WriteByte(0x29);
                                    memoryStream.WriteByte(0x00);
                                    memoryStream.WriteByte(BitConverter.GetBytes(k)[0]);
                                    memoryStream.WriteByte(BitConverter.GetBytes(k)[1]);
                                }
                            }
                        }
                    }
                }
                tagBytes = memoryStream.ToArray();
            }
            return tagBytes.ToList(); 
        }
    }
}
