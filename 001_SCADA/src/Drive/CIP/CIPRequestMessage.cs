/*
 * Wraps one or more tag reads into one CIP request. With one tag it returns that tag's request
 * unchanged. Otherwise it writes the 0x0A service header, the item count and an offset table, then
 * appends each tag request and patches that request's offset into the table.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SCADA.Drive.CIP
{
    /// <summary>
    /// 请求cip 消息, 向支持CIP的plc 发送读取数据的包
    /// </summary>
    class CIPRequestMessage
    {
        public List<CIPRequestItem> Tags { get; set; }
        public Byte ServiceFlag { get; set; } = 0x0A;
        public Byte RequestPathSize { get; set; } = 0x02;
        public uint RequestPath { get; set; } = 0x01240220;

        public List<byte> Encoding()
        {
            List<byte> source = new List<byte>();
            if (Tags.Count == 1)
            {
                source = Tags[0].Encoding();
            }
            else
            {
                ushort itemCount = (ushort)Tags.Count;
                //构造cip 数据
                source.Add(this.ServiceFlag);
                source.Add(this.RequestPathSize);
                source.AddRange(BitConverter.GetBytes(this.RequestPath));
                source.AddRange(BitConverter.GetBytes(itemCount));
                source.AddRange(new byte[itemCount*2]);
                //添加tag 信息
                for (int i = 0; i < Tags.Count; i++)
                {
                    var item = Tags[i];
                    // Offsets are written low byte first and measured from byte 6, where the item
                    // count sits. With two tags the table ends at byte 12, so the first offset is
                    // 6.
                    source[8+2 * i]=(byte)((source.Count - 6)&0xFF);
                    source[8+2 * i+1]=(byte)(((source.Count - 6)>>8)&0xFF);
                    source.AddRange(item.Encoding());
                }
            }
            return source;
        }
    }
}
