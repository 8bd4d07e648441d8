/*
 * Driver for a CNC controller over TCP that exposes seven register areas. ReadNReg turns a
 * register name into a CNCCmd of group, type and address and sends it through ReadValue. ReadValue
 * reads a reply ending in two 0x25 bytes and strips its framing, and the resulting text is wrapped
 * in a RegInfo. WriteReg always reports failure and SendCmd returns null, so device traffic goes
 * only through ReadValue. GetRegistersByRangeName expands a name or range into the registers the
 * scanner will request.
 */
using SCADA.Comm;
using SCADA.Sampling.SanWeiJia.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SCADA.Drive.SanWeiJia
{
    /// <summary>
    /// 三维家驱动器
    /// </summary>
    [DisplayName("三维家驱动器")]
    [Description("三维家驱动器通信")]
    [Attr.DefaultCommWay(typeof(TcpComm), Port = 10000)]
    public class CNCDevice : BaseProtocol
    {
        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="comm"></param>
        /// <param name="address"></param>
        public CNCDevice(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="commWay"></param>
        /// <param name="addr"></param>
        public CNCDevice(IComm commWay, int addr) : base(commWay, addr)
        {
            // The X and Y bit areas cover indexes 0–25 and are read one register per request.
            this.RegAreas.Add(new RegArea()
            {
                AreaName = "X",
                AreaDescription = "输入继电器(X)",
                RegDataType = RegDataType.Bit,
                AddressWidth = AddressWidth.AddressLayoutBit,
                OnceReadCnt = 1,
                RegSample = "X1",
                RegRanges = new List<RegRange>() { new RegRange(0, 25) }
            }
            );
            this.RegAreas.Add(new RegArea()
            {
                AreaName = "Y",
                AreaDescription = "输出继电器(Y)",
                RegDataType = RegDataType.Bit,
                AddressWidth = AddressWidth.AddressLayoutBit,
                OnceReadCnt = 1,
                RegSample = "Y0",
                RegRanges = new List<RegRange>() { new RegRange(0, 25) }
            }
            );
            // MODEL, ALARM, EMG, PARAM and SERVO are declared as Int32 word areas with range 0–25.
            // MODEL, ALARM and EMG are addressed by area name alone.
            this.RegAreas.Add(new RegArea()
            {
                AreaName = "MODEL",
                AreaDescription = "MODEL",
                RegDataType = RegDataType.Word,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                OnceReadCnt = 1,
                RegSample = "MODEL",
                RegRanges = new List<RegRange>() { new RegRange(0, 25) }
            }
            );
            this.RegAreas.Add(new RegArea()
            {
                AreaName = "ALARM",
                AreaDescription = "ALARM",
                RegDataType = RegDataType.Word,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                OnceReadCnt = 1,
                RegSample = "ALARM",
                RegRanges = new List<RegRange>() { new RegRange(0, 25) }
            }
            );
            this.RegAreas.Add(new RegArea()
            {
                AreaName = "EMG",
                AreaDescription = "EMG",
                RegDataType = RegDataType.Word,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                OnceReadCnt = 1,
                RegSample = "EMG",
                RegRanges = new List<RegRange>() { new RegRange(0, 25) }
            }
            );
            this.RegAreas.Add(new RegArea()
            {
                AreaName = "PARAM",
                AreaDescription = "PARAM",
                RegDataType = RegDataType.Word,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                OnceReadCnt = 1,
                RegSample = "PARAM",
                RegRanges = new List<RegRange>() { new RegRange(0, 25) }
            }
            );
            this.RegAreas.Add(new RegArea()
            {
                AreaName = "SERVO",
                AreaDescription = "SERVO",
                RegDataType = RegDataType.Word,
                AddressWidth = AddressWidth.AddressLayoutInt32,
                OnceReadCnt = 1,
                RegSample = "SERVO",
                RegRanges = new List<RegRange>() { new RegRange(0, 25) }
            }
            );

        }

        /// <summary>
        /// Maps a PARAM index from 1 to 11 to the device address sent in the command. Any other
        /// index yields an empty result with no device traffic.
        /// </summary>
        static Dictionary<int, int> paraAddressDic = new Dictionary<int, int>() {
                {1,0x7E0002 },{2,0x7E0007 },{3,0x7E000C },{4,0x7E0011 },
                {5,0x7E0016 },{6,0x7E001B },{7,0x7E0020 },{8,0x7E0025 },
                {9,0x112000F },{ 10,0x1120010},{ 11,0x1120011},
            };

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            var areaName = TagExtersion.AreaParse(regNameRange);
            // A name without digits, such as "MODEL", gets range 0..0 without calling RangeParse.
            // X, Y and PARAM indexes are parsed as decimal, so "X5" gives Min 5.
            var range = regNameRange.IndexOfAny("0123456789".ToCharArray()) < 0 ? new RegRange(0, 0) : TagExtersion.RangeParse(regNameRange, AddressType.DEC);
            var result = new Dictionary<string, RegInfo>();
            var cmdModel = new CNCCmd();
            if (areaName == "X" || areaName == "Y" || areaName == "PARAM")//根据地址获取
            {
                if (areaName == "PARAM")
                {
                    cmdModel.Group = "";
                    cmdModel.Type = "3";
                    // Only range.Min is used, so a PARAM range reads a single parameter.
                    if (!paraAddressDic.TryGetValue(range.Min, out var paraAddr))
                        return result;
                    cmdModel.Addr = paraAddr;
                }
                else
                {
                    // X and Y share group "5" and differ by type, with the bit index as address;
                    // for example, "Y3" becomes group 5, type 1, address 3.
                    cmdModel.Group = "5";
                    if (areaName == "X")
                        cmdModel.Type = "0";
                    else if (areaName == "Y")
                        cmdModel.Type = "1";
                    cmdModel.Addr = range.Min;
                }
            }
            else if (areaName == "MODEL")
            {
                // MODEL, ALARM and EMG use type "1" with an empty group and fixed addresses 1, 4
                // and 8.
                cmdModel.Group = "";
                cmdModel.Type = "1";
                cmdModel.Addr = 1;
            }
            else if (areaName == "ALARM")
            {
                cmdModel.Group = "";
                cmdModel.Type = "1";
                cmdModel.Addr = 4;
            }
            else if (areaName == "EMG")
            {
                cmdModel.Group = "";
                cmdModel.Type = "1";
                cmdModel.Addr = 8;
            }
            else if (areaName == "SERVO")
            {
            }
            // A null or empty reply leaves the result dictionary empty.
            string value = ReadValue(cmdModel);
            if (!string.IsNullOrEmpty(value))
            {
                if (areaName == "X" || areaName == "Y")
                {
                    // The name is rebuilt from the area and the parsed index, so "X05" is stored
                    // as "X5". Any reply other than "false" counts as 1.
                    var regName = $"{areaName}{range.Min}";
                    result[regName] = new RegInfo(this, regName)
                    {
                        Value = (value == "false" ? (int?)0 : 1)
                    };
                }
                else if (areaName == "PARAM")
                {
                    // Parameter values are kept as the raw reply text.
                    var regName = $"{areaName}{range.Min}";
                    result[regName] = new RegInfo(this, regName)
                    {
                        StringValue = value
                    };
                }
                else if (areaName == "SERVO")
                {
                    // The key is printed in base 8 by Convert.ToString(…, 8); if the octal parse
                    // gives 8, the name is "SERVO10". The value is 0, and the reply text is not
                    // stored.
                    var regName = areaName + Convert.ToString(TagExtersion.RangeParse(regNameRange, AddressType.OCT).Min, 8);
                    result.Add(regName, new RegInfo(this, regName, 0));
                }
                else
                {
                    // MODEL, ALARM and EMG results are stored under the bare area name with the
                    // raw reply text.
                    var regName = areaName ?? "";
                    result[regName] = new RegInfo(this, regName)
                    {
                        StringValue = value
                    };
                }
            }

            return result;


        }
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // Writing is not supported; every call returns a failed result.
            return false;
        }

        private string ReadValue(BaseCmd cmd)
        {
            // Locking on the shared Comm keeps one request and its reply together when several
            // threads read.
            lock (this.Comm)
            {
                ResponseInfo commcmd = new ResponseInfo(ResponseType.FlagAndUnknownFlag)
                {
                    EndFlags = new byte[] { 0x25, 0x25 },
                    ComputeFlagsFromData = _ => new byte[] { 0x25, 0x25 }
                };
                // The reply is read until the two 0x25 end bytes. A null buffer returns null,
                // which ReadNReg treats as no data.
                var buffer = this.Comm.ReadBytes(cmd.Encoding(), commcmd);
                if (buffer == null)
                {
                    return null;
                }
                string bufferStr = ScadaExtersion.ListToString(buffer);
                // Drops the first and last two characters and removes commas; for example,
                // "##12,5##" gives "125". A reply shorter than four characters makes Substring
                // throw.
                return bufferStr.Substring(2, bufferStr.Length - 4).Replace(",", "");
            }
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            // Unused path; reads go through ReadValue instead.
            return null;
        }
        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            Dictionary<string, RegInfo> dic = new Dictionary<string, RegInfo>();
            if (string.IsNullOrEmpty(regNameRange))
            {
                return dic;
            }
            // Uppercasing lets lower-case names match the area names.
            regNameRange = regNameRange.ToUpper();
            var regArea = this.GetRegArea(regNameRange);
            if (regArea.AreaName == "X" || regArea.AreaName == "Y" || regArea.AreaName == "PARAM")
            {
                // X, Y and PARAM use the base class expansion, so each index becomes its own
                // register.
                return base.GetRegistersByRangeName(regNameRange);
            }
            else if (regArea.AreaName == "SERVO")
            {
                // Every octal index in the range gets its own entry with value 0. For example, a
                // parsed range of 8..10 yields SERVO10, SERVO11 and SERVO12.
                var range = TagExtersion.RangeParse(regNameRange, AddressType.OCT);
                for (int i = range.Min; i <= range.Max; i++)
                {
                    var regName = regArea.AreaName + Convert.ToString(i, 8);
                    dic.Add(regName, new RegInfo(this, regName, 0));
                }
            }
            else if (regArea.AreaName == "MODEL")
            {
                // MODEL, ALARM and EMG each produce one register keyed by the area name, whatever
                // digits follow it.
                dic.Add(regArea.AreaName, new RegInfo(this, regArea.AreaName, 0));
            }
            else if (regArea.AreaName == "ALARM")
            {
                dic.Add(regArea.AreaName, new RegInfo(this, regArea.AreaName, 0));
            }
            else if (regArea.AreaName == "EMG")
            {
                dic.Add(regArea.AreaName, new RegInfo(this, regArea.AreaName, 0));
            }
            return dic;
        }
    }
}
