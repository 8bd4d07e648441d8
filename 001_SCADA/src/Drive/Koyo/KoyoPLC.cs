/*
 * Describes a Koyo PLC's register areas and reads them through a command exchange on a shared
 * Comm. BaseKoyoPLC fills RegAreas in its constructor and expands range names into empty register
 * entries. CCMPLC's ReadNReg runs a handshake, builds a CCMCmd, sends it through SendCmd and maps
 * the returned data back onto register names. Handshake and SendCmd each lock Comm for their own
 * exchange. Writes and bit set/reset return false without contacting the device.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Koyo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SCADA.Drive.Koyo
{
    public abstract class BaseKoyoPLC : BaseProtocol
    {
        /// <summary>
        /// A null or empty address string means station 0. Any other text must parse as an int, or
        /// int.Parse throws.
        /// </summary>
        public BaseKoyoPLC(SCADA.Comm.IComm comm, string address)
            : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        /// <summary>
        /// OnceReadCnt is halved for any CCMPLC instance: R, T and C get 32 instead of 64, and
        /// every other area gets 256 instead of 512. Every area uses OCT addressing.
        /// </summary>
        public BaseKoyoPLC(SCADA.Comm.IComm CommWay, int Address) : base(CommWay, Address)
        {
            //读写混合区域开始
            RegAreas.Add(new RegArea { AreaName = "R", AreaDescription = "数据寄存器", AddressType = AddressType.OCT, AddressWidth = AddressWidth.AddressLayoutInt16, RegDataType = RegDataType.Word,OnceReadCnt=(this is CCMPLC) ?32:64, RegRanges = new List<RegRange> { new RegRange(0, 4095) } });//00000 – 04095
            RegAreas.Add(new RegArea { AreaName = "GI", AreaDescription = "GENIUS输入GI", AddressType = AddressType.OCT, AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, OnceReadCnt = (this is CCMPLC) ? 256 : 512, RegRanges = new List<RegRange> { new RegRange(0, 2047) } });//00000 – 02047
            RegAreas.Add(new RegArea { AreaName = "GQ", AreaDescription = "GENIUS输入GQ", AddressType = AddressType.OCT, AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, OnceReadCnt = (this is CCMPLC) ? 256 : 512, RegRanges = new List<RegRange> { new RegRange(0, 2047) } });//00000 – 02047
            RegAreas.Add(new RegArea { AreaName = "I", AreaDescription = "输入I", AddressType = AddressType.OCT, AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, OnceReadCnt = (this is CCMPLC) ? 256  : 512, RegRanges = new List<RegRange> { new RegRange(0, 1023) } });//00000 – 01023
            RegAreas.Add(new RegArea { AreaName = "Q", AreaDescription = "输出Q", AddressType = AddressType.OCT, AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, OnceReadCnt = (this is CCMPLC) ? 256 : 512, RegRanges = new List<RegRange> { new RegRange(0, 1023) } });//00000 – 01023
            RegAreas.Add(new RegArea { AreaName = "M", AreaDescription = "内部继电器M", AddressType = AddressType.OCT, AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, OnceReadCnt = (this is CCMPLC) ? 256 : 512, RegRanges = new List<RegRange> { new RegRange(0, 2047) } });//00000 – 02047
            RegAreas.Add(new RegArea { AreaName = "S", AreaDescription = "级联S", AddressType = AddressType.OCT, AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, OnceReadCnt = (this is CCMPLC) ? 256 : 512, RegRanges = new List<RegRange> { new RegRange(0, 1023) } });//00000 – 01023
            RegAreas.Add(new RegArea { AreaName = "T", AreaDescription = "计时器T", AddressType = AddressType.OCT, AddressWidth = AddressWidth.AddressLayoutInt16, RegDataType = RegDataType.Word, OnceReadCnt = (this is CCMPLC) ? 32 : 64, RegRanges = new List<RegRange> { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea { AreaName = "C", AreaDescription = "计数器C", AddressType = AddressType.OCT, AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, OnceReadCnt = (this is CCMPLC) ? 32 : 64, RegRanges = new List<RegRange> { new RegRange(0, 255) } });
            RegAreas.Add(new RegArea { AreaName = "SP", AreaDescription = "特殊继电器 SP", AddressType = AddressType.OCT, AddressWidth = AddressWidth.AddressLayoutBit, RegDataType = RegDataType.Bit, OnceReadCnt = (this is CCMPLC) ? 256 : 512, RegRanges = new List<RegRange> { new RegRange(0, 511) } });
        }   
        /// <summary>
        /// Builds one entry per address in the range, with a null value and no device access. Names
        /// are the area name plus the IntToOct form of each numeric address, the same form ReadNReg
        /// uses for its keys.
        /// </summary>
        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange)) return new Dictionary<string, RegInfo>();
            // Upper-casing lets lower-case input match area names, which are registered in
            // capitals.
            regNameRange = regNameRange.ToUpper();//大写
            RegArea regArea = GetRegArea(regNameRange.AreaParse());
            var targetReg = regNameRange.MixOctRangeParse();//混合编址
            Dictionary<string, RegInfo> ds = new Dictionary<string, RegInfo>();
            for (int i = 0; i < targetReg.RangeLength; i++)
            {
                var regName = regArea.AreaName + (targetReg.Min + i).IntToOct();
                ds.Add(regName, new RegInfo(this, regName, targetReg.Min + i) { Value = null });
            }
            return ds;
        }
    }

    [Company("光洋(Koyo)")]
    [DisplayName("光洋PLC CPU")]
    [Description("此协议 光洋PLC SH2 CPU通信")]
    public class CCMPLC : BaseKoyoPLC
    {
        /// <summary>
        /// Uses the same address rule as the base class: empty means 0, otherwise int.Parse.
        /// </summary>
        public CCMPLC(SCADA.Comm.IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        public CCMPLC(Comm.IComm CommWay, int Address) : base(CommWay, Address)
        {
            DeviceAddress = Address;
            // SendCmd uses the numeric value of CodeType when computing the expected reply length,
            // so changing this default changes how many bytes a read waits for.
            this.CodeType = CodeType.Bin;//默认Bin码
        }


        /// <summary>
        /// Sends 0x04 with no reply expected, then 'N', the station byte and 0x05, and waits for
        /// three bytes whose last one is 0x06. Station 1, for example, is sent as 0x21.
        /// ConnectState is updated from the outcome after the lock is released.
        /// </summary>
        private bool Handshake()
        {
            bool isOK = false;
            lock (Comm)
            {
                Comm.ReadBytes(new List<byte> { 0x04 }, new ResponseInfo(ResponseType.Length) { Length = 0 });//0x04 重设同步
                var reBytes = Comm.ReadBytes(new List<byte> { 0x4E/*同步命令N*/,(byte)(DeviceAddress+0x20)/*站号[站号为2Byte，将站号后端加上20Hex]*/, 0x05 }, new ResponseInfo(ResponseType.Length) { Length = 3 });
                if (reBytes.Count == 3 && reBytes[2] == 0x06)//收到0x06设备确认
                {
                    isOK = true;
                }
                else
                    ScadaExtersion.PrintDebugLine(GetType().Name + " 在握手时收到的数据长度小于4");
            }

            ConnectState = isOK ? ConnectStates.Connected : ConnectStates.UnConnect;

            return isOK;

        }

        /// <summary>
        /// Returns null when the handshake fails or when any exception is thrown; the exception is
        /// printed first. Otherwise it returns register entries keyed like GetRegistersByRangeName
        /// but holding the read values. The handshake runs before every ReadNReg.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {

            try
            {
                if (Handshake())
                {
                    RegArea regArea = GetRegArea(regNameRange.AreaParse());
                    //混合编址

                    var targetReg = regNameRange.MixOctRangeParse();
                    CCMCmd paCmd = null;
                    {
                        paCmd = new CCMCmd
                        {
                            MessageCodeType = CodeType,
                            DeviceAddress = DeviceAddress,
                            Address = targetReg.Min,
                            DataDirect = DataDirect.Read,
                            RegArea = regArea,
                            DataLength = targetReg.RangeLength
                        };
                        //配置
                        if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)    //对于位来讲需要补足8的整数倍
                        {
                            // Bit reads start on a multiple of 8 and cover whole bytes. For
                            // addresses 13 to 20, the start rounds down to 8, and (20 - 8 + 1) / 8
                            // = 1.625 rounds up to 2, so 16 bits are requested.
                            var startAddrOfOur = (targetReg.Min / 8) * 8;    //每次起始刚要在8的整数倍上

                            paCmd.DataLength = (int)Math.Ceiling((targetReg.Max - startAddrOfOur + 1) / 8.0) * 8;
                        }

                    }
                    var temp = SendCmd(paCmd);
                    var ds = new Dictionary<string, RegInfo>();
                    // Returned bits begin at that multiple of 8, so the first Min % 8 values are
                    // skipped. With Min 13, the first entry comes from data index 5.
                    int skip = regArea.AddressWidth == AddressWidth.AddressLayoutBit ? targetReg.Min % 8 : 0;//位数据从8的整数倍开始返回
                    // The bound is the smaller of the data left after the skip and the requested
                    // count. A short reply therefore yields fewer entries instead of an index
                    // error.
                    for (int i = 0; i < Math.Min(temp.Data.Count - skip, targetReg.RangeLength); i++)
                    {
                        var regName = regArea.AreaName + (targetReg.Min + i).IntToOct();
                        ds.Add(regName, new RegInfo(this, regName, targetReg.Min + i) { Value = temp.Data[i + skip] });
                    }
                    return ds;
                }
            }
            catch (Exception ex)
            {
                SCADA.ScadaExtersion.Print(ex);
            }
            return null;
        }

        /// <summary>
        /// Builds a range string "start~end", where end is Min + length - 1 in IntToOct form, and
        /// passes it to the range overload. A length of 1 gives a one-address range.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            RegArea regArea = GetRegArea(regName.AreaParse());
            var targetReg = regName.MixOctRangeParse();
            return ReadNReg(regName + "~" + (targetReg.Min + length - 1).IntToOct());
        }
        /// <summary>
        /// 目前不支持
        /// </summary>
        /// <param name="regName"></param>
        public override ExecuteResult<bool> ResetBit(string regName)
        {
            // The false literal converts to a failed ExecuteResult<bool>; SetBit and WriteReg
            // below do the same and send nothing.
            return false;
        }

        /// <summary>
        /// 目前不支持
        /// </summary>
        /// <param name="regName"></param>
        public override ExecuteResult<bool> SetBit(string regName)
        {
            return false;
        }

        /// <summary>
        /// 暂时不支持
        /// </summary>
        /// <param name="regName"></param>
        /// <param name="params"></param>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return false;
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            var _message = new CCMMessage(this, cmd.RegArea);
                lock (Comm)
                {
                    if (this is CCMPLC)
                    {
                        switch (cmd.DataDirect)
                        {
                            case DataDirect.Read:
                                // Expected length is the data bits (DataLength times the
                                // AddressWidth value) divided by 8, times the CodeType value, plus
                                // 4 for ACK, STX, ETX and LRC. The declared enum values therefore
                                // decide the byte count.
                                _message.MessageBody = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.Length) { Length = cmd.DataLength * (int)cmd.RegArea.AddressWidth / 8 * (int)CodeType + 4 });//ACK STX 数据 ETX LRC
                                break;
                            case DataDirect.Write:
                                // A write waits for a two-byte reply.
                                _message.MessageBody = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.Length) { Length = 2 });
                                break;
                            default: break;
                        }
                    }
                    else
                    {

                        int length = 0;
                        switch (cmd.DataDirect)
                        {
                            case DataDirect.Read:
                                if (cmd.RegArea.RegDataType == RegDataType.Bit)
                                {
                                    length = ((cmd.DataLength + (8 - cmd.DataLength % 8)) / 8);
                                }
                                else
                                {
                                    length = cmd.DataLength * 2;
                                }
                                break;
                            case DataDirect.Write:
                            default: length = 2; break;
                        }
                        Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.Length) { Length = length });
                    }
                }
            
            return _message;
        }
    }
}
