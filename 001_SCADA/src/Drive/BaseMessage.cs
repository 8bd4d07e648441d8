/*
 * Turns a raw device response into integer views for a protocol. A caller assigns MessageBody, and
 * the setter keeps the bytes, records their string form and hands them to the derived class's
 * Decoding. An empty body or any exception is routed into ErrorMsg, which is echoed to debug
 * output while the protocol's link is connected. Data holds the integers read per address, and
 * Short, Int32 and Int64 build lazily cached lists from it according to the area's address width
 * and byte-order settings, with Int32 reading through Short. Because each view is fixed on first
 * read, Data must be complete before any view is touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SCADA;
using SCADA.Comm;
namespace SCADA.Drive 
{
    /// <summary>
    /// Event arguments that carry one Alarm to a handler.
    /// </summary>
    public class AlarmTriggedEventArgs : System.EventArgs
    {
        public Alarm Alarm { get; set; }
    }
    /// <summary>
    /// 报文解析处理基类
    /// </summary>
    public abstract class BaseMessage
    {
        /// <summary>
        /// Backing list for MessageBody. It starts empty rather than null, so MessageHexStr has a
        /// list to format before any assignment.
        /// </summary>
        List<byte> _messageBody = new List<byte>();

        /// <summary>
        /// 实际地址读到的整数数组
        /// 可根据需要对字节序进行排序修改
        /// </summary>
        public List<int> Data { get; set; } = new List<int>();


        /// <summary>
        /// Caches for the Short, Int32 and Int64 views. Each is filled on first read and never
        /// cleared within this class, so a later change to Data does not reach a view already
        /// built.
        /// </summary>
        List<Int16> _short;
        List<int> _int32;
        List<Int64> _int64;
        string _errorMsg;



        /// <summary>
        /// 初始化协议数据解析对象
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="regArea"></param>
        public BaseMessage(BaseDevice protocol, RegArea regArea)
        {
            // Only Protocol and RegArea are set here, and ChildRegs stays null until assigned.
            // RegArea must be non-null before any integer view is read.
            Protocol = protocol;
            RegArea = regArea;
        }



        /// <summary>
        /// 子寄存地信息
        /// </summary>
        public Dictionary<string, RegInfo> ChildRegs { get; set; }

        /// <summary>
        /// 寄存地区
        /// </summary>
        public RegArea RegArea { get; set; }

        /// <summary>
        /// 按实际地址被读取的长度转换16位整数数组
        /// 只读
        /// </summary>
        public virtual List<Int16> Short
        {
            get
            {
                if (_short == null)
                {
                    List<Int16> tmpShort = new List<Int16>();
                    if (RegArea.AddressWidth == AddressWidth.AddressLayoutByte)
                    {
                        // One value is produced per address, not per pair: each index is joined
                        // with the one after it, so the windows overlap. With BA and Data = [0x12,
                        // 0x34, 0x56], the result is 0x3412, 0x5634, then 0x56 for the last byte,
                        // which has no partner and is cast alone.
                        for (int i = 0; i < Data.Count; i++)
                        {
                            if (RegArea.TowByteSeq == TowByteSeq.BA)
                            {
                                if (i + 1 < Data.Count)
                                {
                                    // BitConverter.GetBytes gives host-order bytes and ToInt16
                                    // reads the first two, so on a little-endian host this keeps
                                    // the low 16 bits of the sum. A pair whose high byte is 0x80
                                    // or more comes out negative.
                                    var d = BitConverter.GetBytes((Data[i + 1] << 8) + Data[i]);
                                    tmpShort.Add(BitConverter.ToInt16(d, 0));
                                }
                                else
                                {
                                    tmpShort.Add((Int16)Data[i]);
                                }
                            }
                            if (RegArea.TowByteSeq == TowByteSeq.AB)
                            {
                                if (i + 1 < Data.Count)
                                {
                                    // AB puts the current byte high, so [0x12, 0x34] gives 0x1234
                                    // at index 0. A TowByteSeq other than BA or AB adds nothing
                                    // for byte-wide areas.
                                    var d = BitConverter.GetBytes((Data[i] << 8) + Data[i + 1]);
                                    tmpShort.Add(BitConverter.ToInt16(d, 0));
                                }
                                else
                                {
                                    tmpShort.Add((Int16)Data[i]);
                                }
                            }
                        }
                    }
                    // Word-wide entries already hold one 16-bit value each, so they are only
                    // narrowed. Any width other than byte or 16-bit leaves the list empty.
                    if (RegArea.AddressWidth == AddressWidth.AddressLayoutInt16)
                    {
                        Data.ForEach(t => tmpShort.Add((Int16)t));
                    }
                    _short = tmpShort;
                }
                return _short;
            }
        }


        /// <summary>
        /// 按实际地址被读取的长度转换32位整数数组
        /// 可重写
        /// </summary>
        public virtual List<Int32> Int32
        {
            get
            {
                if (_int32 == null)
                {
                    // The offset to the second half is 16 divided by the width's integer value. A
                    // value of 16 pairs Short[i] with Short[i + 1], and a value of 8 pairs it with
                    // Short[i + 2].
                    int wordOf32Len = 16 / (int)RegArea.AddressWidth;
                    List<Int32> tmpInt32 = new List<int>();
                    if (RegArea.AddressWidth == AddressWidth.AddressLayoutInt16 || RegArea.AddressWidth == AddressWidth.AddressLayoutByte)
                    {
                        // Again one result is produced per index. An entry whose partner lies past
                        // the end is added as its own sign-extended 16-bit value, and a
                        // FourByteSeq other than CDAB or ABCD adds nothing.
                        for (int i = 0; i < Short.Count; i++)
                        {
                            if (RegArea.FourByteSeq == FourByteSeq.CDAB)
                            {
                                if (i + wordOf32Len < Short.Count)
                                {
                                    // CDAB places Short[i] in the low half: Short = [0x0001,
                                    // 0x0002] gives 0x00020001 at index 0.
                                    var d = BitConverter.GetBytes(Short[i]);
                                    d = d.Concat(BitConverter.GetBytes(Short[i + wordOf32Len])).ToArray();
                                    tmpInt32.Add(BitConverter.ToInt32(d, 0));
                                }
                                else
                                {
                                    tmpInt32.Add(Short[i]);
                                }

                            }
                            else if (RegArea.FourByteSeq == FourByteSeq.ABCD)
                            {
                                if (i + wordOf32Len < Short.Count)
                                {
                                    // ABCD places Short[i] in the high half, so the same input
                                    // gives 0x00010002.
                                    var d = BitConverter.GetBytes(Short[i + wordOf32Len]);
                                    d = d.Concat(BitConverter.GetBytes(Short[i])).ToArray();
                                    tmpInt32.Add(BitConverter.ToInt32(d, 0));
                                }
                                else
                                {
                                    tmpInt32.Add(Short[i]);
                                }

                            }

                        }
                    }
                    if (RegArea.AddressWidth == AddressWidth.AddressLayoutInt32)
                    {
                        for (int i = 0; i < Data.Count; i++)
                        {
                            tmpInt32.Add(Data[i]);
                        }
                    }

                    _int32 = tmpInt32;
                }
                return _int32;
            }
            // Assignments are accepted and dropped, and the getter always derives the list.
            set
            {

            }
        }

        /// <summary>
        /// 按实际地址被读取的长度转换64位整数数组
        /// 可重写
        /// </summary>
        public virtual List<Int64> Int64
        {
            get
            {
                if (_int64 == null)
                {
                    // wordLen is how many Data entries make eight bytes, and wordOfByteLen is how
                    // many low bytes each entry contributes. With a width value of 16 these are 4
                    // and 2, with 8 they are 8 and 1, and with 32 they are 2 and 4.
                    int wordLen = 64 / (int)RegArea.AddressWidth;
                    int wordOfByteLen = (int)RegArea.AddressWidth / 8;
                    List<Int64> tmpInt64 = new List<long>();

                    if (RegArea.AddressWidth == AddressWidth.AddressLayoutByte || RegArea.AddressWidth == AddressWidth.AddressLayoutInt16 || RegArea.AddressWidth == AddressWidth.AddressLayoutInt32)
                    {
                        // For each index, the next wordLen entries are gathered in order, each as
                        // its low bytes on a little-endian host. Near the end fewer entries exist,
                        // and the eight bytes are completed with trailing zeros.
                        for (int i = 0; i < Data.Count; i++)
                        {
                            List<byte> byte8 = new List<byte>();
                            for (int j = 0; j < wordLen; j++)
                            {
                                if (i + j < Data.Count)
                                {
                                    byte8.AddRange(BitConverter.GetBytes(Data[i + j]).Take(wordOfByteLen));
                                }
                            }
                            var curLen = byte8.Count;
                            for (int j = 0; j < 8 - curLen; j++)
                            {
                                byte8.Add(0);
                            }
                            // With 16-bit words and Data = [1, 2, 3, 4], the bytes 01 00 02 00 03
                            // 00 04 00 are regrouped as words 4, 3, 2, 1, giving
                            // 0x0001000200030004. Other widths skip the regrouping and keep
                            // Data[i] in the lowest bytes.
                            if (RegArea.OCTByteSeq == OCTByteSeq.ABCDEFGH)
                            {
                                // Words high first, as the writes lay a 64-bit value out and as Int32 reads ABCD.
                                if (wordOfByteLen == 2)
                                    byte8 = Enumerable.Range(0, 4).Reverse().SelectMany(w => byte8.Skip(w * 2).Take(2)).ToList();
                                tmpInt64.Add(BitConverter.ToInt64(byte8.ToArray(), 0));
                            }
                            else
                            {
                                // Any other OCTByteSeq reverses all eight bytes, so the same input
                                // reads as 0x0100020003000400.
                                byte8.Reverse();
                                tmpInt64.Add(BitConverter.ToInt64(byte8.ToArray(), 0));
                            }
                        }
                    }

                    _int64 = tmpInt64;
                }
                return _int64;
            }
            set
            {

            }
        }


        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMsg
        {
            get { return _errorMsg; }
            set
            {
                _errorMsg = value;
                // The message is stored in every case but printed only while the connection
                // reports Connected. The null-conditional chain keeps a missing Protocol or Comm
                // from throwing here.
                if (Protocol?.Comm?.ConnectState == ConnectStates.Connected)
                    ScadaExtersion.PrintDebugLine(string.Format("[{0}({1})({2})] {3}", Protocol, this.GetType(), Protocol.Comm.CommInfo, _errorMsg));

            }
        }

        /// <summary>
        /// 报文字符串
        /// </summary>
        public string MessageStr { get; protected set; }

        /// <summary>
        /// 解析报文体
        /// </summary>
        public List<byte> MessageBody
        {
            get
            {
                return _messageBody;
            }
            set
            {
                try
                {
                    // The list is stored before decoding, so MessageBody and MessageHexStr reflect
                    // it even when Decoding then fails.
                    _messageBody = value;
                    // Null and empty both count as no data: Decoding is skipped and only ErrorMsg
                    // is set.
                    if (_messageBody?.Count > 0)
                    {
                        MessageStr = value.ListToString();
                        Decoding(value);
                    }
                    else
                    {
                        // This reads Protocol.Comm without null checks, so if either is null the
                        // exception is caught below and its text becomes ErrorMsg.
                        ErrorMsg = Protocol.GetType().Name + " " + Protocol.Comm.CommInfo + "收到的数据为空";
                    }


                }
                catch (Exception er)
                {
                    // Failures are logged and kept in ErrorMsg rather than rethrown, so callers
                    // learn of a failed decode only through ErrorMsg.
                    ScadaExtersion.Print(er);
                    ErrorMsg = er.Message;
                }
            }

        }


        /// <summary>
        /// 报文数据字节组
        /// </summary>
        public List<byte> DataBody { get; protected set; }

        /// <summary>
        /// 协议
        /// </summary>
        public BaseDevice Protocol { get; protected set; }

        /// <summary>
        /// 解析报文体数据
        /// </summary>
        /// <param name="responseMsg"></param>
        public abstract void Decoding(List<byte> responseMsg);


        /// <summary>
        /// Formats the stored body as hex on every read instead of caching it.
        /// </summary>
        public string MessageHexStr
        {
            get { return MessageBody.ByteToHexStr(); }
        }
    }
}
