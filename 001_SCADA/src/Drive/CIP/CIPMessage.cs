/*
 * Decodes a CIP read reply into CipMessageItem values. Decoding first builds a CIPHeader from the
 * raw bytes. If its status is 0, it reads the service reply at fixed offsets: a multiple-service
 * reply is cut into one item per requested tag using its offset table, and any other reply from
 * offset 38 becomes a single item. Each CipMessageItem reads its data type code and converts its
 * payload into integers, 64-bit values or a string. Any failure stops decoding and leaves the
 * reason in ErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.Drive.CIP
{
    class CIPMessage : BaseMessage
    {
        public List<CIPRequestItem> Tags { get; set; }
        public CIPHeader cIPHeader { get; set;}
        /// <summary>
        /// Filled by Decoding; for a multiple-service reply the items are in the same order as
        /// Tags.
        /// </summary>
        public List<CipMessageItem> MessageItems { get; set; } = new List<CipMessageItem>();
        public CIPMessage(BaseProtocol protocol, RegArea regArea) : base(protocol,regArea)
        {
            
        }
        public override void Decoding(List<byte> responseMsg)
        {      
            cIPHeader = new CIPHeader(responseMsg);
            // A null header fails every status comparison and ends in the unknown-error message.
            if (cIPHeader?.Status == 0)
            {
                // 43 bytes is the minimum that still contains the reply status byte at index 42,
                // which the single-item branch reads.
                if (responseMsg.Count < 43)
                {
                    ErrorMsg = "收到的CIP响应数据长度不正确";
                    return;
                }
                int offset = 38;
                // A word at 40 equal to 0x8A is the reply, with its 0x80 bit set, to the 0x0A
                // multiple-service request built by CIPRequestMessage.
                if (BitConverter.ToUInt16(responseMsg.ToArray(), 40) == 0x8A)//如果是多个数据
                {
                    offset = 44;
                    byte[] data = responseMsg.ToArray();
                    if (data.Length < offset + 2)
                    {
                        ErrorMsg = "收到的CIP响应数据长度不正确";
                        return;
                    }
                    // The item count at 44 is followed by one 2-byte offset per item, each
                    // measured from byte 44. The count may not exceed the number of Tags, so
                    // Tags[i] below is always valid.
                    ushort count =BitConverter.ToUInt16(data, offset);
                    if (count > (Tags?.Count ?? 0) || data.Length < (offset + 2) + count * 2)
                    {
                        ErrorMsg = "收到的CIP响应数据长度不正确";
                        return;
                    }
                    for (int i = 0; i <count; i++)
                    {
                        // Each item runs from its own offset to the next item's offset, and the
                        // last item runs to the end of the data. With count 2 and offsets 6 and
                        // 20, item 0 is bytes 50..63 and item 1 starts at 64.
                        int start = BitConverter.ToUInt16(data,(offset+2)+i*2)+ offset;
                        int end = (i==count-1)? data.Length : BitConverter.ToUInt16(data, (offset + 4) + i * 2)+ offset;
                        if (start > end || end > data.Length)
                        {
                            ErrorMsg = "收到的CIP响应数据长度不正确";
                            return;
                        }
                        MessageItems.Add(new CipMessageItem(data.Skip(start).Take(end-start).ToArray(),false) { Tag = Tags[i] });
                    }
                }
                else//单个数据
                {
                    // In a single reply the general status sits at byte 42; 0 means success, and
                    // any other value is mapped to ErrorMsg below.
                    var status = responseMsg[42];
                    if (status == 0)
                    {
                        // The item starts at 38 and isSignal shifts its reads by 2, so the type
                        // code is read at 44 and the values start at 46.
                        var msgItem = new CipMessageItem(responseMsg.Skip(offset).ToArray(),true);
                        MessageItems.Add(msgItem);
                        return;
                    }
                    switch (status)
                    {
                        case 0x00:
                            break;
                        case 0x04://它没有正确生成或匹配标记不存在
                            ErrorMsg = "它没有正确生成或匹配标记不存在";
                            break;
                        case 0x05://引用的特定项（通常是实例）无法找到。
                            ErrorMsg = "引用的特定项（通常是实例）无法找到。";
                            break;
                        case 0x06://请求的数据量不适合响应缓冲区。 发生了部分数据传输。
                            ErrorMsg = "请求的数据量不适合响应缓冲区。 发生了部分数据传输。";
                            break;
                        case 0x0A://尝试处理其中一个属性时发生错误。
                            ErrorMsg = "尝试处理其中一个属性时发生错误。";
                            break;
                        case 0x13://命令中没有提供足够的命令数据/参数来执行所请求的服务。
                            ErrorMsg = "命令中没有提供足够的命令数据/参数来执行所请求的服务。";
                            break;
                        case 0x1C://与属性计数相比，提供的属性数量不足。
                            ErrorMsg = "与属性计数相比，提供的属性数量不足。";
                            break;
                        case 0x1E: //此服务中的服务请求出错。
                            ErrorMsg = "此服务中的服务请求出错。";
                            break;
                        case 0x26://IOI字长与处理的IOI数量不匹配。
                            ErrorMsg = "IOI字长与处理的IOI数量不匹配。";
                            break;
                        default:
                            ErrorMsg = "未知错误";
                            break;
                    }
                }
            }
            else if (cIPHeader?.Status == 0x01)
            {
                ErrorMsg = "发送方发出了无效或不受支持的封装命令";
            }
            else if (cIPHeader?.Status == 0x02)
            {
                ErrorMsg = "接收器中的内存资源不足，无法处理命令";
            }
            else if (cIPHeader?.Status == 0x03)
            {
                ErrorMsg = "封装消息的数据部分中的数据格式不正确";
            }
            else if (cIPHeader?.Status == 0x64)
            {
                ErrorMsg = "违规的session handle";
            }
            else if (cIPHeader?.Status == 0x65)
            {
                ErrorMsg = "目标收到长度无效的消息";
            }
            else if (cIPHeader?.Status == 0x69)
            {
                ErrorMsg = "不支持的封装协议修订";
            }
            else
            {
                ErrorMsg = "收到未知的CIP消息错误";
            }
        }
    }
    /// <summary>
    /// Holds one decoded reply item. Bool, Byte and 16-bit values go to Data, 32-bit values go to
    /// both Data and Int32, 64-bit values go only to Int64, and any other type goes to String.
    /// </summary>
    class CipMessageItem
    {
        public string String { get; set; }
        public List<Int32> Data { get; set; } = new List<int>();
        public List<Int32> Int32 { get; set; } = new List<Int32>();
        public List<Int64> Int64 { get; set; } = new List<Int64>();
        /// <summary>
        /// 请求是否成功
        /// </summary>
        public bool IsSuccess { get; set; }
        public CipDataType CipDataType { get; set; }
        /// <summary>
        /// cip 点位信息
        /// </summary>
        public CIPRequestItem Tag { get; set; }
        /// <summary>
        /// 构造一个单独的cip 响应值
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="isSignal"></param>
        public CipMessageItem(byte[] bytes,bool isSignal)
        {
            // Within an item the type code is at 4 and the values start at 6; a single reply
            // carries 2 extra leading bytes, so isSignal adds 2. Too-short input leaves every list
            // empty and CipDataType at its default.
            int offset = isSignal ? 2 : 0;
            if (bytes == null || bytes.Length < 6 + offset)
            {
                return;
            }
            var data = bytes[offset];
            var type = BitConverter.ToInt16(bytes,2+offset);
            CipDataType = (CipDataType)bytes[4 + offset];
            var Newdata = bytes.Skip(6+offset).ToArray();

            if (this.CipDataType == CipDataType.Bool)
            {
                foreach (var item in Newdata)
                {
                    var value = item== 0x00 ? 0 : 1;
                    Data.Add(value);
                }
                return;
            }
            if (CipDataType == CipDataType.Byte)
            {
                foreach (var item in Newdata)
                {
                    Data.Add(item);
                }
                return;
            }
            if (CipDataType == CipDataType.Short || this.CipDataType == CipDataType.UShort)
            {
                // Values are read in whole steps, so a trailing partial value is ignored.
                for (int i = 0; i + 2 <= Newdata.Length; i+=2)
                {
                    int value = CipDataType == CipDataType.UShort ? (int)BitConverter.ToUInt16(Newdata, i) : BitConverter.ToInt16(Newdata, i);
                    Data.Add(value);
                }
                return;
            }

            if (this.CipDataType == CipDataType.Int
                  || this.CipDataType == CipDataType.UInt
                || this.CipDataType == CipDataType.Float)
            {
                // A Float is kept as its raw 32-bit pattern in an int and is not converted to a
                // number.
                for (int i = 0; i + 4 <= Newdata.Length; i += 4)
                {
                    Int32 value = BitConverter.ToInt32(Newdata, i);
                    Data.Add(value);
                    Int32.Add(value);
                }
                return;
            }

            if (this.CipDataType == CipDataType.Double
                || this.CipDataType == CipDataType.Long
                || this.CipDataType == CipDataType.ULong)
            {
                for (int i = 0; i + 8 <= Newdata.Length; i += 8)
                {
                    Int64 value = BitConverter.ToInt64(Newdata, i);
                    Int64.Add(value);
                }
                return;
            }
            // Any type code not handled above is treated as a string. Its length byte sits at
            // index 2 of the payload and the text starts at 6, clipped to the bytes present, so a
            // 10-byte payload with length 7 yields 4 characters.
            this.CipDataType = CipDataType.String;
            {
                if (Newdata.Length >= 6)
                {
                    int strLen = Math.Min(Newdata[2], Newdata.Length - 6);
                    String = Encoding.ASCII.GetString(Newdata.ToArray(),6, strLen);
                }
            }
        }
     
    }
}
