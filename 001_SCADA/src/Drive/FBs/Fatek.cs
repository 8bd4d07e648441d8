/*
 * Reads and writes FBs PLC memory as ASCII frames over the configured IComm. The constructor
 * declares the bit areas X, Y, M and S and the word areas T, C and R, each with its address ranges
 * and per-request limit. ReadNReg turns a range name into one FatekCmd. SendCmd exchanges the
 * encoded frame under a lock on Comm and wraps the reply in a FatekMessage, and LoadRegs maps the
 * decoded values back onto register names. WriteReg builds a write FatekCmd that carries the
 * values and hands it to SendWriteCmd, except that a single value for a MixHex area goes to
 * WriteBit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SCADA.Attr;
using SCADA.Comm;

namespace SCADA.Drive.FBs
{
    /// <summary>
    /// 永宏PLC
    /// </summary>
    [Company("永宏(FATEK)")]
    [DisplayName("永宏 FBs CPU")]
    [Description("此协议 支持永宏 FBs CPU通信,TCP 默认端口 500")]
    [DefaultCommWay(typeof(TcpComm), IPAddress = "192.168.1.3", Port = 500)]
    public class Fatek : BaseProtocol
    {
        /// <summary>
        /// Null or empty text selects station 0; any other text must be a decimal integer.
        /// </summary>
        public Fatek(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {

        }

        public Fatek(IComm comm, int address) : base(comm, address)
        {
            TargetDevice = "Fatek PLC";
            CodeType = CodeType.ASCII;

            // OnceReadCnt caps one request at 256 points for bit areas and 64 for word areas. R is
            // the only area with two separate address ranges.
            RegAreas = new List<RegArea>()
            {
                new RegArea(){
                    AreaName="X",AddressWidth= AddressWidth.AddressLayoutHalfByte,RegDataType=RegDataType.Bit,
                    OnceReadCnt=256,
                    RegRanges=new List<RegRange>(){new RegRange(0,255) }
                },
                new RegArea(){
                    AreaName="Y",AddressWidth= AddressWidth.AddressLayoutHalfByte,RegDataType=RegDataType.Bit,
                    OnceReadCnt=256,
                    RegRanges=new List<RegRange>(){new RegRange(0,255) }
                },
                new RegArea(){
                    AreaName="M",AddressWidth= AddressWidth.AddressLayoutHalfByte,RegDataType=RegDataType.Bit,ASCIIFourByteSeq= FourByteSeq.ABCD,
                    OnceReadCnt=256,
                    RegRanges=new List<RegRange>(){new RegRange(0,1399) }
                },
                new RegArea(){
                    AreaName="S",AddressWidth= AddressWidth.AddressLayoutHalfByte,RegDataType=RegDataType.Bit,ASCIIFourByteSeq= FourByteSeq.ABCD,
                    OnceReadCnt=256,
                    RegRanges=new List<RegRange>(){new RegRange(0,999) }
                },
                new RegArea(){
                    AreaName="T",AddressWidth= AddressWidth.AddressLayoutHalfByte,RegDataType=RegDataType.Word,ASCIIFourByteSeq= FourByteSeq.ABCD,
                    OnceReadCnt=64,
                    RegRanges=new List<RegRange>(){new RegRange(0,255)}
                },
                new RegArea(){
                    AreaName="C",AddressWidth=AddressWidth.AddressLayoutInt16,RegDataType=RegDataType.Word,ASCIIFourByteSeq= FourByteSeq.ABCD,
                    OnceReadCnt=64,
                    RegRanges=new List<RegRange>(){new RegRange(0,255)}
                },
                new RegArea(){
                    AreaName="R",AddressWidth= AddressWidth.AddressLayoutInt16,RegDataType=RegDataType.Word,ASCIIFourByteSeq= FourByteSeq.ABCD,
                    OnceReadCnt=64,
                    RegRanges=new List<RegRange>(){new RegRange(0,3839),new RegRange(5000,8071) }
                }
            };
        }

        public override Dictionary<string, RegInfo> ReadNReg(string RegName)
        {
            // The area comes from the name's prefix, and the numeric range is parsed as decimal.
            var regArea = GetRegArea(RegName.AreaParse());
            var reg = RegName.RangeParse(AddressType.DEC);

            //永宏位变量在内存中是以16为一个单位存储的，採读位变量时，若起始地址不是16 的倍数，PLC  会传回起始地址附近16 颗排成一个word 得值。
            // 于是，便造成传回来的数量比﹝个数+个数字串﹞来得多。故採字变量﹝DST﹞来遍译成二進位(bitt pattern),再由PC side 抽离出欲得到的位变量值。
            if (regArea.RegDataType == RegDataType.Bit)
            {
                // Alignment happens before RangeLength is read. As a result, both the count sent
                // to the PLC and the range handed to LoadRegs cover the widened block.
                reg = reg.AddressAlignment(AddressAlignmentType.HEX);
            }

            int regLength = reg.RangeLength;
            // SendCmd always returns a FatekMessage, so this cast does not produce null. A failed
            // exchange shows up in the message's ErrorMsg instead.
            var msgResult = SendCmd(CreateCmd(regArea, reg.Min, regLength)) as FatekMessage;

            return this.LoadRegs(reg, regArea, msgResult);
        }

        #region 写入

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            var regArea = GetRegArea(regName);
            // A single value for a MixHex area is written as one bit through WriteBit. Every other
            // case becomes a block write that starts at the range's first address and carries one
            // element per value.
            if (regArea.AddressType == AddressType.MixHex && @params.Length == 1)
            {
                return WriteBit(regName, @params[0] == 1);
            }
            else
            {
                var reg = regName.RangeParse(AddressType.DEC);
                var cmd = CreateCmd(regArea, reg.Min, @params.Length, DataDirect.Write);

                // The values are attached after CreateCmd so that FatekCmd.Encoding can append
                // them to the frame.
                cmd.WriteParams = @params.ToList();

                return SendWriteCmd(cmd);
            }
        }
        #endregion

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            // Locking Comm keeps a request and its reply together when other code using the same
            // Comm object sends at the same time.
            lock (Comm)
            {
                FatekMessage responseMsg = new FatekMessage(this, cmd.RegArea);
                try
                {
                    // The read stops at byte 0x03, which is the terminator FatekCmd.Encoding
                    // appends to requests.
                    List<byte> rtnmsg = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x03 } });

                    // An empty reply becomes an error message. A null reply would throw at Count
                    // and be caught below, so either way the caller gets a message rather than an
                    // exception.
                    if (rtnmsg.Count > 0)
                        responseMsg.MessageBody = rtnmsg;
                    else
                        responseMsg.ErrorMsg = this.GetType().Name + " 收到的数据不正确,请确认数据格式";
                }
                catch (Exception ex)
                {
                    // Any exception from the exchange is reported through ErrorMsg instead of
                    // propagating.
                    responseMsg.ErrorMsg = ex.Message;
                }

                return responseMsg;
            }
        }

        #region 读写命令

        //创建读取地址
        private FatekCmd CreateCmd(RegArea regArea, int startAddress, int dataLength = 1, DataDirect dataDirect = DataDirect.Read)
        {
            // Read is the default direction and one point is the default length; the station
            // number is copied from the protocol.
            var cmd = new FatekCmd()
            {
                DataDirect = dataDirect,
                RegArea = regArea,
                Address = startAddress,
                DeviceAddress = this.DeviceAddress,
                DataLength = dataLength
            };

            return cmd;
        }

        #endregion
    }
}
