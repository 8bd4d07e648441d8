/*
 * Talks to a KV5000 PLC with text commands that end in CR LF, and reads each reply up to the next
 * CR LF. ReadNReg builds a KVCmd once per range string and caches it in CmdBuffer. SendCmd sends
 * the command under a lock on the connection, and KVMessage parses the reply into error text, an
 * OK, or a list of integers. Relay areas marked MixHex are named by a decimal number whose last
 * two digits are a bit 00–15 and whose leading digits are a word. GetMixHexAddress and
 * GetMixHexAddressStr convert between that name form and a flat bit index. Timer and counter areas
 * T and C are read in two steps: the addresses are first registered with MBS, then read with MBR.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using SCADA.Comm;
using SCADA.Attr;

namespace SCADA.Drive.Keyence
{
    [Company("基恩士(Keyence)")]
    [DisplayName("Keyence (KV5000)")]
    [Description("支持 基恩士 公司 KV5000系列PLC以太网通信")]
    [DefaultCommWay(typeof(TcpComm), IPAddress = "192.168.0.10", Port = 8501)]
    public class KV5000 : BaseProtocol
    {
        /// <summary>
        /// An empty or null address becomes 0. Other text goes through int.Parse and throws if it
        /// is not a whole number.
        /// </summary>
        public KV5000(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address)) { }
        public KV5000(IComm comm, int address) : base(comm, address)
        {
            this.CodeType = CodeType.BCD;
            this.TargetDevice = "KV5000";
            // Replaces any inherited areas. Relay areas are MixHex bits (R, MR, LR, CR) or
            // hex-addressed bits (B). T, TC, TS, C, CC and CS are 32-bit double words. DM, EM, FM,
            // ZF, TM and CM are decimal words, and W is a hex-addressed word area.
            this.RegAreas = new List<RegArea>()
            {
                new RegArea()// 继电器 
                {
                    // In a MixHex name such as R1203, "12" is the word and "03" the bit, which
                    // GetMixHexAddress turns into the flat bit index 12*16+3 = 195.
                    AreaName = "R",
                    AddressType = AddressType.MixHex,
                    AddressWidth = AddressWidth.AddressLayoutByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 1024
                },

                new RegArea()// 链路继电器
                {
                    AreaName = "B",
                    AreaDescription = "链路继电器",
                    AddressType = AddressType.HEX,
                    AddressWidth = AddressWidth.AddressLayoutByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 500
                },   
                
                new RegArea()// MR 内部辅助继电器
                {
                    AreaName = "MR",
                    AreaDescription = "内部辅助继电器",
                    AddressType = AddressType.MixHex,
                    AddressWidth = AddressWidth.AddressLayoutByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 500
                },

                new RegArea()// LR 内部辅助继电器
                {
                    AreaName = "LR",
                    AreaDescription = "内部辅助继电器",
                    AddressType = AddressType.MixHex,
                    AddressWidth = AddressWidth.AddressLayoutByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 500
                },

                new RegArea()// CR 控制继电器
                {
                    AreaName = "CR",
                    AreaDescription = "控制继电器",
                    AddressType = AddressType.MixHex,
                    AddressWidth = AddressWidth.AddressLayoutByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 500
                },

                new RegArea()// 定时器
                {
                    AreaName = "T",
                    AreaDescription = "定时器",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt32,
                    RegDataType = RegDataType.DoubleWord,
                    OnceReadCnt = 12,
                    IsReadOnly = true
                },

                new RegArea()// 定时器(当前值)
                {
                    AreaName = "TC",
                    AreaDescription = "定时器(当前值)",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt32,
                    RegDataType = RegDataType.DoubleWord,
                    OnceReadCnt = 12,
                    IsReadOnly = true
                },

                new RegArea()// 定时器(设定值)
                {
                    AreaName = "TS",
                    AreaDescription = "定时器(设定值)",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt32,
                    RegDataType = RegDataType.DoubleWord,
                    OnceReadCnt = 12
                },

                new RegArea()// 计数器
                {
                    AreaName = "C",
                    AreaDescription = "计数器",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt32,
                    RegDataType = RegDataType.DoubleWord,
                    OnceReadCnt = 64,
                    IsReadOnly= true
                },

                new RegArea()// 计数器（当前值）
                {
                    AreaName = "CC",
                    AreaDescription = "计数器(当前值)",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt32,
                    RegDataType = RegDataType.DoubleWord,
                    OnceReadCnt = 64,
                },

                new RegArea()// 计数器（设定值）
                {
                    AreaName = "CS",
                    AreaDescription = "计数器(设定值)",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt32,
                    RegDataType = RegDataType.DoubleWord,
                    OnceReadCnt = 64
                },

                new RegArea()// 数据存储器(DM)
                {
                    AreaName = "DM",
                    AreaDescription = "数据存储器",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    OnceReadCnt = 128
                },

                new RegArea()// 扩展数据存储器(EM)
                {
                    AreaName = "EM",
                    AreaDescription = "扩展数据存储器",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    OnceReadCnt = 128
                },

                new RegArea()// 文件寄存器(FM)
                {
                    AreaName = "FM",
                    AreaDescription = "文件寄存器",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    OnceReadCnt = 128
                },

                new RegArea()// 文件寄存器(ZF)
                {
                    AreaName = "ZF",
                    AreaDescription = "文件寄存器",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    OnceReadCnt = 128
                },

                new RegArea()// 链路寄存器(W)
                {
                    AreaName = "W",
                    AreaDescription = "链路寄存器",
                    AddressType = AddressType.HEX,
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    OnceReadCnt = 128
                },

                new RegArea()// 临时存储器(TM)
                {
                    AreaName = "TM",
                    AreaDescription = "临时存储器",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    OnceReadCnt = 128
                },

                new RegArea()// 控制存储器(CM)
                {
                    AreaName = "CM",
                    AreaDescription = "控制存储器",
                    AddressType = AddressType.DEC,
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    OnceReadCnt = 128
                }
            };
        }


        /// <summary>
        /// Every failure path returns null, whether an exception or an error reply. Callers must
        /// check for null, not for an empty dictionary.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            try
            {

                var cmdKey = $"{DeviceID}.{DataDirect.Read}_{regNameRange}";
                var cmd = GetBufferCmd(cmdKey);
                if (cmd == null)
                {
                    var regArea = GetRegArea(TagExtersion.AreaParse(regNameRange));
                    RegRange regRange = null;
                    int address = 0;
                    int len = 0;

                    // MixHex ranges are parsed as decimal names and then turned into flat bit
                    // indexes. R1203~R1302 gives 195 and 210. Bit areas align the start with the
                    // same alignment the reply loop uses, and the length runs from that start to
                    // 210.
                    if (regArea.AddressType == AddressType.MixHex)
                    {
                        regRange = TagExtersion.RangeParse(regNameRange, AddressType.DEC);
                        address = GetMixHexAddress(regRange.Min);
                        if (regArea.RegDataType == RegDataType.Bit)
                            address = TagExtersion.AddressAlignment(address, AddressAlignmentType.HEX);
                        len = GetMixHexAddress(regRange.Max) - address + 1;
                    }
                    else
                    {
                        // Other areas parse the range in their own number base (HEX for B and W,
                        // decimal otherwise). Bit areas align the whole range before its Min and
                        // length become the command's address and count.
                        regRange = TagExtersion.RangeParse(regNameRange, regArea.AddressType);
                        if (regArea.RegDataType == RegDataType.Bit)
                            regRange = TagExtersion.AddressAlignment(regRange, AddressAlignmentType.HEX);
                        address = regRange.Min;
                        len = regRange.RangeLength;
                    }

                    cmd = this.CreateCmd(regArea, address, len);
                    cmd.RegArea = regArea;
                    // For MixHex the stored range keeps the decimal name form, such as 1203..1302.
                    // The reply loop converts it back to flat indexes.
                    cmd.RegRange = regRange;

                    CmdBuffer.TryAdd(cmdKey, cmd);
                }

                var resMsg = SendCmd(cmd);

                if (resMsg.ErrorMsg == null)
                {
                    if (cmd.RegArea.AddressType == AddressType.MixHex)
                    {
                        Dictionary<string, RegInfo> values = new Dictionary<string, RegInfo>();
                        var regRange = cmd.RegRange;
                        var realAddrMin = GetMixHexAddress(regRange.Min);
                        var realAddrMax = GetMixHexAddress(regRange.Max);
                        var rangeLen = GetMixHexAddress(regRange.Max) - realAddrMin + 1;
                        var alignAddr = TagExtersion.AddressAlignment(realAddrMin, AddressAlignmentType.HEX);
                        // Rebuilds each name from its flat index. Index 195 gives "R1203", which
                        // is read from Data[195 - alignAddr]. The offset is measured from the
                        // aligned start because that is where the device began sending.
                        for (int i = realAddrMin; i <= Math.Min(realAddrMax, realAddrMin + rangeLen); i++)
                        {
                            var regName = cmd.RegArea.AreaName + GetMixHexAddressStr(i);
                            values.Add(regName, new RegInfo(this, regName, cmd.RegArea, i) { Value = resMsg.Data[i - alignAddr] });
                        }
                        return values;
                    }
                    else
                    {
                        // All other areas are turned into RegInfo entries by LoadRegs, from the
                        // stored range, the area and the reply.
                        return LoadRegs(cmd.RegRange, cmd.RegArea, resMsg);
                    }
                }
            }
            catch (Exception e)
            {
                e.Print();
                return null;
            }
            return null;
        }


        public override ExecuteResult<bool> ResetBit(string regName)
        {
            return WriteReg(regName, 0);
        }

        /// <summary>
        /// Only MixHex names are turned into a range string and cached here. Other areas go
        /// straight to base.ReadNReg.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            var key = $"{regName}_{length}";
            if (!RegLenRegRangeName.TryGetValue(key, out string regNameRange))
            {
                var regArea = GetRegArea(TagExtersion.AreaParse(regName));
                if (regArea.AddressType == AddressType.MixHex)
                {
                    int startAddr = TagExtersion.RangeParse(regName, AddressType.DEC).Min;
                    // Counts in flat bits so the end crosses word boundaries correctly. R1203 with
                    // a length of 20 is 195+19 = 214, which is word 13 bit 6, giving "R1203~1306".
                    // D3 pads short starts, so R5 is written as "R005".
                    string endAddrStr = GetMixHexAddressStr(GetMixHexAddress(startAddr) + length - 1);
                    regNameRange = $"{regArea.AreaName}{startAddr.ToString("D3")}~{endAddrStr}";
                    RegLenRegRangeName.TryAdd(key, regNameRange);
                    return this.ReadNReg(regNameRange);
                }
                return base.ReadNReg(regName, length);
            }
            return ReadNReg(regNameRange);
        }

        public override ExecuteResult<bool> SetBit(string regName)
        {
            return WriteReg(regName, 1);
        }

        /// <summary>
        /// Looks up a buffered command under a write key. Whether a command is found or newly
        /// built, its length and values are set on every call, so a reused command always carries
        /// the current values.
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            var key = $"{DeviceID}.{DataDirect.Write}_{regName}";
            var cmd = GetBufferCmd(key);
            if (cmd == null)
            {
                var regArea = GetRegArea(TagExtersion.AreaParse(regName));
                int address;
                if (regArea.AddressType == AddressType.MixHex)
                {
                    // A MixHex name is sent as its flat bit index, so a write to R1203 uses
                    // address 195. KVCmd turns that back into "R1203" when it encodes.
                    var regRange = TagExtersion.RangeParse(regName, AddressType.DEC);
                    address = GetMixHexAddress(regRange.Min);
                }
                else
                {
                    var regRange = TagExtersion.RangeParse(regName, regArea.AddressType);
                    address = regRange.Min;
                }

                cmd = this.CreateCmd(regArea, address, @params.Length, DataDirect.Write);
            }

            cmd.DataLength = @params.Length;
            cmd.WriteParams = @params.ToList();

            // The values reach the wire because KVCmd.Encoding always re-encodes a write. Only a
            // read is allowed to reuse its cached bytes.
            return SendWriteCmd(cmd);
        }

        /// <summary>
        /// Locks the shared connection object so that, among callers using this method, one request
        /// and its reply finish before another request starts.
        /// </summary>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            lock (Comm)
            {
                var rInfo = new ResponseInfo(ResponseType.EndFlag)
                {
                    EndFlags = new byte[] { 0x0D, 0x0A }
                };
                // For T and C, the command from Encoding is an MBS registration. Its reply is
                // checked and, if it has no error, an MBR is sent and that reply becomes the
                // result. A failed registration returns a message holding only the error text.
                if (cmd.RegArea.AreaName == "T" || cmd.RegArea.AreaName == "C")
                {
                    var msg = new KVMessage(this, cmd.RegArea)
                    {
                        MessageBody = Comm.ReadBytes(cmd.Encoding(), rInfo)
                    };
                    if (msg.ErrorMsg == null)
                    {
                        return new KVMessage(this, cmd.RegArea)
                        {
                            MessageBody = Comm.ReadBytes("MBR\r\n".ToByteList(), rInfo)
                        };
                    }
                    else
                    {
                        return new KVMessage(this, cmd.RegArea)
                        {
                            ErrorMsg = "T、C 寄存器订阅失败"
                        };
                    }
                }
                else
                {
                    return new KVMessage(this, cmd.RegArea)
                    {
                        MessageBody = Comm.ReadBytes(cmd.Encoding(), rInfo)
                    };
                }
            }
        }

        /// <summary>
        /// Upper-cases the range, then lists every bit between the two MixHex ends. "r1214~r1301"
        /// covers flat indexes 206–209 and yields R1214, R1215, R1300 and R1301. Other areas go to
        /// the base class.
        /// </summary>
        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange))
                return new Dictionary<string, RegInfo>();

            regNameRange = regNameRange.ToUpper();

            var regArea = GetRegArea(TagExtersion.AreaParse(regNameRange));
            if (regArea.AddressType == AddressType.MixHex)
            {
                var registers = new Dictionary<string, RegInfo>();
                var regRange = TagExtersion.RangeParse(regNameRange, AddressType.DEC);
                var startAddr = GetMixHexAddress(regRange.Min);
                var endAddr = GetMixHexAddress(regRange.Max);

                for (int i = startAddr; i <= endAddr; i++)
                {
                    var regName = regArea.AreaName + Math.Floor(i * 1.0 / 16) + (i % 16).ToString("D2");
                    registers.Add(regName, new RegInfo(this, regName, regArea, i));
                }

                return registers;
            }
            else
            {
                return base.GetRegistersByRangeName(regNameRange);
            }
        }

        /// <summary>
        /// Sets area, start address, count and direction only. Callers set RegRange and WriteParams
        /// afterwards.
        /// </summary>
        BaseCmd CreateCmd(RegArea regArea, int startAddress, int dataLength, DataDirect dataDirect = DataDirect.Read)
        {
            return new KVCmd
            {
                RegArea = regArea,
                Address = startAddress,
                DataLength = dataLength,
                DataDirect = dataDirect
            };
        }

        /// <summary>
        /// Pads to at least three digits, takes the last two as the bit and the rest as the word. 5
        /// becomes "005", which is 0*16+5 = 5, and 1203 becomes 12*16+3 = 195. The two bit digits
        /// are added as they stand, so 1020 yields 180, the same index as 1104.
        /// </summary>
        int GetMixHexAddress(int Address)
        {
            var addrStr = Address.ToString("D3");
            return int.Parse(addrStr.Substring(0, addrStr.Length - 2)) * 16 + int.Parse(addrStr.Substring(addrStr.Length - 2));
        }

        /// <summary>
        /// Reverses GetMixHexAddress: the word is written without padding and the bit with two
        /// digits. 195 becomes "1203" and 5 becomes "005".
        /// </summary>
        string GetMixHexAddressStr(int address)
        {
            return Math.Floor(address * 1.0 / 16) + (address % 16).ToString("D2");
        }
    }


    /// <summary>
    /// Encodes one request line. T/C become an MBS list, other reads become RDS, and writes become
    /// WRS followed by the values.
    /// </summary>
    public class KVCmd : BaseCmd
    {
        public override List<byte> Encoding()
        {
            // A read is encoded once and its bytes are then reused. A write is rebuilt every time
            // because its values can change.
            if (IsCoded && this.DataDirect == DataDirect.Read)
                return this.SendByte;

            string cmd = "";

            //读取定时器的值命令的编辑
            if (this.RegArea.AreaName == "C" || this.RegArea.AreaName == "T")
            {
                // Registers each address separately with four zero-padded digits. Address 1 with
                // DataLength 3 gives "MBS T0001 T0002 T0003".
                cmd = "MBS";
                for (int i = 0; i < this.DataLength; i++)
                {
                    cmd += " " + this.RegArea.AreaName + (Address + i).ToString("D4");
                }
            }
            else
            {
                // The address text depends on the area. MixHex gives "R1203", hex areas go through
                // IntToHex, and decimal areas give "DM100". A read of 5 words from DM100 is sent
                // as "RDS DM100 5".
                cmd += this.DataDirect == DataDirect.Read ? "RDS " : "WRS ";
                //读取混合寄存器
                if (this.RegArea.AddressType == AddressType.MixHex)
                    cmd += this.RegArea.AreaName + GetMixHexAddressStr(this.Address) + " ";
                //读取16进制寄存器
                else if (this.RegArea.AddressType == AddressType.HEX)
                    cmd += this.RegArea.AreaName + this.Address.IntToHex() + " ";
                //读取10进制寄存器
                else
                    cmd += this.RegArea.AreaName + Address.ToString() + " ";
                cmd += this.DataLength.ToString();


                //写入命令的编辑
                if (this.DataDirect == DataDirect.Write)
                {
                    // Bit writes send 1 for any nonzero value and 0 otherwise. Writing values 1
                    // and 0 to R1203 gives "WRS R1203 2 1 0".
                    if (this.RegArea.RegDataType == RegDataType.Bit)
                    {
                        foreach (var item in this.WriteParams)
                            cmd += " " + (item == 0 ? "0" : "1");
                    }
                    else
                    {
                        foreach (var item in this.WriteParams)
                            cmd += $" {item}";
                    }
                }
            }

            cmd += "\r\n";

            // Stores the encoded bytes in SendByte so a later read of the same command can return
            // them unchanged.
            this.SendByte = cmd.ToByteList();
            return this.SendByte;
        }

        /// <summary>
        /// Same conversion as KV5000.GetMixHexAddressStr: the word part, then a two-digit bit. Flat
        /// index 195 gives "1203".
        /// </summary>
        string GetMixHexAddressStr(int address)
        {
            return Math.Floor(address * 1.0 / 16) + (address % 16).ToString("D2");
        }
    }


    class KVMessage : BaseMessage
    {
        public KVMessage(BaseProtocol device, RegArea regArea) : base(device, regArea) { }

        /// <summary>
        /// An empty reply is an error. Text starting with "E" is an error code, "OK" is a plain
        /// acknowledgement with no data, and anything else is a space-separated list of integers.
        /// </summary>
        public override void Decoding(List<byte> responseMsg)
        {
            if (responseMsg.Count == 0)
            {
                this.ErrorMsg = "收到的数据为空";
                return;
            }

            // E1 and E2 get descriptive texts, and E5 returns at once. Any other E code keeps the
            // reply itself, trimmed, as the error text.
            if (this.MessageStr.StartsWith("E"))
            {
                if (this.MessageStr.StartsWith("E1")) this.ErrorMsg = "E1 命令异常";
                if (this.MessageStr.StartsWith("E2")) this.ErrorMsg = "E2 未登录程序";
                if (this.MessageStr.StartsWith("E5"))
                {
                    this.ErrorMsg = "E5 单元错误";
                    return;
                }
                if (this.ErrorMsg == null) this.ErrorMsg = this.MessageStr.Trim();
            }
            else if (this.MessageStr.StartsWith("OK"))
            {
                return;
            }
            else
            {
                // Each token goes through int.Parse. It accepts surrounding white space, so a CR
                // LF on the last token still parses, but any other non-numeric token throws.
                foreach (var item in this.MessageStr.Split(" ".ToCharArray()))
                {
                    Data.Add(int.Parse(item));
                }
            }



        }

    }
}
