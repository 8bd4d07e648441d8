/*
 * Reads and writes IDEC PLC memory over the configured IComm, using MSCPCmd frames and MSCPMessage
 * replies. The I, Q and M bit areas use MixOct addressing, where a typed address such as I25 means
 * byte 2, bit 5. The code converts that address to a linear bit index (21) with GetMixOctAddress
 * and passes the index to MSCPCmd. It converts the index back with GetMixOctAddressStr when naming
 * the registers it returns. Bit reads on these areas are widened to whole 16-bit words, and the
 * returned bits are then trimmed back to the requested range. Other areas go straight through to
 * the BaseProtocol helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using SCADA.Attr;

namespace SCADA.Drive.IDEC
{
    /// <summary>
    /// IDEC CPU 协议
    /// </summary>
    [Company("和泉(IDEC)")]
    [DisplayName("IDEC CPU (TCP)")]
    [Description("支持 IDEC 公司 Smart系列PLC")]
    [DefaultCommWay(typeof(SCADA.Comm.TcpComm), IPAddress = "192.168.1.5", Port = 2101)]
    public class MSCPTCP : BaseProtocol
    {
        /// <summary>
        /// Null or empty text selects station 0.
        /// </summary>
        public MSCPTCP(SCADA.Comm.IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {

        }

        #region 批量读取的最大字大小

        /// <summary>
        /// One request reads at most 50 words, so the bit areas are limited to 800 points and the
        /// word areas to 50.
        /// </summary>
        private int MaxPackageWordLength { get; set; } = 50;

        #endregion        

        public MSCPTCP(SCADA.Comm.IComm commWay, int address) : base(commWay, address)
        {
            CodeType = CodeType.ASCII;

            #region 初始化区信息

            // I, Q and M take MixOct addresses, while the r bit area and all word areas take plain
            // decimal addresses.
            RegAreas = new List<RegArea>()
            {
                new RegArea(){
                    AreaName=IDECAddressType.I.ToString(),AreaDescription="输入继电器(I)(bit)",AddressWidth=AddressWidth.AddressLayoutBit,RegDataType=RegDataType.Bit,AddressType=AddressType.MixOct,
                    OnceReadCnt=MaxPackageWordLength*16,
                    RegRanges=new List<RegRange>(){new RegRange(0,2047)}
                },
                new RegArea(){
                    AreaName=IDECAddressType.Q.ToString(),AreaDescription="输出继电器(Q)(bit)",AddressWidth= AddressWidth.AddressLayoutBit,RegDataType=RegDataType.Bit,AddressType=AddressType.MixOct,
                    OnceReadCnt=MaxPackageWordLength*16,
                    RegRanges=new List<RegRange>(){new RegRange(0,2047) }
                },
                new RegArea(){
                    AreaName=IDECAddressType.M.ToString(),AreaDescription="内部继电器(M)(bit)",AddressWidth=AddressWidth.AddressLayoutBit,RegDataType=RegDataType.Bit,AddressType=AddressType.MixOct,
                    OnceReadCnt=MaxPackageWordLength*16,
                    RegRanges=new List<RegRange>(){new RegRange(0,2047) }
                },
                new RegArea(){
                    AreaName=IDECAddressType.r.ToString(),AreaDescription="移位继电器(R)(bit)",AddressWidth=AddressWidth.AddressLayoutBit,RegDataType=RegDataType.Bit,AddressType=AddressType.DEC,
                    OnceReadCnt=MaxPackageWordLength*16,
                    RegRanges=new List<RegRange>(){new RegRange(0,2047) }
                },
                new RegArea(){
                    AreaName=IDECAddressType.CP.ToString(),AreaDescription="计数器设定值",AddressWidth=AddressWidth.AddressLayoutInt16,RegDataType=RegDataType.Word,AddressType=AddressType.DEC,
                    OnceReadCnt=MaxPackageWordLength,
                    RegRanges=new List<RegRange>(){new RegRange(0,2047) }
                },
                new RegArea(){
                    AreaName=IDECAddressType.CC.ToString(),AreaDescription="计数器当前值",AddressWidth=AddressWidth.AddressLayoutInt16,RegDataType=RegDataType.Word,AddressType=AddressType.DEC,
                    OnceReadCnt=MaxPackageWordLength,
                    RegRanges=new List<RegRange>(){new RegRange(0,2047) }
                },
                new RegArea(){
                    AreaName=IDECAddressType.TP.ToString(),AreaDescription="定时器设定值",AddressWidth=AddressWidth.AddressLayoutInt16,RegDataType=RegDataType.Word,AddressType=AddressType.DEC,
                    OnceReadCnt=MaxPackageWordLength,
                    RegRanges=new List<RegRange>(){new RegRange(0,2047) }
                },
                new RegArea(){
                    AreaName=IDECAddressType.TC.ToString(),AreaDescription="计数器当前值",AddressWidth=AddressWidth.AddressLayoutInt16,RegDataType=RegDataType.Word,AddressType=AddressType.DEC,
                    OnceReadCnt=MaxPackageWordLength,
                    RegRanges=new List<RegRange>(){new RegRange(0,2047) }
                },
                new RegArea(){
                    AreaName=IDECAddressType.D.ToString(),AreaDescription="数据寄存器",AddressWidth=AddressWidth.AddressLayoutInt16,RegDataType=RegDataType.Word,AddressType=AddressType.DEC,
                    OnceReadCnt=MaxPackageWordLength,
                    RegRanges=new List<RegRange>(){new RegRange(0,2047)}
                }
            };

            #endregion
        }

        #region 读取

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            var regArea = GetRegArea(regNameRange.AreaParse());
            // The range is parsed as decimal digits even for MixOct areas, so I25 yields 25 and
            // the octal-style conversion is applied separately.
            var reg = regNameRange.RangeParse(AddressType.DEC);

            int minAddress = 0;
            int regLength = 0;
            if (regArea.AddressType == AddressType.MixOct)
            {
                // Both ends are converted to linear bit indices and aligned, and the length counts
                // 16-bit words. For example, I0~I27 gives linear 0 and 23; if these align to 0 and
                // 16, the request asks for (16 - 0) / 16 + 1 = 2 words.
                minAddress = GetMixOctAddress(reg.Min).AddressAlignment(AddressAlignmentType.HEX);
                regLength = (GetMixOctAddress(reg.Max).AddressAlignment(AddressAlignmentType.HEX) - minAddress) / 16 + 1;
            }
            else
            {
                minAddress = reg.Min;
                regLength = reg.RangeLength;
            }

            // minAddress is the aligned linear index, which MSCPCmd turns back into octal-style
            // digits for the frame.
            var readResult = SendCmd(CreateCmd(regArea, minAddress, regLength));

            // A failed exchange or decode makes this method return null rather than an empty
            // dictionary.
            if (readResult.ErrorMsg == null)
            {
                if (regArea.AddressType == AddressType.MixOct)
                {
                    var regs = new Dictionary<string, RegInfo>();

                    if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        var min = GetMixOctAddress(reg.Min);
                        var max = GetMixOctAddress(reg.Max);

                        // Only the requested bits are returned. The loop runs from the unaligned
                        // linear start to the requested end, capped by the bits the read words
                        // hold, and each value is read at its offset from the aligned start. For
                        // example, a start of 5 aligned to 0 reads Data[5].
                        for (int i = min; i < Math.Min(max + 1, min + regLength * 16); i++)
                        {
                            // Names use unpadded octal-style text, so linear index 21 is stored
                            // under I25.
                            var regname = regArea.AreaName + GetMixOctAddressStr(i);
                            regs.Add(regname,
                                new RegInfo(this, regname, regArea, i)
                                {
                                    Value = readResult.Data[i - minAddress]
                                });
                        }
                    }
                    else
                    {
                        // For word-width MixOct areas, each 16-bit step is one register, whose
                        // value is the word at (i - minAddress) / 16.
                        var min = GetMixOctAddress(reg.Min).AddressAlignment(AddressAlignmentType.HEX);
                        var max = GetMixOctAddress(reg.Max).AddressAlignment(AddressAlignmentType.HEX);

                        for (int i = min; i < max + 1; i += 16)
                        {
                            var regname = regArea.AreaName + GetMixOctAddressStr(i);
                            regs.Add(regname,
                                new RegInfo(this, regname, regArea, i)
                                {
                                    Value = readResult.Data[(i - minAddress) / 16]
                                });
                        }
                    }

                    return regs;
                }

                // For non-MixOct areas, LoadRegs maps the reply back using the parsed range.
                return this.LoadRegs(reg, regArea, readResult);
            }

            return null;
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            var regaddress = regName.AreaParse();
            var regArea = GetRegArea(regaddress);

            if (regArea.AddressType == AddressType.MixOct)
            {
                // For MixOct areas the length counts bits from the start and is rebuilt as a range
                // name. For I7 with length 3, the end is linear 7 + 2 = 9, written 11, so the call
                // reads I7~11.
                var reg = regName.RangeParse(AddressType.DEC);
                return this.ReadNReg($"{regArea.AreaName}{reg.Min}~{GetMixOctAddressStr(GetMixOctAddress(reg.Min) + length - 1)}");
            }
            else
            {
                // Other areas use the base implementation unchanged.
                return base.ReadNReg(regName, length);
            }
        }
        #endregion

        #region 写入

        /// <summary>
        /// Resetting and setting a bit are single-value writes of 0 and 1.
        /// </summary>
        public override ExecuteResult<bool> ResetBit(string regName) => WriteReg(regName, 0);


        public override ExecuteResult<bool> SetBit(string regName) => WriteReg(regName, 1);

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            var regaddress = regName.AreaParse();
            var regArea = GetRegArea(regaddress);

            RegRange reg = null;
            int addr = 0;
            // MixOct names are converted to a linear bit index, as reads do. Other areas are
            // parsed in their own address type and used as given.
            if (regArea.AddressType == AddressType.MixOct)
            {
                reg = regName.RangeParse(AddressType.DEC);
                addr = GetMixOctAddress(reg.Min);
            }
            else
            {
                reg = regName.RangeParse(regArea.AddressType);
                addr = reg.Min;
            }

            // The write count is the number of values. MSCPCmd then sends one hex digit for a bit
            // area and four per value for a word area.
            var cmd = CreateCmd(regArea, addr, @params.Length, DataDirect.Write);

            cmd.WriteParams = @params.ToList();

            return SendWriteCmd(cmd);
        }
        #endregion

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            // Locking Comm keeps each request paired with its reply when other callers share the
            // Comm object.
            lock (Comm)
            {
                MSCPMessage responseMsg = new MSCPMessage(this, cmd.RegArea);
                // The read ends at byte 13, the CR that MSCPCmd puts on requests. There is no
                // exception handling here, so exceptions from Comm reach the caller.
                responseMsg.MessageBody = Comm.ReadBytes(cmd.Encoding(), new SCADA.Comm.ResponseInfo(SCADA.Comm.ResponseType.EndFlag) { EndFlags = new byte[] { 13 } });

                return responseMsg;
            }
        }

        #region 辅助方法

        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange))
                return new Dictionary<string, RegInfo>();

            // The whole name is upper-cased before the area lookup.
            regNameRange = regNameRange.ToUpper();

            var regArea = GetRegArea(regNameRange.AreaParse());

            if (regArea.AddressType == AddressType.MixOct)
            {
                Dictionary<string, RegInfo> regs = new Dictionary<string, RegInfo>();

                // The registers are built without any device exchange, using the same linear
                // indices and octal-style names as ReadNReg.
                var range = regNameRange.RangeParse(AddressType.DEC);

                // Any address width other than Int16 or Bit on a MixOct area returns null.
                if (regArea.AddressWidth == AddressWidth.AddressLayoutInt16)
                {
                    // Word-width areas step through aligned 16-bit boundaries, giving one register
                    // per word.
                    var min = GetMixOctAddress(range.Min).AddressAlignment(AddressAlignmentType.HEX);
                    var max = GetMixOctAddress(range.Max).AddressAlignment(AddressAlignmentType.HEX);

                    for (int i = min; i < max + 1; i += 16)
                    {
                        var addr = regArea.AreaName + Math.Floor(i * 1.00 / 8).ToString() + (i % 8).ToString("D1");
                        regs.Add(addr, new RegInfo(this, addr, regArea, i));
                    }

                    return regs;
                }

                else if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    // Bit-width areas list every linear index from start to end inclusive, so
                    // I7~11 yields I07, I10 and I11.
                    var min = GetMixOctAddress(range.Min);
                    var max = GetMixOctAddress(range.Max);

                    for (int i = min; i <= max; i++)
                    {
                        var addr = regArea.AreaName + Math.Floor(i * 1.00 / 8).ToString() + (i % 8).ToString("D1");
                        regs.Add(addr, new RegInfo(this, addr, regArea, i));
                    }

                    return regs;
                }
                else
                    return null;

            }
            else
            {
                // Other areas use the base implementation.
                return base.GetRegistersByRangeName(regNameRange);
            }
        }

        /// <summary>
        /// 创建读写命令
        /// </summary>
        /// <param name="regArea"></param>
        /// <param name="startAddress"></param>
        /// <param name="dataLength"></param>
        /// <param name="dataDirect"></param>
        /// <returns></returns>
        private BaseCmd CreateCmd(RegArea regArea, int startAddress, int dataLength, DataDirect dataDirect = DataDirect.Read)
        {
            // Address is passed through as given: a linear bit index for MixOct areas and the
            // parsed address otherwise.
            var cmd = new MSCPCmd()
            {
                DeviceAddress = this.DeviceAddress,
                RegArea = regArea,
                Address = startAddress,
                DataLength = dataLength,
                DataDirect = dataDirect,
            };

            return cmd;
        }

        /// <summary>
        /// 根据输入地址，转换成真实地址
        /// </summary>
        /// <param name="Address"></param>
        /// <returns></returns>
        private int GetMixOctAddress(int Address)
        {
            // Treats the typed number as octal-style digits: all but the last digit form the byte
            // and the last digit is the bit. For example, 25 becomes 2 * 8 + 5 = 21, and the D3
            // padding makes 7 read as "007", giving 7. A last digit of 8 or 9 is not rejected, so
            // 18 gives 16, the same as 20.
            var hex = Address.ToString("D3");

            return (int.Parse(hex.Substring(0, hex.Length - 1)) * 8 + int.Parse(hex.Substring(hex.Length - 1)));
        }

        private string GetMixOctAddressStr(int address)
        {
            // Reverses GetMixOctAddress by writing the quotient by 8 followed by the remainder, so
            // 21 gives 25 and 7 gives 07.
            return Math.Floor(address * 1.00 / 8).ToString() + (address % 8).ToString("D1");
        }
        #endregion
    }
}
