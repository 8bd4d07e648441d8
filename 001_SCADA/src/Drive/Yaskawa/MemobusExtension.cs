/*
 * Implements Yaskawa's extended Memobus over TCP. CreateCmd turns a tag into a MemobusCmd, whose
 * Encoding builds a body of function codes, area, address, length and optional write data. It
 * prefixes the body's 2-byte size and then a 12-byte Header218 carrying the total frame length.
 * SendCmd sends the frame under the Comm lock, reads a 12-byte head, and parses it with Header218
 * to learn how much follows. MemobusMessage then locates the data by the reply's sub function
 * code, or maps a short error reply to a message.
 */
using SCADA.Attr;
using SCADA.Comm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SCADA.Drive.Yaskawa
{
    /// <summary>
    /// Memobus Extension协议
    /// </summary>
    [Company("安川电机(Yaskawa)")]
    [DisplayName("YASKAWA(Memobus Extension)")]
    [Description("此协议支持安川PLC使用扩展Memobus通信")]
    [DefaultCommWay(typeof(TcpComm), IPAddress = "192.168.1.1", Port = 10000)]
    public class MemobusExtension : BaseYaskawaProtocol
    {
        /// <summary>
        /// A null or empty string selects device address 0. Anything else must parse as an integer,
        /// or int.Parse throws.
        /// </summary>
        public MemobusExtension(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address)) { }

        public MemobusExtension(IComm comm, int address = 1) : base(comm, address)
        {
            TargetDevice = nameof(MemobusExtension);
            CodeType = CodeType.Bin;
            // Sets OnceReadCnt for every area: 8192 for bit-layout areas and 1024 for all others.
            foreach (var item in RegAreas)
            {
                if (item.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    item.OnceReadCnt = 2048 * 4;
                }
                else
                {
                    item.OnceReadCnt = 1024;
                }
            }
        }

        /// <summary>
        /// 将具体协议的命令对象转换为BaseComomd命名对象
        /// </summary>
        /// <param name="tagName">tag数据项的名称</param>
        /// <param name="dataDirect">数据的读写方向</param>
        /// <param name="dataLength">数据的长度</param>
        /// <returns></returns>
        protected override BaseCmd CreateCmd(string tagName, DataDirect dataDirect = DataDirect.Read, int dataLength = 1)
        {
            var regArea = GetRegArea(TagExtersion.AreaParse(tagName));
            var address = 0;
            // Bit-layout areas convert a hex range start to a bit address, and other areas parse a
            // decimal address. Unlike the MP frames, MemobusCmd sends the bit address unshifted.
            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                address = GetMixHexAddress(TagExtersion.RangeParse(tagName, AddressType.HEX).Min);
            }
            else
            {
                address = TagExtersion.AddrParse(tagName, AddressType.DEC);
            }

            var cmd = new MemobusCmd()
            {
                DataDirect = dataDirect,
                RegArea = regArea,
                Address = address,
                DataLength = dataLength,
                DeviceAddress = DeviceAddress,

            };
            return cmd;
        }

        /// <summary>
        /// 发送和接收相应离散寄存器的命令
        /// </summary>
        /// <param name="cmd">写命令，可能有发送的数据</param>
        /// <returns>采集的数据</returns>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            var responseMsg = new MemobusMessage(this, cmd.RegArea);
            lock (Comm)
            {
                // The head is 12 bytes. Header218 reads the little-endian total length at offsets
                // 6 and 7, and the lambda subtracts the head from it, so a total of 30 yields 18.
                var dataBytes
                    = Comm.ReadBytes(cmd.Encoding(),
                    new ResponseInfo(ResponseType.LengthAndUnknownLength)
                    {
                        Length = 12,
                        ComputeLengthFromData =
                        (datas) =>
                        {
                            var head = new Header218(datas.ToList());
                            return head.Length - 12;
                        }
                    });
                // A null or empty result becomes an error message instead of a body.
                if (dataBytes?.Count > 0)
                {
                    responseMsg.MessageBody = dataBytes;
                }
                else
                {
                    responseMsg.ErrorMsg = "消息头不到12个字节";
                }
                return responseMsg;
            }
        }
    }

    /// <summary>
    /// 创建Memobus Extension的命令对象，并赋值相应属性
    /// </summary>
    class MemobusCmd : BaseCmd
    {
        /// <summary>
        /// Encoding assigns both codes when it builds the frame, overwriting any values set
        /// earlier.
        /// </summary>
        public MemobusMainFuntionCode MainFuntionCode { get; set; }
        public MemoBusSubFunctionCode SubFuntionCode { get; set; }

        /// <summary>
        /// 对不同格式的命令转换为byte数组
        /// </summary>
        /// <returns>编码之后的字节数组</returns>
        public override List<byte> Encoding()
        {
            // When IsCoded is true, the stored SendByte is returned unchanged instead of being
            // rebuilt.
            if (IsCoded == false)
            {
                MainFuntionCode = MemobusMainFuntionCode.Extend;
                // The sub function code depends on the direction and on whether the area holds
                // bits or words.
                if (DataDirect == DataDirect.Read)
                {
                    if (RegArea.RegDataType == RegDataType.Bit)
                    {
                        SubFuntionCode = MemoBusSubFunctionCode.ReadBit;
                    }
                    else
                    {
                        SubFuntionCode = MemoBusSubFunctionCode.ReadRegister;
                    }
                }
                else if (DataDirect == DataDirect.Write)
                {
                    if (RegArea.RegDataType == RegDataType.Bit)
                    {
                        SubFuntionCode = MemoBusSubFunctionCode.WritMulBit;
                    }
                    else
                    {
                        SubFuntionCode = MemoBusSubFunctionCode.WriteMulRegister;
                    }
                }
                var cmdBytes = new List<byte> { (byte)MainFuntionCode, (byte)SubFuntionCode, (byte)DeviceAddress, 0x00 }; //主功能码，子功能码，设备地址，预留
                // The area byte is the MemoBusAddressType value named by the area's first letter;
                // Enum.Parse throws for any other letter.
                cmdBytes.Add((byte)(MemoBusAddressType)
                    Enum.Parse(typeof(MemoBusAddressType), RegArea.AreaName.Substring(0, 1)));//访问类型: I D 或者M
                cmdBytes.Add(0x00); //预留
                // The address is sent as four bytes exactly as given, with no bit-to-word
                // conversion.
                cmdBytes.AddRange(BitConverter.GetBytes(Address));//寄存器首地址

                // Bit counts go out as a full four-byte value. Word areas send two bytes holding
                // the number of 16-bit words, so DataLength 3 with an AddressWidth value of 32
                // gives 6.
                if (RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    cmdBytes.AddRange(BitConverter.GetBytes(DataLength));//寄存器长度
                }
                else
                {
                    cmdBytes.AddRange(BitConverter.GetBytes(DataLength * (int)RegArea.AddressWidth / 8 / 2).Take(2));
                }

                if (DataDirect == DataDirect.Write)
                {
                    if (RegArea.RegDataType == RegDataType.Bit)
                    {
                        // Bit writes are packed eight per byte, least significant bit first.
                        // Parameters {1, 0, 1} give one byte 0x05, and nine parameters give two
                        // bytes.
                        var bitArr = new BitArray(WriteParams.Select(x => x != 0).ToArray());
                        var bits
                            = new byte[(int)Math.Ceiling(WriteParams.Count / 8.0)];
                        for (var i = 0; i < bits.Length; i++)
                        {
                            var value = (byte)0;
                            for (var j = 0; j < 8; j++)
                            {
                                if (i * 8 + j >= bitArr.Length)
                                    break;
                                value = (byte)(value | ((bitArr[i * 8 + j] ? 1 : 0) << j));
                            }

                            bits[i] = value;
                        }
                        cmdBytes.AddRange(bits);
                    }
                    else
                    {
                        // Each word parameter contributes its low AddressWidth/8 bytes.
                        foreach (int param in WriteParams)
                        {
                            //写
                            cmdBytes.AddRange(BitConverter.GetBytes(param).Take((int)RegArea.AddressWidth / 8));
                        }
                    }
                }
                // Prefixes the body with its own byte count in two bytes, so a 12-byte read body
                // gets 0x0C, 0x00 and grows to 14.
                cmdBytes.InsertRange(0, BitConverter.GetBytes(cmdBytes.Count).Take(2));
                // The header length is the full frame, 14 + 12 = 26 in that example. SendCmd
                // relies on the same convention when it subtracts 12 from a reply's length.
                var head = new Header218
                {
                    Length = cmdBytes.Count + 12
                };
                cmdBytes.InsertRange(0, head.Encoding());
                // The finished frame is kept in SendByte, which is what later calls return while
                // IsCoded is true.
                SendByte = cmdBytes;
            }
            return SendByte;
        }
    }

    /// <summary>
    /// Memobus Extension的命令头
    /// </summary>
    class Header218
    {
        private const byte header = 0x11;//行起始标识符
        /// <summary>
        /// Defaults to 0; the parsing constructor fills it from offset 1 of a received head.
        /// </summary>
        public byte CmdIndex = 0x00;//块号
        private readonly byte dstPort = 0x00;//目标端口 0x00~0xFF
        private readonly byte srcPort = 0x00;//源端口 0x00~0xFF
        public Int32 Length { get; set; }//消息长度

        /// <summary>
        /// Builds 10 bytes and inserts the low two bytes of Length at offset 6. The result is a
        /// 12-byte header with the length at offsets 6–7 and zeros at 8–11.
        /// </summary>
        public List<byte> Encoding()
        {
            List<byte> cmdByte = new List<byte>
            {
                header, //行起始标识符
                CmdIndex,//块号
                dstPort,//目标端口 0x00~0xFF
                srcPort,//源端口 0x00~0xFF
                0x00,//预留
                0x00,//预留
                0x00,//预留
                0x00,
                0x00,
                0x00
            };
            cmdByte.InsertRange(6, BitConverter.GetBytes((Int32)(this.Length)).Take(2));
            return cmdByte;
        }

        public Header218() { }

        /// <summary>
        /// Parses a received head, reading only the block number, the destination port and the
        /// little-endian length at offsets 6 and 7, so the list needs at least eight bytes.
        /// </summary>
        public Header218(List<byte> bytes)
        {
            CmdIndex = bytes[1];
            dstPort = bytes[2];
            Length = (bytes[7] << 8) + bytes[6];
        }
    }

    /// <summary>
    /// Memobus Extension的响应行
    /// </summary>
    class MemobusMessage : BaseMessage
    {
        /// <summary>
        /// Decodes extended Memobus replies into Data or ErrorMsg.
        /// </summary>
        public MemobusMessage(BaseProtocol baseProtocol, RegArea regArea) : base(baseProtocol, regArea) { }

        /// <summary>
        /// 对不同格式的响应报文进行解码为int[]
        /// </summary>
        /// <param name="responseMsg"></param>
        public override void Decoding(List<byte> responseMsg)
        {
            try
            {
                // Replies of at least 20 bytes are data replies. Offset 15 is where the request
                // puts the sub function code: 0x41 there puts the data at offset 20, and any other
                // value puts it at 22.
                if (responseMsg.Count >= 20)
                {
                    var bodyStartSite = 0;
                    if (responseMsg[15] == 0x41)
                    {
                        bodyStartSite = 20;
                    }
                    else
                    {
                        bodyStartSite = 22;
                    }

                    DataBody = MsgExtersion.SubBody(MessageBody, bodyStartSite, int.MaxValue);
                    Data = MsgExtersion.Decoding(DataBody, Protocol, RegArea);
                }
                else
                {
                    // An 18-byte reply is treated as an error reply whose last byte selects the
                    // message. Any other short length gets a generic message.
                    if (responseMsg.Count == 18)
                    {
                        switch (responseMsg[17])
                        {
                            case 0x01: ErrorMsg = "SFC异常"; break;
                            case 0x02: ErrorMsg = "引用编号异常"; break;
                            case 0x03: ErrorMsg = "数据数异常"; break;
                            default: ErrorMsg = "未定义错误"; break;
                        }
                    }
                    else
                    {
                        ErrorMsg = "消息头不到12字节";
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from slicing or decoding become the error message instead of
                // propagating.
                ErrorMsg = e.Message;
            }
        }
    }

}
