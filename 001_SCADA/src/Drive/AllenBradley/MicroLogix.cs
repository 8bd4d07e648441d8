using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.CIP;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SCADA.Drive.AllenBradley
{
    /// <summary>
    /// 艾普莲Drive
    /// </summary>
    [Company("罗克韦尔(AllenBradley)")]
    [DisplayName("MicroLogix")]
    [Description("AB Micrologix1400 驱动  默认为TCP通信端口:44818")]
    [DefaultCommWay(typeof(TcpComm), Port = 44818, CanShare = false)]
    public class MicroLogix : BaseCIP
    {
        readonly Dictionary<string, int> defaultFileNo = new Dictionary<string, int>()
        {
            {"O",0 },
            {"I",1 },
            {"S",2 },
            {"B",3 },
            {"T",4 },
            {"C",5 },
            {"R",6 },
            {"N",7 },
            {"F",8 }
        };
        public MicroLogix(IComm commWay, int address) : base(commWay, address)
        {
            CodeType = CodeType.Bin;
            this.RegAreas.Add(new RegArea
            {
                AreaName = "O",
                AreaDescription = "输出继电器(bit)",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 1600,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea
            {
                AreaName = "O",
                AreaDescription = "输出继电器",
                RegDataType = RegDataType.Word,
                OnceReadCnt = 100,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea()
            {
                AreaName = "I",
                AreaDescription = "输入继电器(bit)",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 1600,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea
            {
                AreaName = "I",
                AreaDescription = "输入继电器",
                RegDataType = RegDataType.Word,
                OnceReadCnt = 100,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea
            {
                AreaName = "S",
                AreaDescription = "状态寄存器(bit)",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 1600,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea
            {
                AreaName = "S",
                AreaDescription = "状态寄存器",
                AddressType = AddressType.DEC,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 100,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea
            {
                AreaName = "B",
                AreaDescription = "内部继电器(bit)",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 1600,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea
            {
                AreaName = "B",
                AreaDescription = "内部继电器",
                RegDataType = RegDataType.Word,
                OnceReadCnt = 100,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea()
            {
                AreaName = "R",
                AreaDescription = "控制寄存器",
                AddressType = AddressType.DEC,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 100,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea
            {
                AreaName = "R",
                AreaDescription = "控制寄存器(bit)",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 1600,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea()
            {
                AreaName = "N",
                AreaDescription = "整形文件区域(bit)",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 1600,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea()
            {
                AreaName = "N",
                AreaDescription = "整形文件区域",
                AddressType = AddressType.DEC,
                RegDataType = RegDataType.Word,
                OnceReadCnt = 100,
                AddressWidth = AddressWidth.AddressLayoutInt16,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea()
            {
                AreaName = "F",
                AreaDescription = "浮点数寄存器(bit)",
                AddressType = AddressType.DEC,
                AddressWidth = AddressWidth.AddressLayoutBit,
                RegDataType = RegDataType.Bit,
                OnceReadCnt = 1600,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea()
            {
                AreaName = "F",
                AreaDescription = "浮点数寄存器",
                AddressType = AddressType.DEC,
                RegDataType = RegDataType.DoubleWord,
                OnceReadCnt = 100,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea()
            {
                AreaName = "T",
                AreaDescription = "定时器",
                AddressType = AddressType.DEC,
                RegDataType = RegDataType.DoubleWord,
                OnceReadCnt = 42, // 子元素按整个元素(6 字节)读,一次回复不超过 255 字节
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            this.RegAreas.Add(new RegArea()
            {
                AreaName = "C",
                AreaDescription = "计数器",
                AddressType = AddressType.DEC,
                RegDataType = RegDataType.DoubleWord,
                OnceReadCnt = 42, // 子元素按整个元素(6 字节)读,一次回复不超过 255 字节
                AddressWidth = AddressWidth.AddressLayoutInt32,
                RegRanges = new List<RegRange>()
                       {
                          new RegRange(0,32767)
                    }
            });

            // T/C 子元素区(ACC、PRE...)按所属 T/C 文件类型编码
            foreach (var sub in tempTRegArea.Values) sub.ParentRegArea = RegAreas.Last(t => t.AreaName == "T");
            foreach (var sub in tempCRegArea.Values) sub.ParentRegArea = RegAreas.Last(t => t.AreaName == "C");
        }

        readonly Dictionary<string, RegArea> tempTRegArea = new Dictionary<string, RegArea>()
        {
            {"ACC",new RegArea { AreaName="ACC",AreaDescription="计时器当前值(ACC)", RegDataType= RegDataType.Word, OnceReadCnt=50, AddressWidth= AddressWidth.AddressLayoutInt16,RegRanges=new List<RegRange>() { new RegRange(0,32767) }} },
            {"PRE",new RegArea { AreaName="PRE",AreaDescription="计时器预置值(PRE)", RegDataType= RegDataType.Word, OnceReadCnt=50, AddressWidth= AddressWidth.AddressLayoutInt16 ,RegRanges=new List<RegRange>() { new RegRange(0,32767) }}
            },
            {"EN",new RegArea { AreaName="EN",AreaDescription="启用计时器", RegDataType= RegDataType.Word, OnceReadCnt=50, AddressWidth= AddressWidth.AddressLayoutBit ,RegRanges=new List<RegRange>() { new RegRange(0,32767) }}
            },
            {"TT",new RegArea { AreaName="TT",AreaDescription="计时器定时", RegDataType= RegDataType.Word, OnceReadCnt=50, AddressWidth= AddressWidth.AddressLayoutBit ,RegRanges=new List<RegRange>() { new RegRange(0,32767) }}
            },
            {"DN",new RegArea { AreaName="DN",AreaDescription="计时器计时器完成", RegDataType= RegDataType.Word, OnceReadCnt=50, AddressWidth= AddressWidth.AddressLayoutBit ,RegRanges=new List<RegRange>() { new RegRange(0,32767) }} }
        };

        readonly Dictionary<string, RegArea> tempCRegArea = new Dictionary< string , RegArea>
        {
            {"ACC",new RegArea { AreaName="ACC",AreaDescription="计数器当前值(ACC)", RegDataType= RegDataType.Word, OnceReadCnt=50, AddressWidth= AddressWidth.AddressLayoutInt16,RegRanges=new List<RegRange>() { new RegRange(0,32767) }} },
            {"PRE",new RegArea { AreaName="PRE",AreaDescription="计数器预置值(PRE)", RegDataType= RegDataType.Word, OnceReadCnt=50, AddressWidth= AddressWidth.AddressLayoutInt16 ,RegRanges=new List<RegRange>() { new RegRange(0,32767) }}
            },
            {"CU",new RegArea { AreaName="CU",AreaDescription="启用递增计数", RegDataType= RegDataType.Word, OnceReadCnt=50, AddressWidth= AddressWidth.AddressLayoutBit ,RegRanges=new List<RegRange>() { new RegRange(0,32767) }}
            },
            {"OV",new RegArea { AreaName="OV",AreaDescription="溢出指标", RegDataType= RegDataType.Word, OnceReadCnt=50, AddressWidth= AddressWidth.AddressLayoutBit ,RegRanges=new List<RegRange>() { new RegRange(0,32767) }}
            },
            {"DN",new RegArea { AreaName="DN",AreaDescription="完成指标", RegDataType= RegDataType.Word, OnceReadCnt=50, AddressWidth= AddressWidth.AddressLayoutBit ,RegRanges=new List<RegRange>() { new RegRange(0,32767) }}
            }
        };


        ///<inheritdoc/>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            if (Handshake())
            {
                try
                {
                    var regArea = GetRegAreaByName(regNameRange);

                    RegRange regRange;
                    int startAddress;
                    int length;

                    var fileNo = 0;

                    var like = Regex.Match(regNameRange, @"(?<=[A-Z]{1,})\d{1,}(?=:)");
                    if (like.Value?.Length > 0)
                    {
                        fileNo = int.Parse(like.Value);
                    }

                    if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        regRange = regNameRange.ABBitRegRangeParse();

                        startAddress = (regRange.Min - (regRange.Min % 16)) / 16;

                        length = ((regRange.Max + (16 - (regRange.Max % 16))) - (startAddress * 16));

                    }
                    else
                    {
                        regRange = regNameRange.ABRegRangeParese();

                        startAddress = regRange.Min;

                        length = regRange.RangeLength;
                    }

                    string tempRegName ;

                    if (regNameRange.Contains("/"))
                    {
                        tempRegName = regNameRange.Split("/".ToCharArray())[0] + "/";
                    }
                    else
                    {
                        tempRegName = regNameRange.Split(":".ToCharArray())[0] + ":";
                    }

                    var cmdAddress = startAddress;
                    var subArea = SubElementArea(regNameRange, ref cmdAddress);
                    // T/C 元素占三个字(控制字、PRE、ACC):子元素按整个元素读,元素 i 的子元素在第 3*i+子元素号 个字
                    var rcmd = CreateCmd(subArea ?? regArea, subArea == null ? cmdAddress : startAddress, subArea == null ? length : length * 3, fileNo, DataDirect.Read);

                    var msg = SendCmd(rcmd);

                    var result = new Dictionary<string, RegInfo>();

                    if (msg.ErrorMsg == null)
                    {
                        if (tempRegName.Contains("/") && tempRegName.Contains(":"))
                        {
                            for (int i = (regRange.Min - (startAddress * 16)); i < Math.Min(msg.Data.Count, regRange.Max + 1 - (startAddress * 16)); i++)
                            {
                                var tempAddress = startAddress * 16 + i;
                                string keyReg = Regex.Replace(tempRegName, @"(?<=:)\d{1,}", (tempAddress/16).ToString()) + (tempAddress%16).ToString();
                                result.Add(keyReg, new RegInfo(this, keyReg, tempAddress) { Value = msg.Data[i] });

                            }
                        }
                        else
                        {
                            for (int i = regRange.Min- (startAddress); i < Math.Min(length, regRange.Max + 1 - (startAddress)); i++)
                            {
                                var tempAddress = startAddress + i;
                                // 整个元素已读回:子元素区同时给出元素的 PRE 与 ACC,同一包里监听的两者都有值
                                foreach (var sub in subArea == null ? new[] { "" } : new[] { subArea.AreaName, subArea.AreaName == "ACC" ? "PRE" : "ACC" })
                                {
                                    string keyReg = $"{tempRegName}{tempAddress}" + (sub.Length == 0 ? "" : "." + sub);
                                    var at = subArea == null ? i : i * 3 + (sub == "ACC" ? 2 : 1);
                                    result.Add(keyReg, new RegInfo(this, keyReg, tempAddress) { Value = msg.Data[at], Int32 = msg.Int32[at], Int64 = msg.Int64[at] });
                                }
                            }

                        }
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    ex.Print();
                }

            }
            return null;
        }

        ///<inheritdoc/>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            var ra = GetRegAreaByName(regName);

            string regNameRange;
            if (regName.Contains("/"))
            {
                regNameRange = regName.Split("/".ToCharArray())[0] + "/";
            }
            else
            {
                regNameRange = regName.Split(":".ToCharArray())[0] + ":";
            }

            RegRange regRange;

            if (ra.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                regRange = regName.ABBitRegRangeParse();
            }
            else
            {
                regRange = regName.ABRegRangeParese();
            }

            if (regNameRange.Contains("/") && regNameRange.Contains(":"))
            {
                return this.ReadNReg(
            $"{regName}~{Regex.Replace(regNameRange, @"\d{1,}(?=/)",((regRange.Min + length - 1)/16).ToString())}{(regRange.Min + length - 1) % 16}");
            }
            

            return this.ReadNReg($"{regName} ~ {regNameRange}{regRange.Min + length - 1}");
        }


        /// <summary>
        /// 单独复位某个比特寄存器值
        /// </summary>
        /// <param name="regName">寄存器名：如 "PFU0:0/2"</param>
        /// <returns>是否成功</returns>
        public override ExecuteResult<bool> ResetBit(string regName)
        {
            var ra = GetRegAreaByName(regName);
            var regRange = regName.ABBitRegRangeParse();

            var startAddress = regRange.Min - (regRange.Min % 16);

            var wcmd = this.CreateCmd(ra, startAddress/16, 16, GetFileNo(regName),DataDirect.Write) as MicroLogixCmd;

            var mask =(short)(1 << (regRange.Min - startAddress));

            wcmd.DataMask = new List<short>() { mask };
            wcmd.WriteParams = new List<int>() { 0 };

            return SendWriteCmd(wcmd);

        }

        /// <summary>
        /// 单独设置某个比特寄存器值
        /// </summary>
        /// <param name="regName">寄存器名：如 "PFU0:0/2"</param>
        /// <returns>是否成功</returns>
        public override ExecuteResult<bool> SetBit(string regName)
        {
            var ra = GetRegAreaByName(regName);
            var regRange = regName.ABBitRegRangeParse();

            var startAddress = regRange.Min - (regRange.Min % 16);

            var wcmd = this.CreateCmd(ra, startAddress / 16, 16, GetFileNo(regName), DataDirect.Write) as MicroLogixCmd;

            var mask = (short)(1 << (regRange.Min - startAddress));

            wcmd.DataMask = new List<short>() { mask };
            wcmd.WriteParams = new List<int>() { 0Xffff };

            return SendWriteCmd(wcmd);

        }

        RegArea GetRegAreaByName(string regName)
        {
            if (regName.Contains("/"))
            {
                return this.GetRegAreas(regName.AreaParse()).Where(t => t.AddressWidth == AddressWidth.AddressLayoutBit).FirstOrDefault();
            }
            else
            {
                return this.GetRegAreas(regName.AreaParse()).Where(t => t.AddressWidth != AddressWidth.AddressLayoutBit).FirstOrDefault();
            }
        }

        /// <summary>
        /// 写入寄存器
        /// </summary>
        /// <param name="regName">寄存器名</param>
        /// <param name="params">写入参数，可多个，如通用代码为32位单双字时，需要传入2个高低INT位。并根据此类推</param> 
        /// <returns>是否成功</returns>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            if (@params.Length == 0)
            {
                return false;
            }

            var ra = GetRegAreaByName(regName);

            if (ra.AddressWidth == AddressWidth.AddressLayoutBit && @params.Length == 1)
            {
                if (@params[0] == 0)
                {
                    return ResetBit(regName);
                }
                else
                {
                    return SetBit(regName);
                }
            }

            var regRange = regName.ABRegRangeParese();

            var address = regRange.Min;
            var wcmd = this.CreateCmd(SubElementArea(regName, ref address) ?? ra, address, @params.Length, GetFileNo(regName), DataDirect.Write) as MicroLogixCmd;

            wcmd.DataMask = @params.Select(t => (short)(-1)).ToList();
            wcmd.WriteParams = @params.ToList();

            return SendWriteCmd(wcmd);
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            var msg = new MicriLogixMessage(this, cmd.RegArea);

            if (this.Comm != null)
            {
                lock (this.Comm)
                {
                    try
                    {
                        var bytes = this.Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.LengthAndUnknownLength)
                        {
                            Length = 24,
                            ComputeLengthFromData = (data) => {

                                var cipheder = new CIPHeader(data.ToList());

                                return cipheder.Length;
                            }
                        });

                        if (bytes?.Count >= 24)
                        {
                            msg.MessageBody = bytes.Skip(24).ToList();

                            return msg;
                        }
                        else
                        {
                            msg.ErrorMsg = "数据没有收到";
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Print();

                        msg.ErrorMsg = ex.Message;
                    }

                }
            }
            else
            {
                msg.ErrorMsg = "Comm is Null";
            }

            return msg;
        }

        internal override RegRange GetRegRange(string regNameRange, AddressType addressType = AddressType.DEC)
        {
            RegRange regRange;

            if (GetRegAreaByName(regNameRange).AddressWidth == AddressWidth.AddressLayoutBit)
            {
                regRange = regNameRange.ABBitRegRangeParse();
            }
            else
            {
                regRange = regNameRange.ABRegRangeParese();
            }
            return regRange;
        }

        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange))
            {
                return new Dictionary<string, RegInfo>();
            }

            regNameRange = regNameRange.ToUpper();

            var result = new Dictionary<string, RegInfo>();

            RegRange regRange;

            var regArea = GetRegAreaByName(regNameRange);

            string tempRegName;
            if (regNameRange.Contains("/"))
            {
                tempRegName = regNameRange.Split("/".ToCharArray())[0] + "/";
            }
            else
            {
                tempRegName = regNameRange.Split(":".ToCharArray())[0] + ":";
            }

            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                regRange = regNameRange.ABBitRegRangeParse();
            }
            else
            {
                regRange = regNameRange.ABRegRangeParese();
            }

            if (tempRegName.Contains("/") && tempRegName.Contains(":"))
            {
                for (int i = regRange.Min; i <= regRange.Max; i++)
                {
                    string keyReg = Regex.Replace(tempRegName, @"(?<=:)\d{1,}", (i / 16).ToString()) + (i % 16).ToString();
                    if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        result.Add(keyReg, new RegInfo(this, keyReg, keyReg.ABBitRegRangeParse().Min)
                        {
                            Extend = GetFileNo(keyReg), RegArea = regArea
                        });
                    }
                    else
                    {
                        result.Add(keyReg, new RegInfo(this, keyReg, keyReg.ABRegRangeParese().Min)
                        {
                            Extend = GetFileNo(keyReg),
                            RegArea = regArea
                        });
                    }
                }
            }
            else
            {
                int subAddress = 0;
                var subArea = SubElementArea(regNameRange, ref subAddress);
                for (int i = regRange.Min; i <= regRange.Max; i++)
                {
                    string keyReg = tempRegName+i + (subArea == null ? "" : "." + subArea.AreaName);

                    if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        result.Add(keyReg, new RegInfo(this, keyReg, keyReg.ABBitRegRangeParse().Min) { Extend = GetFileNo(keyReg), RegArea = regArea });
                    }
                    else
                    {
                        result.Add(keyReg, new RegInfo(this, keyReg, keyReg.ABRegRangeParese().Min) { Extend = GetFileNo(keyReg), RegArea = subArea ?? regArea });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// T/C 元素的字子元素(如 T4:0.ACC):返回子元素区域,子元素号(PRE=1,ACC=2)放在地址高字节;否则返回 null
        /// </summary>
        RegArea SubElementArea(string regName, ref int address)
        {
            var sub = Regex.Match(regName, @"(?<=\.)(ACC|PRE)\b").Value;
            if (sub.Length == 0) return null;
            address |= (sub == "ACC" ? 2 : 1) << 8;
            return (regName.AreaParse() == "T" ? tempTRegArea : tempCRegArea)[sub];
        }

        int GetFileNo(string regName)
        {
            var fileNo = 0;

            var like = Regex.Match(regName, @"(?<=[A-Z]{1,})\d{1,}(?=:)");
            if (like.Value?.Length > 0)
            {
                fileNo = int.Parse(like.Value);
            }

            return fileNo;
        }


        protected override BaseCmd CreateCmd(RegArea regArea, int startAddress, int length,int fileNo=0, DataDirect dataDirect = DataDirect.Read)
        {
            return new MicroLogixCmd()
            {
                OriginatorSerialNumber = OriginatorSerialNumber,
                SessionID = SessionID,
                ConnectionID = ConnectedID,
                CmdIndex = (ushort)Interlocked.Add(ref CmdIndex, 1),
                SlotCode = (byte)(fileNo == 0? defaultFileNo[regArea.AreaName]:fileNo),
                RegArea = regArea,
                Address = startAddress,
                DataLength = length,
                DataDirect = dataDirect
            };
        }

    }

    class MicroLogixCmd:BaseCmd
    {
      
        public ushort CmdIndex { get; set; }
        public CIPHeader CIPHeader { get; set; }
        public byte SlotCode { get; set; }
        public uint OriginatorSerialNumber { get; set; }
        public uint ConnectionID { get; set; }
        public uint SessionID { get; set; }

        public List<Int16> DataMask { get; set; }

        public MicroLogixCmd()
        {
            
        }

      

        public override List<byte> Encoding()
        {
            if (IsCoded && DataDirect == DataDirect.Read)
            {
                return SendByte;
            }

            var cipClass = new CIPClassGeneric()
            {
                MicroLogixRegType  = (MicroLogixRegTypes)Enum.Parse(typeof(MicroLogixRegTypes), RegArea.ParentRegArea.AreaName),
                CmdIndex = CmdIndex,
                SlotCode = SlotCode,
                OriginatorSerialNumber = OriginatorSerialNumber,
                RequestAddress = (uint)Address,
                RequestBytes =  (byte)(RegArea.AddressWidth== AddressWidth.AddressLayoutBit? DataLength/8: DataLength * (int)RegArea.AddressWidth / 8),
                DataDirect = DataDirect
            };

            if (DataDirect == DataDirect.Write)
            {
                cipClass.DataMask = DataMask;
                cipClass.Data = WriteParams;
            }

            var attributeData = cipClass.Enconding();

            var commandSpecific = new CommandSpecificData()
            {
                ConnectionID = ConnectionID,
                ConnectedDataItemLength = (ushort)(attributeData.Count + 2),
                CIPSequenceCount = CmdIndex
            }.Encoding();

            commandSpecific.AddRange(attributeData);

            var cipHeader = new CIPHeader
            {
                CIPCmd = CIPCmdType.RequestDataReadWrite,
                CommandSpecificData = commandSpecific,
                SessionID = SessionID
            }.Encoding();

            SendByte = cipHeader;

            return SendByte;

        }
    }

    class CommandSpecificData
    {
        public uint CIP { get; set; }
        public ushort TimeOut { get; set; }
        public ushort ItemCount { get; set; } = 0x02;

        public ushort ConnectedAddressItem { get; set; } = 0xA1;
        public ushort ConnectedAddressItemLength { get; set; } = 0x04;
        public uint ConnectionID { get; set; }

        public ushort ConnectedDataItem { get; set; } = 0xb1;
        public ushort ConnectedDataItemLength { get; set; }

        public ushort CIPSequenceCount { get; set; }

        public List<byte> Encoding()
        {
            var bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(CIP));
            bytes.AddRange(BitConverter.GetBytes(TimeOut));
            bytes.AddRange(BitConverter.GetBytes(ItemCount));
            bytes.AddRange(BitConverter.GetBytes(ConnectedAddressItem));
            bytes.AddRange(BitConverter.GetBytes(ConnectedAddressItemLength));
            bytes.AddRange(BitConverter.GetBytes(ConnectionID));
            bytes.AddRange(BitConverter.GetBytes(ConnectedDataItem));
            bytes.AddRange(BitConverter.GetBytes(ConnectedDataItemLength));
            bytes.AddRange(BitConverter.GetBytes(CIPSequenceCount));

            return bytes;
        }
    }

    class CIPClassGeneric
    {
        public uint OriginatorSerialNumber { get; set; }
        public ushort CmdIndex { get; set; }
        public byte SlotCode { get; set; }
        public MicroLogixRegTypes MicroLogixRegType { get; set; }
        public UInt32 RequestAddress { get; set; }
        public byte RequestBytes { get; set; }
        public DataDirect DataDirect { get; set; }

        public List<Int16> DataMask { get; set; }
        public List<int> Data { get; set; }

        public List<byte> Enconding()
        {
            var bytes = new List<byte>()
            {
                0x4B,0x02,0x20,0x67,0x24,0x01,0x07,0X1B,0x05
            };

            bytes.AddRange(BitConverter.GetBytes(OriginatorSerialNumber));
            bytes.AddRange(new byte[] { 0x0F, 0X00 });
            bytes.AddRange(BitConverter.GetBytes(CmdIndex));

            if (DataDirect == DataDirect.Read)
            {
                bytes.Add(0xA2);
            }
            else
            {
                bytes.Add(0xAB);
            }

            bytes.Add(RequestBytes);
            bytes.Add(SlotCode);
            bytes.Add((byte)MicroLogixRegType);
            bytes.AddRange(BitConverter.GetBytes((Int16)RequestAddress));

            if (DataDirect == DataDirect.Write)
            {
                bytes.AddRange(BitConverter.GetBytes(DataMask[0]));
                for (int i = 0; i < DataMask.Count; i++)
                {
                    bytes.AddRange(BitConverter.GetBytes(Data[i]).Take(RequestBytes / DataMask.Count));
                }
            }

            return bytes;
        }
    }
}
