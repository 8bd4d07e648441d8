/*
 * Converts one SECS-II item tree to and from its wire bytes, and prints it as indented text. On
 * the wire, each item starts with a header byte. Its high six bits hold the format code and its
 * low two bits say how many length bytes follow (one to three, big-endian). The list-taking
 * constructor runs the recursive Decoding, which passes one offset by ref so each nested call
 * moves it past the bytes it used. Encoding builds each node's data from its children first, then
 * puts the header in front, and Format prints one tab per nesting depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace SCADA.SECS
{
    /// <summary>
    /// 序列消息体
    /// </summary>
    public class MessageBody
    {
        #region 构造函数
        /// <summary>
        /// Used by Decoding to create each node and by callers that build a tree by hand before
        /// calling Encoding.
        /// </summary>
        public MessageBody()
        {

        }
        /// <summary>
        /// 通过的TCP底层接收到的内容解码为SECS 的消息
        /// </summary>
        /// <param name="bytes">待解释的数值</param>
        public MessageBody(List<byte> bytes)
        {
            // Decoding starts at offset 0 and reads exactly one top-level item; any bytes after
            // that item are ignored.
            int shift = 0;
            // Decoding returns a new node, so its properties are copied onto this instance one by
            // one.
            var msg = this.Decoding(bytes, ref shift);
            if (msg != null)
            {
                this.SubMessageBody = msg.SubMessageBody;
                this.Message = msg.Message;
                this.FormatCode = msg.FormatCode;
                this.BodyItemCount = msg.BodyItemCount;
                this.BodyItemCountByteCount = msg.BodyItemCountByteCount;
            }
            else
            {
                // Null or empty input leaves FormatCode, Message and SubMessageBody at their
                // defaults with a count of 0.
                this.BodyItemCount = 0;
            }
        }
        #endregion



        /// <summary>
        /// 解码实现
        /// </summary>
        /// <param name="bytes">SECS-II 消息段</param>
        /// <param name="shift">偏移量</param>
        /// <returns>一个SECS-II 子消息段</returns>
        private MessageBody Decoding(List<byte> bytes, ref int shift)
        {
            // Only the constructor can reach the null branch; nested calls get the same non-empty
            // list and fail in the range checks instead.
            if (bytes?.Count > 0)
            {
                // Deeply nested lists recurse once per level; this throws
                // InsufficientExecutionStackException before the process runs out of stack.
                RuntimeHelpers.EnsureSufficientExecutionStack();
                // The offset must point at a header byte inside the list.
                if (shift < 0 || shift >= bytes.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(bytes), "消息长度不足");
                }
                // Example: header 0x41 gives format code 0x41 >> 2 = 0x10 and 0x41 & 3 = 1 length
                // byte.
                MessageBody body = new MessageBody()
                {
                    //第1个字节 = 格式码（高6位）+ 长度字节数
                    FormatCode = (SECSFormatCode)(bytes[shift] >> 2),//>> 2：只取高6位）
                    BodyItemCountByteCount = bytes[shift] & 3,//& 3：只取低2位）
                };
                // Makes sure the last length byte, at shift + BodyItemCountByteCount, exists; with
                // zero length bytes this only rechecks the header.
                if (shift + body.BodyItemCountByteCount >= bytes.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(bytes), "消息长度不足");
                }
                // The length bytes are big-endian, e.g. two bytes 0x01 0x2C give 256 + 44 = 300.
                // With zero length bytes the count stays 0.
                if (body.BodyItemCountByteCount == 3)
                {
                    body.BodyItemCount = (bytes[shift + 1] << 16) + (bytes[shift + 2] << 8) + bytes[shift + 3];
                }
                else if (body.BodyItemCountByteCount == 2)
                {
                    body.BodyItemCount = (bytes[shift + 1] << 8) + (bytes[shift + 2]);
                }
                else if (body.BodyItemCountByteCount == 1)
                {
                    body.BodyItemCount = bytes[shift + 1];
                }
                // Moves the offset past the header and length bytes, to the first data byte or
                // first child.
                shift = shift + 1 + body.BodyItemCountByteCount;
                // For a list the count is the number of child items, not bytes. Each child needs
                // at least one byte, so a count larger than the bytes left cannot fit and is
                // rejected early.
                if (body.FormatCode == SECSFormatCode.List)
                {
                    //此时列表消息表示它有多少个列表项,而不是整个数组的数量
                    //每个列表项至少占用1个字节
                    if (body.BodyItemCount > bytes.Count - shift)
                    {
                        throw new ArgumentOutOfRangeException(nameof(bytes), "消息长度不足");
                    }
                    body.SubMessageBody = new List<MessageBody>();
                    // Each recursive call moves the shared offset, so the next child is read right
                    // after the one before it.
                    for (int itemIndex = 0; itemIndex < body.BodyItemCount; itemIndex++)
                    {
                        var subBody = this.Decoding(bytes, ref shift);
                        body.SubMessageBody.Add(subBody);
                    }
                }
                else //最小单位的消息项
                {
                    var subBytes = bytes.Skip(shift).Take(body.BodyItemCount).ToList();
                    if (body.FormatCode == SECSFormatCode.JIS8)
                    {
                        // JIS-8 items stop decoding of the whole message with an exception.
                        throw new Exception("JSI-8 的解码没有实现");
                    }
                    else if (body.FormatCode == SECSFormatCode.Bin)
                    {
                        body.Message = subBytes;
                    }
                    else if (body.FormatCode == SECSFormatCode.Boolean)
                    {
                        // Any non-zero first byte means true; an empty item gives the default 0
                        // from FirstOrDefault, so false.
                        body.Message = Convert.ToBoolean(subBytes.FirstOrDefault());
                    }
                    else if (body.FormatCode == SECSFormatCode.String)
                    {
                        body.Message = System.Text.Encoding.UTF8.GetString(subBytes.ToArray());
                    }
                    else if (body.FormatCode == SECSFormatCode.Int64)
                    {
                        // The wire order is big-endian; reversing the bytes puts them in the order
                        // BitConverter reads on a little-endian machine. The same reversal is used
                        // for every multi-byte number below.
                        body.Message = BitConverter.ToInt64(subBytes.ToArray().Reverse().ToArray(), 0);
                    }
                    else if (body.FormatCode == SECSFormatCode.Int32)
                    {
                        body.Message = BitConverter.ToInt32(subBytes.ToArray().Reverse().ToArray(), 0);
                    }
                    else if (body.FormatCode == SECSFormatCode.Int16)
                    {
                        body.Message = BitConverter.ToInt16(subBytes.ToArray().Reverse().ToArray(), 0);
                    }
                    else if (body.FormatCode == SECSFormatCode.SByte)
                    {
                        // First throws on an empty item, as does the Byte branch.
                        body.Message = (sbyte)subBytes.First();
                    }
                    else if (body.FormatCode == SECSFormatCode.Double)
                    {
                        body.Message = BitConverter.ToDouble(subBytes.ToArray().Reverse().ToArray(), 0);
                    }
                    else if (body.FormatCode == SECSFormatCode.Float)
                    {
                        body.Message = BitConverter.ToSingle(subBytes.ToArray().Reverse().ToArray(), 0);
                    }
                    else if (body.FormatCode == SECSFormatCode.UInt64)
                    {
                        body.Message = BitConverter.ToUInt64(subBytes.ToArray().Reverse().ToArray(), 0);
                    }
                    else if (body.FormatCode == SECSFormatCode.UInt32)
                    {
                        body.Message = BitConverter.ToUInt32(subBytes.ToArray().Reverse().ToArray(), 0);
                    }
                    else if (body.FormatCode == SECSFormatCode.UInt16)
                    {
                        body.Message = BitConverter.ToUInt16(subBytes.ToArray().Reverse().ToArray(), 0);
                    }
                    else if (body.FormatCode == SECSFormatCode.Byte)
                    {
                        body.Message = subBytes.First();
                    }
                    // Leaves the offset just past this item's data, where the next sibling begins.
                    shift = shift + (subBytes.Count);
                }
                return body;
            }
            else
            {
                return null;
            }
        }

        #region 属性
        /// <summary>
        /// 格式码:表示这一段子消息的数据类型
        /// </summary>
        public SECSFormatCode FormatCode { get; set; }
        /// <summary>
        /// 长度字节数:表示长度占用的字节数(1-3个字节)
        /// </summary>
        public int BodyItemCountByteCount { get; private set; } = 0;
        /// <summary>
        /// 长度:列表的子项个数或数据的字节数
        /// </summary>
        public int BodyItemCount { get; set; } = 0;
        /// <summary>
        /// 子消息集合
        /// </summary>
        public List<MessageBody> SubMessageBody { get; set; }
        /// <summary>
        /// 子消息中的文本信息:一个子消息的元素或项
        /// </summary>
        public dynamic Message { get; set; }
        #endregion

        #region 编码实现
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns>编码后的消息</returns>
        public virtual List<byte> Encoding()
        {
            // Any non-empty child list forces this node to be a list, whatever FormatCode was
            // before, and resets the count to the number of children.
            if (this.SubMessageBody?.Count > 0)
            {
                this.FormatCode = SECSFormatCode.List;
                this.BodyItemCount = this.SubMessageBody.Count;//计算列表个数
            }
            List<byte> datas = new List<byte>();
            if (this.FormatCode == SECSFormatCode.List)
            {
                // Children are encoded recursively and joined in order; null entries are skipped
                // and add no bytes.
                for (int i = 0; i < this.BodyItemCount; i++)
                {
                    if (this.SubMessageBody[i] != null)
                        datas.AddRange(this.SubMessageBody[i].Encoding());
                }
            }
            else if (this.FormatCode == SECSFormatCode.JIS8)
                throw new Exception("JSI-8 的解码没有实现");
            else if (this.FormatCode == SECSFormatCode.Bin)
            {
                // For Bin, Message must hold a byte sequence, such as the List<byte> that Decoding
                // stores.
                datas.AddRange((IEnumerable<byte>)(dynamic)this.Message);
            }
            else if (this.FormatCode == SECSFormatCode.Boolean)
            {
                datas.Add((dynamic)this.Message == true ? (byte)1 : (byte)0);
            }
            else if (this.FormatCode == SECSFormatCode.String)
            {
                // Convert.ToString turns a null Message into an empty string, which encodes as
                // zero data bytes.
                datas.AddRange(System.Text.Encoding.UTF8.GetBytes(Convert.ToString((object)this.Message)));
            }
            else if (this.FormatCode == SECSFormatCode.Int64)
            {
                // The GetBytes overload is picked at run time from Message's actual type, so a
                // long gives 8 bytes but an int stored under Int64 gives only 4. The same holds
                // for every numeric branch below.
                datas.AddRange(((byte[])BitConverter.GetBytes((dynamic)this.Message)).Reverse());
            }
            else if (this.FormatCode == SECSFormatCode.Int32)
            {
                datas.AddRange(((byte[])BitConverter.GetBytes((dynamic)this.Message)).Reverse());
            }
            else if (this.FormatCode == SECSFormatCode.Int16)
            {
                datas.AddRange(((byte[])BitConverter.GetBytes((dynamic)this.Message)).Reverse());
            }
            else if (this.FormatCode == SECSFormatCode.SByte)
            {
                // Two's complement is kept, e.g. -1 is written as 0xFF.
                datas.Add((byte)(sbyte)(dynamic)this.Message);
            }
            else if (this.FormatCode == SECSFormatCode.Double)
            {
                datas.AddRange(((byte[])BitConverter.GetBytes((dynamic)this.Message)).Reverse());
            }
            else if (this.FormatCode == SECSFormatCode.Float)
            {
                datas.AddRange(((byte[])BitConverter.GetBytes((dynamic)this.Message)).Reverse());
            }
            else if (this.FormatCode == SECSFormatCode.UInt64)
            {
                datas.AddRange(((byte[])BitConverter.GetBytes((dynamic)this.Message)).Reverse());
            }
            else if (this.FormatCode == SECSFormatCode.UInt32)
            {
                datas.AddRange(((byte[])BitConverter.GetBytes((dynamic)this.Message)).Reverse());
            }
            else if (this.FormatCode == SECSFormatCode.UInt16)
            {
                datas.AddRange(((byte[])BitConverter.GetBytes((dynamic)this.Message)).Reverse());
            }
            else if (this.FormatCode == SECSFormatCode.Byte)
            {
                datas.Add((byte)(dynamic)this.Message);
            }
            // Non-list items count data bytes, while lists keep the child count set above.
            if (this.FormatCode != SECSFormatCode.List)
                this.BodyItemCount = datas.Count;
            // Example: 300 is at least 0x100 and at most 0xFFFF, so two length bytes. Counts above
            // 0xFFFFFF still get three bytes, and only their low 24 bits are written.
            if (this.BodyItemCount < 0x100)
            {
                this.BodyItemCountByteCount = 1;
            }
            else if (this.BodyItemCount >= 0x100 && this.BodyItemCount <= 0xffff)
            {
                this.BodyItemCountByteCount = 2;
            }
            else
            {
                this.BodyItemCountByteCount = 3;
            }
            List<byte> bytes = new List<byte>();
            // 第1个字节 = 格式码（高6位）+ 长度字节数
            bytes.Add((byte)((byte)this.FormatCode << 2 | this.BodyItemCountByteCount));//<<2：将高6位变为有效值
            // Writes the length big-endian, e.g. 300 becomes 0x01 0x2C, matching how Decoding
            // reads it back.
            if (this.BodyItemCountByteCount == 1)
            {
                bytes.Add((byte)this.BodyItemCount);
            }
            else if (this.BodyItemCountByteCount == 2)
            {
                bytes.Add((byte)(this.BodyItemCount >> 8));
                bytes.Add((byte)(this.BodyItemCount & 0xFF));
            }
            else if (this.BodyItemCountByteCount == 3)
            {
                bytes.Add((byte)(this.BodyItemCount >> 16));
                bytes.Add((byte)(this.BodyItemCount >> 8));
                bytes.Add((byte)(this.BodyItemCount));
            }
            // The header and length come first, then the data or the encoded children.
            bytes.AddRange(datas);
            return bytes;
        }
        #endregion

        #region Body
        /// <summary>
        /// 人类比较容易阅读的编码实现
        /// </summary>
        public StringBuilder Format(int deepth = 0)
        {
            // Guards the recursion through nested lists, as in Decoding.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            var strb = new StringBuilder();
            // A list with no children prints nothing at all, not even its brackets.
            if (this.FormatCode == SECSFormatCode.List)
            {
                if (this.SubMessageBody?.Count > 0)
                {
                    strb.Append(new string('\t', deepth));
                    strb.Append("<" + SECSEx.ToString(this.FormatCode) + ",");
                    strb.Append(string.Format("{0}\r\n", this.SubMessageBody.Count));
                    // The loop runs BodyItemCount times while the header prints
                    // SubMessageBody.Count, so the two must agree, as they do after Decoding or
                    // Encoding.
                    for (int i = 0; i < this.BodyItemCount; i++)
                    {
                        strb.Append(this.SubMessageBody[i].Format(deepth + 1));
                    }
                    strb.Append(new string('\t', deepth));
                    strb.Append(">\r\n");
                }
            }
            else
            {
                strb.Append(new string('\t', deepth));
                strb.Append("<" + SECSEx.ToString(this.FormatCode) + ",");
                // Binary data prints as hex with no separators, e.g. bytes 0x0A 0xFF become
                // "0AFF".
                if (this.FormatCode == SECSFormatCode.Bin)
                {
                    StringBuilder strMsg = new StringBuilder();
                    ((IEnumerable<byte>)(dynamic)this.Message).ToList().ForEach(t => strMsg.Append(t.ToString("X2")));
                    strb.Append(string.Format("{0} '{1}'>\r\n", this.BodyItemCount, strMsg));
                }
                else
                {
                    // The number printed is BodyItemCount, the data length in bytes, so an Int32
                    // item shows 4 before its value.
                    strb.Append(string.Format("{0} '{1}'>\r\n", this.BodyItemCount, Convert.ToString((object)this.Message)));
                }
            }
            return strb;
        }
        #endregion
    }
}
