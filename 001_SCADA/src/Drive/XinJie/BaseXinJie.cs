/*
 * Shared Modbus-based driver base for XinJie PLCs. It declares each register area with its address
 * base, byte order and range. It turns register names into commands through the subclass's
 * CreateCmd and sends them with the base protocol's SendCmd or SendWriteCmd. The constructor fixes
 * a per-request block size, smaller for XinJieASCII than for other subclasses, and copies it into
 * each area's OnceReadCnt, which GetRegsRange later uses to split polled registers into block
 * reads. ReadNReg caches its read command per device and range text, and bit and register writes
 * pick single-coil, multiple-coil or multiple-register function codes.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.Drive.XinJie
{
    /// <summary>
    /// CreateCmd is the only abstract hook: subclasses turn a register name, a direction and a
    /// count into a ready command, and every read and write below starts from it, then adjusts the
    /// function code or parameters before sending.
    /// </summary>
    public abstract class BaseXinJie : BaseProtocol
    {
        /// <summary>
        /// 欣界PLC类型
        /// </summary>
        internal XinJieTypes XinJieType { get; set; } = XinJieTypes.XD;
        /// <summary>
        /// 每区域最大读多少个Modbus地址
        /// </summary>
        int BaseReadLength = 50;
        /// <summary>
        /// 创建功能命令
        /// </summary>
        /// <param name="RegName">寄存器名称</param>
        /// <param name="DataDirect">读或者写数据</param>
        /// <param name="DataLength">写多个时提供长度</param>
        /// <returns></returns>
        internal abstract BaseModbusCmd CreateCmd(string RegName, DataDirect DataDirect = DataDirect.Read, int DataLength = 1);
        /// <summary>
        /// 欣界PLC构造函数
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="address">地址</param>
        public BaseXinJie(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }
        /// <summary>
        /// Main constructor; the string overload forwards here with 0 for a null or empty address
        /// and lets int.Parse throw on text that is not a number. Steps run in a fixed order:
        /// target label, block size, area table, then each area's OnceReadCnt, because the last
        /// step needs both the table and the block size.
        /// </summary>
        public BaseXinJie(IComm comm, int address) : base(comm, address)
        {
            TargetDevice = "XinJie XD/XL";
            // The type check sees the runtime type even inside the base constructor, so
            // XinJieASCII drivers get 50 addresses per request and every other subclass 100; the
            // field initializer's value is always replaced here.
            if (this is XinJieASCII)
            {
                BaseReadLength = 50;
            }
            else
            {
                BaseReadLength = 100;
            }
            // Register table that GetRegArea searches by name. X and Y are addressed in octal and
            // the rest in decimal, and only X is marked read-only. Every word area uses the AB,
            // CDAB and EFGHABCD orders for 16-, 32- and 64-bit values, and RegRanges gives each
            // area's address bounds.
            RegAreas = new List<RegArea>
            {
                new RegArea{
                    AreaName =$"{XinJieAddressType.X}",
                    RegSample="X0~X7",
                    AreaDescription="输入点数(X)",
                    AddressWidth =AddressWidth.AddressLayoutBit,
                    AddressType = AddressType.OCT,
                    RegDataType=RegDataType.Bit,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,64),
                        },
                    IsReadOnly =true,
                },
                new RegArea{
                    AreaName =$"{XinJieAddressType.Y}",
                    RegSample="Y0~Y7",
                    AreaDescription="输出点数 (Y)",
                    AddressWidth =AddressWidth.AddressLayoutBit,
                    AddressType = AddressType.OCT,
                    RegDataType=RegDataType.Bit,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,1023),
                        },
                },
                 new RegArea{
                    AreaName =$"{XinJieAddressType.M}",
                    RegSample="M0~M9",
                    AreaDescription="内部继电器(M)",
                    AddressWidth =AddressWidth.AddressLayoutBit,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Bit,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,64),
                        },
                },
                  new RegArea{
                    AreaName =$"{XinJieAddressType.HM}",
                    RegSample="HM0~9",
                    AreaDescription="内部继电器(M)",
                    AddressWidth =AddressWidth.AddressLayoutBit,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Bit,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,64),
                        },
                },
                   new RegArea{
                    AreaName =$"{XinJieAddressType.S}",
                    RegSample="S0",
                    AreaDescription="流程(S)",
                    AddressWidth =AddressWidth.AddressLayoutBit,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Bit,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,1023),
                        },
                },
                    new RegArea{
                    AreaName =$"{XinJieAddressType.SM}",
                    RegSample="SM0",
                    AreaDescription="特殊用内部继电器 (TC)",
                    AddressWidth =AddressWidth.AddressLayoutBit,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Bit,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,1023),
                        },
                },
                     new RegArea{
                    AreaName =$"{XinJieAddressType.T}",
                    RegSample="T0",
                    AreaDescription="定时器(T)",
                    AddressWidth =AddressWidth.AddressLayoutBit,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Bit,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,1023),
                        },
                },
                      new RegArea{
                    AreaName =$"{XinJieAddressType.HT}",
                    RegSample="HT0",
                    AreaDescription="定时器(HT)",
                    AddressWidth =AddressWidth.AddressLayoutBit,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Bit,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,1023),
                        },
                },
                        new RegArea{
                    AreaName =$"{XinJieAddressType.HC}",
                    RegSample="HC0",
                    AreaDescription="计数器(HC)",
                    AddressWidth =AddressWidth.AddressLayoutBit,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Bit,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },
                          new RegArea{
                    AreaName =$"{XinJieAddressType.D}",
                    RegSample="D0",
                    AreaDescription="数据寄存器 (D)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },
                            new RegArea{
                    AreaName =$"{XinJieAddressType.HD}",
                    RegSample="HD0",
                    AreaDescription="数据寄存器 (HD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },

                            new RegArea{
                    AreaName =$"{XinJieAddressType.SD}",
                    RegSample="SD0",
                    AreaDescription="特殊用数据寄存器 (SD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },

                                  new RegArea{
                    AreaName =$"{XinJieAddressType.HSD}",
                    RegSample="HSD0",
                    AreaDescription="特殊用数据寄存器 (SD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },

                new RegArea{
                    AreaName =$"{XinJieAddressType.ID}",
                    RegSample="ID0",
                    AreaDescription=" (ID)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },

                                 new RegArea{
                    AreaName =$"{XinJieAddressType.QD}",
                    RegSample="QD0",
                    AreaDescription=" (QD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },

                new RegArea{
                    AreaName =$"{XinJieAddressType.TD}",
                    RegSample="TD0",
                    AreaDescription="计数值数据 (TD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },
                                    new RegArea{
                    AreaName =$"{XinJieAddressType.CD}",
                    RegSample="CD0",
                    AreaDescription="计数值数据 (TD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },

                new RegArea{
                    AreaName =$"{XinJieAddressType.ETD}",
                    RegSample="ETD0",
                    AreaDescription="(ETD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },

                new RegArea{
                    AreaName =$"{XinJieAddressType.HTD}",
                    RegSample="HTD0",
                    AreaDescription="(HTD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },

                new RegArea{
                    AreaName =$"{XinJieAddressType.HCD}",
                    RegSample="HCD0",
                    AreaDescription="(HCD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },

                new RegArea{
                    AreaName =$"{XinJieAddressType.HSCD}",
                    RegSample="HSCD0",
                    AreaDescription="(HSCD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },
                        new RegArea{
                    AreaName =$"{XinJieAddressType.FD}",
                    RegSample="FD0",
                    AreaDescription="FLASH 寄存器(FD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },
                                   new RegArea{
                    AreaName =$"{XinJieAddressType.SFD}",
                    RegSample="SFD0",
                    AreaDescription="FLASH 寄存器(SFD)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },

                                    new RegArea{
                    AreaName =$"{XinJieAddressType.FS}",
                    RegSample="FS0",
                    AreaDescription="FLASH 寄存器(FS)",
                    AddressWidth =AddressWidth.AddressLayoutInt16,
                    AddressType = AddressType.DEC,
                    RegDataType=RegDataType.Word,
                    TowByteSeq =  TowByteSeq.AB,
                    FourByteSeq = FourByteSeq.CDAB,
                    OCTByteSeq =  OCTByteSeq.EFGHABCD,
                    RegRanges=new List<RegRange>
                        {
                             new RegRange(0,4095),
                        },
                },
            };
            //设置读取长度
            foreach (var item in RegAreas)
            {
                // Bit areas get 16 times the word count and word areas the count itself, so a
                // non-ASCII driver reads up to 1600 points or 100 registers per request, and a
                // XinJieASCII driver 800 or 50.
                if (item.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    item.OnceReadCnt = BaseReadLength * 16;
                }
                else
                {
                    item.OnceReadCnt = BaseReadLength;
                }
            }

        }

        #region ReadN

        /// <summary>
        /// Reads a whole named range, written like the area samples such as X0~X7, in one request
        /// and returns one RegInfo per address, keyed by its register name.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            //解析要读取的寄存器范围
            var region = GetRegArea(regNameRange);
            // The area's address base decides how the range text is parsed, so the octal X and Y
            // areas and the decimal areas read the same digits differently.
            var regRange = regNameRange.RangeParse(region.AddressType);
            // The cache key combines device, direction and the exact range text, so the same range
            // written two ways gets two cached commands.
            var _bufferCmdName = $"{DeviceID}.{DataDirect.Read}_{regNameRange}";
            //读取
            var cmd = GetBufferCmd(_bufferCmdName);
            // The first read of a range builds the command with the parsed length and stores it
            // with its range; later reads of the same text reuse that command unchanged.
            if (cmd == null)
            {
                cmd = CreateCmd(regNameRange, DataDirect.Read, regRange.RangeLength);
                cmd.RegRange = regRange;
                CmdBuffer.TryAdd(_bufferCmdName, cmd);
            };
            // The result's Data, Int32 and Int64 lists are read below by the same index i, one
            // entry per address counted from the range start.
            var result = SendCmd(cmd);

            Dictionary<string, RegInfo> reg = new Dictionary<string, RegInfo> { };
            // Stops at the shorter of the reply and the requested range, so a short reply yields
            // fewer entries and an empty reply an empty dictionary. Each name is the area name
            // plus Min + i rendered in the area's base by IntToAddr.
            for (int i = 0; i < Math.Min(result.Data.Count, regRange.RangeLength); i++)
            {
                //解析完信息，设置值
                var RangRegName = region.AreaName + TagExtersion.IntToAddr(regRange.Min + i, region.AddressType);
                // Bit areas fill only Value; word areas also take the 32- and 64-bit readings at
                // the same index.
                if (region.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    reg.Add(RangRegName, new RegInfo(this, RangRegName, region, regRange.Min + i)
                    {
                        Value = result.Data[i]
                    });
                }
                else
                {
                    reg.Add(RangRegName, new RegInfo(this, RangRegName, region, regRange.Min + i)
                    {
                        Value = result.Data[i],
                        Int32 = result.Int32[i],
                        Int64 = result.Int64[i]
                    });
                }
            }
            return reg;
        }
        #endregion

        #region ResetBit
        /// <summary>
        /// 复位比特位
        /// </summary>
        /// <param name="regName"></param>
        /// <returns></returns>
        public override ExecuteResult<bool> ResetBit(string regName)
        {
            // Clearing a bit reuses the write command built for the name and forces a single-coil
            // write of 0; SetBit below follows the same path with 1.
            var Cmd = CreateCmd(regName, DataDirect.Write);
            Cmd.WriteParams = new List<int> { 0 };
            Cmd.ModbusCmdCode = ModbusCmdCode.WriteSingleCoil;
            return SendWriteCmd(Cmd);
        }
        #endregion

        #region SetBit
        /// <summary>
        /// 设置比特位
        /// </summary>
        /// <param name="regName"></param>
        /// <returns></returns>
        public override ExecuteResult<bool> SetBit(string regName)
        {
            var Cmd = CreateCmd(regName, DataDirect.Write);
            Cmd.WriteParams = new List<int> { 1 };
            Cmd.ModbusCmdCode = ModbusCmdCode.WriteSingleCoil;
            return SendWriteCmd(Cmd);
        }
        #endregion

        #region WriteReg
        /// <summary>
        /// 写寄存器
        /// </summary>
        /// <param name="regName">寄存器名称</param>
        /// <param name="params">除DeviceID和寄存器地址外的必要参数 写比特时参数设置：true、false、1、0等，非0值为真，等于0的值为假，写整数时给出对应范围的整数即可</param>
        /// <returns></returns>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // The command is sized by the number of values passed, before the area is even
            // checked.
            var Cmd = CreateCmd(regName, DataDirect.Write, @params.Length);
            var rge = GetRegArea(regName);
            // In a MixHex area a single value goes through WriteBit instead, and on this path only
            // a value of exactly 1 counts as true, so 2 or -1 writes false; the command built
            // above is then not sent.
            if (rge.AddressType == AddressType.MixHex && @params.Length == 1)
            {
                return WriteBit(regName, @params[0] == 1);
            }
            // All other writes use the multiple-value function codes, even for one value: coils
            // for bit-width areas, holding registers for word areas.
            if (rge.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                Cmd.ModbusCmdCode = ModbusCmdCode.WriteMultipleCoil;
            }
            else
            {
                Cmd.ModbusCmdCode = ModbusCmdCode.WriteMultipleRegister;
            }
            Cmd.WriteParams = @params.ToList();
            return SendWriteCmd(Cmd);
        }
        #endregion

        /// <summary>
        /// Splits the polled registers into block reads: per area, addresses are mapped through
        /// XinJieAddress for the current XinJieType, sorted, and grouped into windows no longer
        /// than the area's OnceReadCnt, each window becoming one ListenPackage.
        /// </summary>
        protected override List<ListenPackage> GetRegsRange(Dictionary<string, RegInfo> regs)
        {
            List<ListenPackage> lpk = new List<ListenPackage>();
            // One entry per distinct area name in the input, resolved back to its RegArea so
            // OnceReadCnt is at hand.
            var addrRgs = regs.GroupBy(t => t.Value.AreaName).Select(g => GetRegArea(g.Key)).ToList();
            foreach (var item in addrRgs)
            {
                //获取区域所有地址
                var inputaddr = regs.Where(t => t.Value.AreaName == item.AreaName).Select(t =>  t.Value.Address ).OrderBy(t => t).ToList();
                // Enum.Parse turns the area name into a XinJieAddressType, so an area name that is
                // not a member of that enum throws ArgumentException. The raw inputaddr list and
                // this mapped list are each sorted on their own values.
                var addrs = regs.Where(t => t.Value.AreaName == item.AreaName).Select(t => XinJieAddress.GetXinJieAddress(XinJieType, (XinJieAddressType)Enum.Parse(typeof(XinJieAddressType), t.Value.AreaName), t.Value.Address)).OrderBy(t => t).ToList();
                int index = 0;
                while (index < addrs.Count)
                {
                    // Each pass opens a window at the lowest mapped address not yet covered.
                    var startAddr = addrs[index];
                    //以地址区域读完后，就要移动到下一个段
                    var r = addrs.Where(t => t <= startAddr + item.OnceReadCnt - 1).OrderBy(t => t).ToList();
                    // Because addrs is sorted, r is a prefix of it ending at the last address
                    // within OnceReadCnt of the start, so its last element is the window end.
                    // Example with OnceReadCnt 100 and mapped addresses 0, 5, 120: the first
                    // window is 0 to 5 with ReadLength 6, the second 120 to 120 with ReadLength 1.
                    var endAddr = r[r.Count - 1];

                    // StartReg is the key of the register whose raw address sits at the same
                    // sorted position as the window start; Regs holds every register of the area
                    // whose mapped address lies between start and end inclusive, and ContinuousNG
                    // starts at 0.
                    lpk.Add(new ListenPackage()
                    {
                        StartReg = regs.Where(t => t.Value.AreaName == item.AreaName && t.Value.Address == inputaddr[index]).FirstOrDefault().Key,
                        RegArea = item,
                        ReadLength = endAddr - startAddr + 1,
                        ContinuousNG = 0,
                        Regs = regs.Values.Where(t =>
                            t.AreaName == item.AreaName &&
                            XinJieAddress.GetXinJieAddress(XinJieType, (XinJieAddressType)Enum.Parse(typeof(XinJieAddressType), t.AreaName), t.Address) >= startAddr &&
                            XinJieAddress.GetXinJieAddress(XinJieType, (XinJieAddressType)Enum.Parse(typeof(XinJieAddressType), t.AreaName), t.Address) <= endAddr).ToList()
                    });
                    // With the increment this makes index equal to r.Count, the first position
                    // past the window. Repeats of one address always fall in the same window,
                    // since r takes every value up to the bound.
                    index = r.Count - 1;
                    index++;
                }
            }
            // Packages come out area by area, in the order each area first appears in the input,
            // with windows in ascending address order within an area.
            return lpk;
        }
    }
}
