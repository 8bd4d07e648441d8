/*
 * Implements two Yaskawa MP-controller Ethernet drivers that parse tags the same way but frame
 * requests differently. YaskawaMPEthernet turns a tag into a YaskawaMPEthernetCmd, which encodes
 * its body behind a 20-byte MPEthernetHeader. SendCmd sends that frame under a lock on Comm and
 * wraps the reply in YaskawaMPEthernetMessage. MPE_MP3000 overrides CreateCmd and SendCmd, so the
 * inherited ReadNReg logic produces MP3000 frames instead. For those, Handshake must first succeed
 * and store a 16-byte DeviceCode, which MP_MP3000_Header copies into every request along with a
 * rolling command index. Each header carries a read/write command byte that the matching message
 * class checks at the same offset in the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

using SCADA.Attr;
using SCADA.Comm;


namespace SCADA.Drive.Yaskawa
{
    /// <summary>
    /// MPE720免配置协议协议
    /// </summary>
    [Company("安川电机(Yaskawa)")]
    [DisplayName("YASKAWA(模拟MPE)")]
    [Description("此协议支持安川MP3000系列控制器免配置通信,地址范围(0~1FFFFF)")]
    [DefaultCommWay(typeof(UdpComm), IPAddress = "192.168.1.1", Port = 10000)]
    public class MPE_MP3000 : YaskawaMPEthernet
    {
        /// <summary>
        /// Shared counter for command sequence numbers. CreateCmd bumps it atomically with
        /// Interlocked.Add, so concurrent callers get distinct values. The int result is cast to
        /// short, so 32768, for example, is sent as -32768.
        /// </summary>
        public int CmdIndex;
        /// <summary>
        /// Both constructors only pass through and force binary coding; the base constructor also
        /// hooks Comm.Connected. DeviceCode stays unset until Handshake succeeds.
        /// </summary>
        public MPE_MP3000(IComm comm, int address) : base(comm, address)
        {
            CodeType = CodeType.Bin;
        }

        public MPE_MP3000(IComm comm, string address) : base(comm, address)
        {
            CodeType = CodeType.Bin;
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
            // Runs the handshake if the link is not yet marked Connected. Its result is ignored
            // here, whereas the public ReadNReg and WriteReg overrides below refuse to proceed
            // when it fails.
            Handshake();
            var regArea = GetRegArea(TagExtersion.AreaParse(tagName));
            var address = 0;
            // Bit-layout areas take the lower end of a hex range and convert it with
            // GetMixHexAddress to a bit address, whose low four bits the encoder treats as the bit
            // within a word. Other areas use a plain decimal address.
            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                address = (GetMixHexAddress(TagExtersion.RangeParse(tagName, AddressType.HEX).Min) );
            }
            else
            {
                address = TagExtersion.AddrParse(tagName, AddressType.DEC);
            }

            // The command receives the same DeviceCode list the handshake stored. Encoding passes
            // that list to List.AddRange, which throws if it is still null.
            var cmd = new MPE_MP3000Cmd()
            {
                DataDirect = dataDirect,
                RegArea = regArea,
                Address = address,
                DataLength = dataLength,
                DeviceAddress = DeviceAddress,
                DeviceCode = DeviceCode,
                CmdIndex = (short)Interlocked.Add(ref CmdIndex, 1),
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
            // Holds the Comm lock for the whole exchange, so requests from other threads cannot
            // interleave on the same connection.
            var responseMsg = new MPE_MP3000Message(this, cmd.RegArea);
            lock (Comm)
            {
                // The reply is read as a fixed 26-byte head plus a part sized by the lambda. The
                // lambda reads offsets 22 and 23 as a little-endian count: 0x26,0x00 gives 38,
                // which is the value MP_MP3000_Header writes at those offsets for a 12-byte read
                // body.
                var dataBytes
                    = Comm.ReadBytes(cmd.Encoding(),
                    new ResponseInfo(ResponseType.LengthAndUnknownLength)
                    {
                        Length = 26,
                        ComputeLengthFromData =
                        (datas) =>
                        {
                            return (datas[23] << 8) + datas[22];
                        }
                    });
                // A null or empty result becomes an error message instead of a body, so callers
                // must test ErrorMsg rather than MessageBody.
                if (dataBytes?.Count > 0)
                {
                    responseMsg.MessageBody = dataBytes;
                }
                else
                {
                    responseMsg.ErrorMsg = "消息头不到26个字节";
                }
                return responseMsg;
            }
        }

        /// <summary>
        /// 从远程设备不间断读取N个寄存器的值,不会判断数据区地址是否正确
        /// </summary>
        /// <param name="regName">寄存器名称</param>
        /// <param name="length">读取寄存器个数</param>
        /// <returns>寄存器操作对象</returns>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            // Returns null without sending anything when the handshake fails, so callers must
            // treat null as a failed read.
            if (Handshake() == false) return null;

            return base.ReadNReg(regName, length);
        }

        /// <summary>
        /// 读一段寄存器:握手未成功时不发送,返回 null
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            // Delegates to YaskawaMPEthernet.ReadNReg. Its mixed-hex path calls back into this
            // class's CreateCmd and SendCmd and therefore sends MP3000 frames.
            if (Handshake() == false) return null;

            return base.ReadNReg(regNameRange);
        }

        /// <summary>
        /// 写寄存器:握手未成功时不发送,返回失败
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // Returns a failed result without sending anything when the handshake does not
            // succeed.
            if (Handshake() == false) return new ExecuteResult<bool>() { IsSucceed = false, ErrorMessage = "免配置协议握手失败" };

            return base.WriteReg(regName, @params);
        }

        /// <summary>
        /// 带有命令序列的设备地址
        /// </summary>
        List<byte> DeviceCode { get; set; }

        /// <summary>
        /// 免配置协议的握手协议
        /// </summary>
        /// <returns>成功与否</returns>
        internal bool Handshake()
        {
            // The exchange runs only while ConnectState is anything other than Connected. After a
            // success, later calls return true at once until the state is changed elsewhere.
            if (ConnectState != ConnectStates.Connected)
            {
                try
                {
                    if (Comm is BaseSocketComm tcpComm && tcpComm.RemotePoint != null)
                    {
                        DeviceAddress = tcpComm.RemotePoint.Address.GetAddressBytes()[3];
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                // Becomes true only if a full reply arrives, and it decides both the return value
                // and the new ConnectState.
                var members = false;

                // Fixed request frame; none of its bytes depend on the instance.
                var handshakeCmd = new List<byte>
                {
                    0x68,//头
                    0x7F,//预留
                    0x00,
                    16,
                    73,

                    0x00, 0x03, //PLC类型  0001-MP2310 0002-MP3300  0003-MP2300 0004-MP900A0005-MP900B
                    16,  0x00, 0x00, 0x00, 0x00, //机器码
                    0x00, 0x00, 0x00, 0x00,  0x00, 0x00, //保留
                    0x02,  //如果不正处于 报警状态则等于03MPE720指令，如果正处于报警状态，则等于02 
                    0x00,
                };

                lock (Comm)
                {
                    // Communication exceptions are swallowed, so a failed exchange just leaves the
                    // flag false and the state ends up Disconnect.
                    try
                    {
                        // Only a reply of exactly 36 bytes counts. Its last 16 bytes, from offset
                        // 20 on, become DeviceCode and are copied into every MP3000 request
                        // header.
                        var dataBytes = Comm.ReadBytes(handshakeCmd, new ResponseInfo(ResponseType.Length) { Length = 36 });//接收本机信息
                        if (dataBytes?.Count == 36)
                        {
                            DeviceCode = dataBytes.Skip(20).ToList();
                            members = true;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                // Connected is stored only on success; any other outcome marks the link
                // Disconnect, so the next call tries again.
                ConnectState = members ? ConnectStates.Connected : ConnectStates.Disconnect;
                return members;
            }
            return true;
        }
    }

    /// <summary>
    /// Builds an MP3000 request: a 12-byte body followed by optional write data, behind the 52-byte
    /// MP_MP3000_Header. It differs from YaskawaMPEthernetCmd by adding 0x40 to the area code and
    /// by padding four zero bytes instead of two after the address.
    /// </summary>
    class MPE_MP3000Cmd : BaseCmd
    {
        /// <summary>
        /// Copied from the protocol's counter by CreateCmd and written as two bytes into the
        /// header.
        /// </summary>
        internal short CmdIndex { get; set; }   //命令序列

        /// <summary>
        /// 带有命令序列的设备地址
        /// </summary>
        internal List<byte> DeviceCode { get; set; }                 

        public override List<byte> Encoding()
        {
            // The first byte is 0x40 plus the MPEthernetAddressType value named by the area's
            // first letter. Enum.Parse throws for a letter the enum lacks, and nothing here
            // catches it.
            var cmdBytes = new List<byte>(); //用来存储编码之后的命令
            //command areas
            cmdBytes.Add((byte)(0x40 + (int)(MPEthernetAddressType)Enum.Parse(typeof(MPEthernetAddressType), RegArea.AreaName.Substring(0, 1))));
            cmdBytes.Add(0x10);//软元件名称
            //DataTypes
            if (RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                // For bit-layout areas the bit address is shifted right by four to get the word
                // address, so 0x125 becomes 0x12. The length is the bit count divided by 16, so
                // fewer than 16 bits encode as 0.
                cmdBytes.AddRange(BitConverter.GetBytes(Address >> 4));//寄存器首地址
                cmdBytes.Add(0x00);
                cmdBytes.Add(0x00);
                cmdBytes.Add(0x00);
                cmdBytes.Add(0x00);
                cmdBytes.AddRange(BitConverter.GetBytes(DataLength >> 4).Take(2));//寄存器长度
            }
            else
            {
                // Word areas send the address as four bytes and the length as a count of 16-bit
                // words. With an AddressWidth value of 32 and DataLength 3, the field holds 6.
                cmdBytes.AddRange(BitConverter.GetBytes(Address));//寄存器首地址
                cmdBytes.Add(0x00);
                cmdBytes.Add(0x00);
                cmdBytes.Add(0x00);
                cmdBytes.Add(0x00);
                cmdBytes.AddRange(BitConverter.GetBytes(DataLength * (int)RegArea.AddressWidth / 16).Take(2));//寄存器长度
            }

            if (DataDirect == DataDirect.Write)
            {
                // Bit writes replace the 2-byte length with a 16-bit mask and a 16-bit value for
                // the addressed word. Mask bits start at 1 and are cleared at each written
                // position, and value bits are set for each nonzero parameter.
                if (RegArea.RegDataType == RegDataType.Bit)
                {
                    int flag = 0xFFFF;
                    int val = 0;
                    // Example: Address 0x125 with parameters {1, 0} gives start bit 5. Bits 5 and
                    // 6 are cleared for a mask of 0xFF9F, and bit 5 is set for a value of 0x0020.
                    // Positions beyond bit 15 are lost because only the low two bytes of each int
                    // are sent.
                    int fInfoHeader = Address % 16;
                    var bitArr = new BitArray(WriteParams.Select(x => x != 0).ToArray());
                    for (int i = fInfoHeader; i < fInfoHeader + WriteParams.Count; i++)
                    {
                        flag = BitHelper.ReSetBit(flag, i);
                        if (bitArr[i - fInfoHeader] == true)
                        {
                            val = BitHelper.SetBit(val, i);
                        }
                    }
                    cmdBytes.RemoveRange(cmdBytes.Count - 2, 2);
                    //flag
                    cmdBytes.AddRange(BitConverter.GetBytes(flag).Take(2));
                    //val
                    cmdBytes.AddRange(BitConverter.GetBytes(val).Take(2));
                }
                else
                {
                    // Word writes append each parameter as its low AddressWidth/8 bytes, for
                    // example two bytes when the width value is 16.
                    foreach (int param in WriteParams)
                        cmdBytes.AddRange(BitConverter.GetBytes(param).Take((int)RegArea.AddressWidth / 8));    //写
                }
            }

            // The header's length comes from the finished body, so the header is built only after
            // every body byte is appended, then inserted in front.
            var header = new MP_MP3000_Header(this.DataDirect, RegArea)
            {
                Length = cmdBytes.Count,
                CmdIndex = CmdIndex,
                DeviceAddress = (byte)DeviceAddress,
                DeviceCode = DeviceCode
            };

            cmdBytes.InsertRange(0, header.Encoding());
            // The final frame is also kept in SendByte on the command object.
            SendByte = cmdBytes;
            return cmdBytes;
        }
    }

    /// <summary>
    /// Produces the 52-byte MP3000 header: the device address and three fixed bytes, the 16-byte
    /// DeviceCode, a 2-byte command index, a 4-byte length, then a 26-byte block. That block starts
    /// with the command byte at offset 26, where MPE_MP3000Message looks for it in the reply.
    /// </summary>
    class MP_MP3000_Header
    {
        /// <summary>
        /// Set once by the constructor from the direction and the address type.
        /// </summary>
        byte cmd;
        internal short CmdIndex { get; set; }   //命令序列

        /// <summary>
        /// 带有命令序列的设备地址
        /// </summary>
        internal List<byte> DeviceCode { get; set; }

        /// <summary>
        /// 设备地址
        /// </summary>
        internal byte DeviceAddress { get; set; }

        /// <summary>
        /// 除了协议头部分之后的命令长度
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 读写命令
        /// </summary>
        DataDirect DataDirect { get; set; }

        /// <summary>
        /// Reads map to 0x14, writes to mixed-hex areas to 0x16 and all other writes to 0x15; these
        /// are the same three values the reply decoder accepts.
        /// </summary>
        public MP_MP3000_Header(DataDirect dataDirect, RegArea regArea)
        {
            DataDirect = dataDirect;
            if (DataDirect == DataDirect.Read)
            {
                cmd = 0x14;
            }
            else if (regArea.AddressType == AddressType.MixHex)
            {
                cmd = 0x16;
            }
            else
            {
                cmd = 0x15;
            }
        }

        public List<byte> Encoding()
        {
            var buffer = new List<byte>
            {
                DeviceAddress,//设备码
                0x7b,
                0x01,
                0x00//免配置请求指令头不用为0
            };

            // DeviceCode must already hold the handshake bytes, because List.AddRange throws on
            // null.
            buffer.AddRange(DeviceCode);//PLC类型码机型名称
            buffer.AddRange(BitConverter.GetBytes(CmdIndex));//命令序列
            // The length counts everything from the command byte on, that is the body plus the
            // 26-byte block, so a 12-byte read body gives 38. It is written as four bytes and
            // fills offsets 22 to 25.
            buffer.AddRange(BitConverter.GetBytes(Length + 26));

            buffer.AddRange(new List<byte> { cmd, 0x00, 0x00, 0x00, 0x1F, 0x00, 0x10, 0x00, 0x10, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            });
            return buffer;
        }
    }

    /// <summary>
    /// Interprets an MP3000 reply by its command byte at offset 26.
    /// </summary>
    class MPE_MP3000Message : BaseMessage
    {
        public MPE_MP3000Message(BaseProtocol baseProtocol, RegArea regArea) : base(baseProtocol, regArea) { }

        /// <summary>
        /// 响应报文解码
        /// </summary>
        /// <param name="responseMsg"></param>
        public override void Decoding(List<byte> responseMsg)
        {
            try
            {
                // A reply of 26 bytes or fewer leaves both Data and ErrorMsg untouched.
                if (responseMsg.Count > 26)
                {
                    // A read reply must reach 64 bytes; the register data is everything from
                    // offset 64 on, decoded according to the area.
                    if (responseMsg[26] == 0x14)
                    {
                        if (responseMsg.Count >= 64)
                        {
                            var bodyStartSite = 64;
                            DataBody = MsgExtersion.SubBody(MessageBody, bodyStartSite, int.MaxValue);
                            Data = MsgExtersion.Decoding(DataBody, Protocol, RegArea);
                        }
                        else
                        {
                            ErrorMsg = "消息头不到64字节";
                        }
                    }
                    else
                    {
                        // Write acknowledgements carry no data, so returning leaves ErrorMsg null.
                        // Any other code is reported in hex.
                        if (responseMsg[26] == 0x15 || responseMsg[26] == 0x16)
                        {
                            return;
                        }
                        else
                        {
                            ErrorMsg = "返回的消息错误,错误码是 " + (responseMsg[26]).ToString("X2");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from slicing or decoding becomes the error message instead of
                // propagating.
                ErrorMsg = e.Message;
            }
        }
    }


    /// <summary>
    /// MPE720免配置协议协议
    /// </summary>
    [Company("安川电机(Yaskawa)")]
    [DisplayName("YASKAWA(MPEthernet)")]
    [Description("此协议支持安川MP2000系列控制器免配置直接通信,地址范围(0~65535)")]
    [DefaultCommWay(typeof(UdpComm), IPAddress = "192.168.1.1", Port = 10000)]
    public class YaskawaMPEthernet : BaseYaskawaProtocol
    {
        /// <summary>
        /// Subscribes to Comm.Connected so DeviceAddress follows the remote endpoint after each
        /// connection. A null comm just skips the subscription.
        /// </summary>
        public YaskawaMPEthernet(IComm comm, int address) : base(comm, address)
        {
            CodeType = CodeType.Bin;
            if (comm != null)
            {
                comm.Connected += Comm_Connected;
            }
        }
        private void Comm_Connected(object sender, EventArgs e)
        {
            if (Comm is BaseSocketComm tcpComm)
            {
                DeviceAddress = tcpComm.RemotePoint.Address.GetAddressBytes()[3];
            }
        }

        public YaskawaMPEthernet(IComm comm, string address) : base(comm, address)
        {
            CodeType = CodeType.Bin;

            if (comm != null)
            {
                comm.Connected += Comm_Connected;
            }
        }

        /// <summary>
        /// 从远程设备不间断读取多个寄存器的值
        /// </summary>
        /// <param name="regNameRange">寄存器名称的范围</param>
        /// <returns>寄存器操作对象</returns>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            // Mixed-hex areas are read here in a single request; every other area goes to the base
            // implementation.
            var regArea = GetRegArea(TagExtersion.AreaParse(regNameRange));
            if (regArea.AddressType == AddressType.MixHex)
            {
                // The range ends become bit addresses and are then aligned to hex boundaries so
                // the request starts on a word. If alignment turns 0x123–0x125 into 0x120–0x12F,
                // sixteen bits are requested and 0x123 is taken from Data[3].
                var range = TagExtersion.RangeParse(regNameRange, AddressType.HEX);
                int min = GetMixHexAddress(range.Min);
                int max = GetMixHexAddress(range.Max);
                range = TagExtersion.AddressAlignment(new RegRange(min, max), AddressAlignmentType.HEX);

                // CreateCmd receives the aligned start as a tag string and parses it again.
                // Because the call is virtual, it also dispatches to MPE_MP3000's version.
                var cmd = CreateCmd(regArea.AreaName + GetMixHexAddressStr(range.Min), DataDirect.Read, range.RangeLength);
                var res = SendCmd(cmd);
                // Any transport or decode error makes the whole range return null rather than a
                // partial dictionary.
                if (res == null || res.ErrorMsg != null) return null;
                var dict = new Dictionary<string, RegInfo>();
                // Only the originally requested addresses are returned and the alignment padding
                // is dropped. Each value is found by its offset from the aligned start.
                for (var i = (int)min; i <= max; i++)
                {
                    var addr = regArea.AreaName + GetMixHexAddressStr(i);
                    dict.Add(addr, new RegInfo(this, addr, regArea, i) { Value = res.Data[i - range.Min] });
                }
                return dict;
            }
            else
            {
                return base.ReadNReg(regNameRange);
            }
        }

        /// <summary>
        /// 发送和接收相应寄存器的命令
        /// </summary>
        /// <param name="cmd">写命令，可能有发送的数据</param>
        /// <returns>采集的数据</returns>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            // Holds the Comm lock for the exchange. The reply is read as a 4-byte head, and bytes
            // 2 and 3 of it, taken high byte first, give the data-derived length: 0x00,0x1A gives
            // 26.
            var responseMsg = new YaskawaMPEthernetMessage(this, cmd.RegArea);
            lock (Comm)
            {
                var dataBytes
                    = Comm.ReadBytes(cmd.Encoding(),
                    new ResponseInfo(ResponseType.LengthAndUnknownLength)
                    {
                        Length = 4,
                        ComputeLengthFromData =
                        (datas) =>
                        {
                            return (datas[2] << 8) + datas[3];
                        }
                    });
                // A null or empty result becomes an error message instead of a body.
                if (dataBytes?.Count > 0)
                {
                    responseMsg.MessageBody = dataBytes;
                }
                else
                {
                    responseMsg.ErrorMsg = "消息头不到4个字节";
                }
                return responseMsg;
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
            // Uses the same address rules as MPE_MP3000.CreateCmd, but with no handshake and no
            // DeviceCode or command index, since this frame carries neither.
            var regArea = GetRegArea(TagExtersion.AreaParse(tagName));
            var address = 0;
            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                address = GetMixHexAddress(TagExtersion.RangeParse(tagName, AddressType.HEX).Min);
            }
            else
            {
                address = TagExtersion.AddrParse(tagName, AddressType.DEC);
            }

            var cmd = new YaskawaMPEthernetCmd()
            {
                DataDirect = dataDirect,
                RegArea = regArea,
                Address = address,
                DataLength = dataLength,
                DeviceAddress = DeviceAddress
            };
            return cmd;
        }
    }

    /// <summary>
    /// Builds the plain MP Ethernet request: a 10-byte body of area code, 0x10, a 4-byte address,
    /// two zero bytes and a 2-byte length, behind a 20-byte MPEthernetHeader.
    /// </summary>
    class YaskawaMPEthernetCmd : BaseCmd
    {
        public override List<byte> Encoding()
        {
            // The area code is the MPEthernetAddressType value named by the area's first letter,
            // without the 0x40 offset the MP3000 frame adds.
            var cmdBytes = new List<byte>(); //用来存储编码之后的命令
            //command areas
            cmdBytes.Add((byte)(MPEthernetAddressType)Enum.Parse(typeof(MPEthernetAddressType), RegArea.AreaName.Substring(0, 1)));
            cmdBytes.Add(0x10);//软元件名称
            //DataTypes
            if (RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                // Bit-layout addresses become word addresses by a four-bit shift, and bit counts
                // become word counts by division by 16.
                cmdBytes.AddRange(BitConverter.GetBytes(Address >> 4));//寄存器首地址
                cmdBytes.Add(0x00);
                cmdBytes.Add(0x00);
                cmdBytes.AddRange(BitConverter.GetBytes(DataLength >> 4).Take(2));//寄存器长度
            }
            else
            {
                cmdBytes.AddRange(BitConverter.GetBytes(Address));//寄存器首地址
                cmdBytes.Add(0x00);
                cmdBytes.Add(0x00);
                cmdBytes.AddRange(BitConverter.GetBytes(DataLength * (int)RegArea.AddressWidth / 16).Take(2));//寄存器长度
            }

            if (DataDirect == DataDirect.Write)
            {
                // Bit writes use the same mask-and-value scheme as MPE_MP3000Cmd. The length is
                // replaced by a 16-bit mask with the written positions cleared and a 16-bit value
                // with the true bits set.
                if (RegArea.RegDataType == RegDataType.Bit)
                {
                    int flag = 0xFFFF;
                    int val = 0;
                    int fInfoHeader = Address % 16;
                    var bitArr = new BitArray(WriteParams.Select(x => x != 0).ToArray());
                    for (int i = fInfoHeader; i < fInfoHeader + WriteParams.Count; i++)
                    {
                        flag = BitHelper.ReSetBit(flag, i);
                        if (bitArr[i - fInfoHeader] == true)
                        {
                            val = BitHelper.SetBit(val, i);
                        }
                    }
                    cmdBytes.RemoveRange(cmdBytes.Count - 2, 2);
                    //flag
                    cmdBytes.AddRange(BitConverter.GetBytes(flag).Take(2));
                    //val
                    cmdBytes.AddRange(BitConverter.GetBytes(val).Take(2));
                }
                else
                {
                    // Each parameter contributes its low AddressWidth/8 bytes.
                    foreach (int param in WriteParams)
                        cmdBytes.AddRange(BitConverter.GetBytes(param).Take((int)RegArea.AddressWidth / 8));    //写
                }
            }
            // The header is built last because its length depends on the finished body.
            var header = new MPEthernetHeader(this.DataDirect, RegArea)
            {
                Length = cmdBytes.Count,
                Address = (byte)DeviceAddress
            };
            cmdBytes.InsertRange(0, header.Encoding());
            SendByte = cmdBytes;
            return cmdBytes;
        }
    }

    /// <summary>
    /// Produces a 20-byte header: device address, 0x7F, a 2-byte length, then the command byte at
    /// offset 4 followed by fixed bytes. The reply decoder reads the command byte at that same
    /// offset.
    /// </summary>
    class MPEthernetHeader
    {
        byte cmd;

        /// <summary>
        /// 除了协议头部分之后的命令长度
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 本机编号
        /// </summary>
        public byte Address { get; set; }


        /// <summary>
        /// 读写命令
        /// </summary>
        DataDirect DataDirect { get; set; }

        /// <summary>
        /// Picks the command byte the same way as MP_MP3000_Header: 0x14 for reads, 0x16 for
        /// mixed-hex writes, 0x15 otherwise.
        /// </summary>
        public MPEthernetHeader(DataDirect dataDirect, RegArea regArea)
        {
            DataDirect = dataDirect;
            if (DataDirect == DataDirect.Read)
            {
                cmd = 0x14;
            }
            else if (regArea.AddressType == AddressType.MixHex)
            {
                cmd = 0x16;
            }
            else
            {
                cmd = 0x15;
            }
        }

        public List<byte> Encoding()
        {
            List<byte> buffer = new List<byte>
            {
                Address,//设备地址
               0x7F,
               cmd,
               0x00,//data[2]
               0x07,//data[3]
               0x10,
               0x00,
               0x00,
               0x00,
               0x00,
               0x00,
               0x00,
               0x00,
               0x00,
               0x01,
               0x00,
               0x00,
               0x00
            };
            // The length counts bytes from offset 4 on, which is the body plus the 16 header bytes
            // after the length field, so a 10-byte read body gives 26 (0x1A, 0x00). Inserting it
            // moves the command byte from offset 2 to offset 4.
            buffer.InsertRange(2, BitConverter.GetBytes(Length + 16).Take(2));
            return buffer;
        }
    }

    /// <summary>
    /// Decodes plain MP Ethernet replies by the command byte at offset 4.
    /// </summary>
    class YaskawaMPEthernetMessage : BaseMessage
    {
        public YaskawaMPEthernetMessage(BaseProtocol baseProtocol, RegArea regArea) : base(baseProtocol, regArea) { }

        /// <summary>
        /// 响应报文解码
        /// </summary>
        /// <param name="responseMsg"></param>
        public override void Decoding(List<byte> responseMsg)
        {
            try
            {
                // Replies of 20 bytes or fewer leave Data and ErrorMsg unset.
                if (responseMsg.Count > 20)
                {
                    // A read reply needs at least 30 bytes, and its data starts at offset 30.
                    if (responseMsg[4] == 0x14)
                    {
                        if (responseMsg.Count >= 30)
                        {
                            var bodyStartSite = 30;
                            DataBody = MsgExtersion.SubBody(MessageBody, bodyStartSite, int.MaxValue);
                            Data = MsgExtersion.Decoding(DataBody, Protocol, RegArea);
                        }
                        else
                        {
                            ErrorMsg = "消息头不到30字节";
                        }
                    }
                    else
                    {
                        // 0x15 and 0x16 acknowledge writes and leave ErrorMsg null; any other code
                        // sets an error.
                        if (responseMsg[4] == 0x15 || responseMsg[4] == 0x16)
                        {
                            return;
                        }
                        ErrorMsg = "消息头不到30字节";
                    }
                }
            }
            catch (Exception e)
            {
                ErrorMsg = e.Message;
            }
        }
    }
}
