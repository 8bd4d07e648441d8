using SCADA;
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;

namespace SCADA.Drive.Siemens.S7Comm
{
    [DisplayName("西门子S7Comm TCP")]
    [Description("")]
    public abstract class S7Comm : BaseS7_200
    {
        public S7Comm(IComm CommWay, int Address) : base(CommWay, Address)
        {
            TargetDevice = "S7-200 Smart Tcp";
            DeviceAddress = Address;
            CodeType = CodeType.Bin;
        }

        /// <summary>
        /// 发送握手消息
        /// </summary>
        /// <returns></returns>
        private bool Handshake()
        {
            if (ConnectState == ConnectStates.Connected)
            {
                return true;
            }
            bool result = false;
            TPKT tpkt = new TPKT();
            List<byte> cotp = new COTP
            {
                PDUType = PDUType.CR,
                Destination = 0,
                Source = 1,
                Parameters =
                {
                    //TPDU最大长度1024
                    new COTPParameter{Code = 0xc0, Parameters = new List<byte>{0x0a}},
                    new COTPParameter{Code = 0xc1, Parameters = new List<byte> { 0x02, 0x01 } },
                    new COTPParameter{Code =0xc2, Parameters = new List<byte>{ 0x02, 0x01 } }
                }
            }.Encoding();
            tpkt.Length = cotp.Count + 4;
            List<byte> bytes = new List<byte>();
            bytes.AddRange(tpkt.Encoding());
            bytes.AddRange(cotp);
            lock (Comm)
            {
                var returnBytes = Comm.ReadBytes(bytes, new ResponseInfo(ResponseType.LengthAndUnknownLength)
                {
                    Length = 5,
                    ComputeLengthFromData = (data =>
                    {
                        return data[4];
                    })
                });
                //看看是否是正确的回复
                if (returnBytes[5] == 0xd0)
                {
                    result = true;
                }
                else
                {
                    (GetType().Name + " 在握手是没有收到正确的确认信号").PrintDebugLine();
                }
            }
            ConnectState = result ? ConnectStates.Connected : ConnectStates.Disconnect;
            return result;
        }

        private S7CommCmd CreateCmd(string RegName, DataDirect DataDirect = DataDirect.Read, int DataLength = 1)
        {
            return new S7CommCmd()
            {
                DeviceAddress = DeviceAddress,
                DataDirect = DataDirect,
                RegArea = GetRegArea(RegName.AreaParse()),
                Address = RegName.AddrParse(),
                DataLength = DataLength,
                S7Type = S7Type
            };
        }
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            try
            {
                if (Handshake())
                {
                    RegArea regArea = GetRegArea(regNameRange.AreaParse());
                    S7CommCmd cmd = null;
                    RegRange regRange = null;
                    if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        S7BitRegRange bitRange = regNameRange.S7BitRegRangeParse();
                        cmd = CreateCmd(regArea.AreaName + "B" + bitRange.StartReg.ByteAddr.ToString(), DataLength: (bitRange.EndReg.ByteAddr - bitRange.StartReg.ByteAddr) + 1);
                        regRange = new RegRange(bitRange.StartAddr, bitRange.EndAddr);
                    }
                    else
                    {
                        regRange = regNameRange.RangeParse();
                        if (regArea.AddressWidth == AddressWidth.AddressLayoutInt16 && (regRange.Max - regRange.Min) % 2 != 0)
                        {
                            regRange = new RegRange(regRange.Min, regRange.Max + 1);
                        }
                        int width = (int)regArea.AddressWidth;
                        var charNumber = (int)Math.Ceiling((regRange.RangeLength - 1 + width / 8) * 1d / (width / 8));
                        if (regArea.AreaName == "AIW" || regArea.AreaName == "AQW")
                        {
                            cmd = CreateCmd(regArea.AreaName + (regRange.Min * 2).ToString(), DataLength: charNumber);
                        }
                        else
                        {
                            cmd = CreateCmd(regNameRange, DataLength: charNumber);
                        }
                    }
                    //发送并接收消息
                    var s7CommMessage = SendCmd(cmd) as S7CommMessage;
                    //解析消息并积攒到返回集
                    var result = new Dictionary<string, RegInfo>();
                    if (s7CommMessage.ErrorMsg == null)
                    {
                        return LoadRegs(regRange, regArea, s7CommMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Print();
            }
            return new Dictionary<string, RegInfo>();
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            var regArea = GetRegArea(regName.AreaParse());
            int addr;
            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                addr = regName.S7BitRegParse().StartAddress;
            }
            else
            {
                addr = regName.AddrParse();
            }
            var cmd = CreateCmd(regArea.AreaName + (regArea.AreaName == "AIW" || regArea.AreaName == "AQW" ? addr * 2 : addr).ToString(), DataDirect.Write, @params.Length);
            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            S7CommMessage message = new S7CommMessage(this, cmd.RegArea.ParentRegArea);
            //在同一个链路上有其它动作
            //等待锁
            lock (Comm)
            {
                //发送命令并装载信息
                try
                {
                    var responseMsg = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.LengthAndUnknownLength)
                    {
                        Length = 4,
                        ComputeLengthFromData = data =>
                        {
                            return (data[2] << 8) + data[3] - 4;
                        }
                    });
                    if (responseMsg?.Count > 0)
                    {
                        message.MessageBody = responseMsg;
                    }
                    else
                    {
                        message.ErrorMsg = GetType().Name + " TPKT 接收不正确";
                    }
                }
                catch (Exception ex)
                {
                    ex.Print();
                    message.ErrorMsg = ex.Message;
                }
                Thread.Sleep(Comm.MinInterval);
            }
            return message;
        }
    }
    #region 请求报文
    //TPKT + COTP + S7Comm
    internal class S7CommCmd : BaseCmd
    {
        internal S7Type S7Type { get; set; }
        internal TPKT TPKT { get; set; } = new TPKT();

        internal List<byte> COTPByte { get; set; } = new List<byte> { 0x02, 0xF0, 0x80 };
        internal S7CommBody S7CommBody { get; set; } = new S7CommBody
        {
            Header = new S7CommCmdHeader(),
            Parameter = new S7CommParameter()
        };
        internal int DBNo { get; set; }
        public override List<byte> Encoding()
        {
            if (IsCoded && DataDirect == DataDirect.Read)
            {
                return SendByte;
            }

            S7CommBody.Parameter.FunctionCode = FunctionCode.Read;
            S7CommBody.Parameter.S7CommParameterItems = new List<BaseS7CommParameterItem>();
            S7CommParameterItem S7CommParameterItem = new S7CommParameterItem
            {
                RegArea = RegArea.ParentRegArea,
                StartAddress = Address,
                RequestedDataLength = DataLength,
                DBNumber = DBNo
            };
            if (DataDirect == DataDirect.Read)
            {
                S7CommParameterItem.Area = (S7AddressType)Enum.Parse(typeof(S7AddressType), RegArea.ParentRegArea.AreaName);
                S7CommBody.Parameter.S7CommParameterItems.Add(S7CommParameterItem);
            }
            else if (DataDirect == DataDirect.Write)
            {
                S7CommParameterItem.RegArea = RegArea;
                S7CommParameterItem.Area = (S7AddressType)Enum.Parse(typeof(S7AddressType), RegArea.ParentRegArea.AreaName);
                S7CommBody.Parameter.S7CommParameterItems.Add(S7CommParameterItem);
                S7CommBody.Parameter.FunctionCode = FunctionCode.Write;
                S7CommDataItem s7CommDataItem = new S7CommDataItem();
                if (RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    s7CommDataItem.TransportSize = 0x03;
                }
                List<byte> writeBodyData = new List<byte>();

                foreach (var item in WriteParams)
                {
                    if (RegArea.ParentRegArea.AreaName == "C" || RegArea.ParentRegArea.AreaName == "T")
                    {
                        List<byte> bytes = new List<byte>();
                        if (RegArea.AreaName == "T")
                        {
                            bytes = BitConverter.GetBytes(item).Reverse().ToList();
                        }
                        else
                        {
                            bytes = BitConverter.GetBytes((short)item).Reverse().ToList();
                        }
                        bytes.Insert(0, 0);
                        writeBodyData.AddRange(bytes);
                        continue;
                    }
                    switch (RegArea.AddressWidth)
                    {
                        case AddressWidth.AddressLayoutBit:
                            writeBodyData.Add((byte)item);
                            break;
                        case AddressWidth.AddressLayoutByte:
                            writeBodyData.Add((byte)item);
                            break;
                        case AddressWidth.AddressLayoutInt16:
                            writeBodyData.AddRange(BitConverter.GetBytes((short)item).Reverse());
                            break;
                        case AddressWidth.AddressLayoutInt32:
                            writeBodyData.AddRange(BitConverter.GetBytes(item).Reverse());
                            break;
                        default:
                            break;
                    }
                }
                s7CommDataItem.Data = writeBodyData;
                if (RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    s7CommDataItem.Length = s7CommDataItem.Data.Count;
                }
                else
                {
                    s7CommDataItem.Length = s7CommDataItem.Data.Count * 8;
                }

                S7CommBody.DataItems.Add(s7CommDataItem);
            }

            List<byte> sendBytes = new List<byte>();
            List<byte> s7CommBytes = S7CommBody.Encoding();
            TPKT.Length = COTPByte.Count + s7CommBytes.Count + 4;
            sendBytes.AddRange(TPKT.Encoding());
            sendBytes.AddRange(COTPByte);
            sendBytes.AddRange(s7CommBytes);
            SendByte = sendBytes;
            IsCoded = true;
            return SendByte;
        }
    }

    //S7 请求报体部
    internal class S7CommBody
    {
        /// <summary>
        /// 包头
        /// </summary>
        public S7CommCmdHeader Header { get; set; }
        /// <summary>
        /// 包参数
        /// </summary>
        public S7CommParameter Parameter { get; set; }
        /// <summary>
        /// 需要读写的数据项目列表
        /// </summary>
        public List<S7CommDataItem> DataItems { get; set; } = new List<S7CommDataItem>();

        public List<byte> Encoding()
        {
            List<byte> pduBytes = new List<byte>();
            List<byte> parameterByte = Parameter.Encoding();
            Header.ParameterLength = parameterByte.Count;
            List<byte> dataByte = new List<byte>();
            //奇数长度的数据项后面(最后一项除外)补一个填充字节
            DataItems.ForEach(t => { if (dataByte.Count % 2 == 1) dataByte.Add(0); dataByte.AddRange(t.Encoding()); });
            Header.DataLength = dataByte.Count;
            pduBytes.AddRange(Header.Encoding());
            pduBytes.AddRange(parameterByte);
            pduBytes.AddRange(dataByte);
            return pduBytes;
        }
    }

    //S7Comm协议 的消息头部
    internal class S7CommCmdHeader
    {
        /// <summary>
        /// 协议标识符 值为50(0x32)
        /// </summary>
        public byte ProtocolID { get; set; } = 0x32;
        /// <summary>
        /// 报文类型 值为命令(0x01)
        /// </summary>
        public byte ROSCTR { get; set; } = 0x01;
        /// <summary>
        /// 报文冗余识别 完全支持协议
        /// </summary>
        public int RedundancyIdentification { get; set; } = 0;
        /// <summary>
        /// 协议数据单元引用
        /// </summary>
        public int ProtocolDataUnit { get; set; } = 0x03;
        /// <summary>
        /// 紧随报头后面的参数域的长度
        /// </summary>
        public int ParameterLength { get; set; }
        /// <summary>
        /// 紧随参数域后面的数据域的长度
        /// </summary>
        /// 写命令时是数据体的长度，读命令时是0

        public int DataLength { get; set; }

        public List<byte> Encoding()
        {
            List<byte> returnBytes = new List<byte>
            {
                ProtocolID,
                ROSCTR
            };
            returnBytes.AddRange(BitConverter.GetBytes((short)RedundancyIdentification).Reverse());
            returnBytes.AddRange(BitConverter.GetBytes((short)ProtocolDataUnit).Reverse());
            returnBytes.AddRange(BitConverter.GetBytes((short)ParameterLength).Reverse());
            returnBytes.AddRange(BitConverter.GetBytes((short)DataLength).Reverse());
            return returnBytes;
        }
    }
    
    //S7Comm的命令包参数
    internal class S7CommParameter
    {
        public FunctionCode FunctionCode { get; set; } = FunctionCode.Read;
        public byte ItemCount { get { return (byte)S7CommParameterItems.Count; } }
        /// <summary>
        /// 需要读写的地址信息列表
        /// </summary>
        public List<BaseS7CommParameterItem> S7CommParameterItems { get; set; } = new List<BaseS7CommParameterItem>();

        public List<byte> Encoding()
        {
            List<byte> paraByte = new List<byte>{
                (byte)FunctionCode,
                ItemCount
            };
            S7CommParameterItems.ForEach(t => paraByte.AddRange(t.Encoding()));
            return paraByte;
        }

    }
    //S7Comm特殊类型数据项目
    internal abstract class BaseS7CommParameterItem
    {
        public const byte VariableSpecification = 0x12;
        protected byte Lofas { get; set; }
        //  0x0A 代表有效区长度，
        //  本例中 16#0A（10）。
        //  注：如果和实际值不符，可能会触发 PLC 的内部故障中断
        //  或无法读写任何数据项目。

        public abstract List<byte> Encoding();
    }
    //S7Comm实体数据项目
    internal class S7CommParameterItem : BaseS7CommParameterItem
    {
        public RegArea RegArea { get; set; }
        /// <summary>
        /// 语法标识符(固定)
        /// </summary>
        public SyntaxID SyntaxID = SyntaxID.S7ANY;
        /// <summary>
        /// 传输类型
        /// </summary>
        public byte TransportSize = 0x02;

        /// <summary>
        /// 数据长度
        /// </summary>
        //0x01 代表一个数据；
        //0x0E 代表 14 个数据。
        public int RequestedDataLength { get; set; } = 1;
        //数据块编号只占两个字节
        public int DBNumber { get; set; }
        public S7AddressType Area { get; set; }
        public int StartAddress { get; set; }

        public override List<byte> Encoding()
        {
            if (RegArea.AreaName == "T" || RegArea.AreaName == "C")
            {
                TransportSize = (byte)(S7AddressType)Enum.Parse(typeof(S7AddressType), RegArea.AreaName, true);
            }
            else if (RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                TransportSize = 0x01;
            }
            else
            {
                TransportSize = 0x02;
            }
            List<byte> resultByte = new List<byte>() { (byte)SyntaxID, TransportSize };
            int byteAddr;
            if (RegArea.AreaName == "T" || RegArea.AreaName == "C")
            {
                byteAddr = StartAddress;
            }
            //传输长度：M10.1~M14.4 需要5个字节
            else if (RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                RequestedDataLength = (ushort)RequestedDataLength;
                byteAddr = StartAddress * (int)RegArea.AddressWidth;
            }
            else
            {
                RequestedDataLength *= (int)RegArea.AddressWidth / 8;
                byteAddr = StartAddress * 8;
            }
            resultByte.AddRange(BitConverter.GetBytes((short)RequestedDataLength).Reverse());
            resultByte.AddRange(BitConverter.GetBytes((short)DBNumber).Reverse());
            resultByte.Add((byte)Area);
            //转为3字节的地址（S7的地址长度只有3个字节）
            var addrBytes = BitConverter.GetBytes(byteAddr).ToList();
            addrBytes.Reverse();
            addrBytes.RemoveAt(0);
            resultByte.AddRange(addrBytes);
            Lofas = (byte)(resultByte.Count);
            resultByte.Insert(0, Lofas);
            resultByte.Insert(0, VariableSpecification);
            return resultByte;
        }
    }
    internal class S7NCKParameterItem : BaseS7CommParameterItem
    {
        public SyntaxID SyntaxID = SyntaxID.NCK;
        public byte NckUnit { get; set; } = 0x01;
        public short NCKColumnNumber { get; set; }
        public short NCKLineNumber { get; set; }
        public NCKModule NCKModule { get; set; }
        public NckArea Area { get; set; }
        //NCK 访问的行数
        public byte NCKLineCount { get; set; }
        public override List<byte> Encoding()
        {
            List<byte> resultByte = new List<byte> { (byte)SyntaxID, (byte)((byte)Area << 5 | NckUnit) };
            resultByte.AddRange(BitConverter.GetBytes(NCKColumnNumber).Reverse());
            resultByte.AddRange(BitConverter.GetBytes(NCKLineNumber).Reverse());
            resultByte.Add((byte)NCKModule);
            resultByte.Add(NCKLineCount);
            Lofas = (byte)(resultByte.Count);
            resultByte.Insert(0, Lofas);
            resultByte.Insert(0, VariableSpecification);
            return resultByte;
        }
    }

    /// <summary>
    /// 以Big序回传
    /// </summary>
    internal class S7CommDataItem
    {
        public byte TransportSize { get; set; } = 0x04;
        public byte ReturnCode { get; set; } = 0x00;
        /// <summary>
        /// 按传输的字节项目为bit计数
        /// </summary>
        public int Length { get; set; }
        public List<byte> Data { get; set; }

        public List<byte> Encoding()
        {
            var returnBytes = new List<byte> { ReturnCode, TransportSize };
            returnBytes.AddRange(BitConverter.GetBytes((short)Length).Reverse());
            returnBytes.AddRange(Data);
            return returnBytes;
        }
    }

    #endregion

    #region 回应报文
    internal class S7CommMessage : BaseMessage
    {
        public S7CommMessage(BaseProtocol protocol, RegArea tagArea) : base(protocol, tagArea)
        {
        }

        public override void Decoding(List<byte> responseMsg)
        {
            try
            {
                //信息中包含0x04
                if (responseMsg[19] == 0x04)
                {
                    //数据区开始
                    DataBody = responseMsg.SubBody(25);
                    if (DataBody.Any())
                    {
                        Data = S7200Helper.MsgDecoding(this, DataBody);
                        return;
                    }
                    //由于前置条件是收到正确的数据头，所以只可能是没有数据可读
                    else
                    {
                        ErrorMsg = $"读取命令收到的数据区长度为零";
                    }
                }
                //信息中包含0x05
                else if (responseMsg[19] == 0x05)
                {
                    if (responseMsg[21] == 0xff)
                    {
                        return;
                    }
                    else
                    {
                        ErrorMsg = $"在写入数据时收到的返回结果是失败,错误码是:{responseMsg[21]}";
                        return;
                    }
                }
                else
                {
                    ErrorMsg = $"消息中没有找到正确的读写标志";
                }
            }
            catch (Exception ex)
            {
                ex.Print();
                ErrorMsg = "数据解析时发生错误,错误内容是 " + ex.Message;
            }

        }
    }

    #endregion

    #region 网络层 TCP

    internal class TPKT
    {
        public byte Version { get; set; } = 0x03;
        public byte Reserved { get; set; } = 0x00;
        public int Length { get; set; } = 0;
        public List<byte> Encoding()
        {
            List<byte> returnBytes = new List<byte> { Version, Reserved };
            returnBytes.AddRange(BitConverter.GetBytes((short)Length).Reverse());
            return returnBytes;
        }
    }
    #endregion

    #region 传输层
    internal class COTP
    {
        public PDUType PDUType { get; set; }
        public int Destination { get; set; }
        //TPDU 主要目的是与其他设备交换信息。直接传输控制信息很少（除非第一个错误的 PDU 被忽略了）；
        //仅在设备使用 TPDU 时才会用的大发送包
        public bool Extended { get; set; }
        public int Source { get; set; } = 0x01;
        //阻止 S1 侧任何形式流量控制
        public bool NoExplicitFlowControl { get; set; } = false;
        /// <summary>
        /// COTP协议授权协商信息
        /// </summary>
        public List<COTPParameter> Parameters { get; set; } = new List<COTPParameter>();

        public List<byte> Encoding()
        {
            List<byte> returmBytes = new List<byte> { (byte)PDUType };
            returmBytes.AddRange(BitConverter.GetBytes((short)Destination).Reverse());
            returmBytes.AddRange(BitConverter.GetBytes((short)Source).Reverse());
            returmBytes.Add((byte)(Convert.ToInt32(Extended) << 0x04 + Convert.ToInt32(NoExplicitFlowControl)));
            Parameters.ForEach(t => returmBytes.AddRange(t.Encoding()));
            returmBytes.Insert(0, (byte)returmBytes.Count);
            return returmBytes;
        }
    }
    internal class COTPParameter
    {
        public byte Code { get; set; }
        //参数的位数，一般是2
        public byte Length { get { return (byte)Parameters.Count; } }
        public List<byte> Parameters { get; set; } = new List<byte>();
        public List<byte> Encoding()
        {
            List<byte> returnBytes = new List<byte>
            {
                Code,
                Length
            };
            returnBytes.AddRange(Parameters);
            return returnBytes;
        }
    }
    #endregion

    #region 发送复合型命令
    public class S7MulWriteCmd : BaseCmd
    {
        internal S7Type S7Type { get; set; }
        internal TPKT TPKT { get; set; } = new TPKT();

        internal List<byte> COTPByte { get; set; } = new List<byte> { 0x02, 0xF0, 0x80 };
        internal S7CommBody S7CommBody { get; set; } = new S7CommBody
        {
            Header = new S7CommCmdHeader(),
            Parameter = new S7CommParameter()
        };

        internal List<S7CommCmd> S7CommCmds { get; set; }
        public override List<byte> Encoding()
        {
            S7CommBody.Parameter.FunctionCode = FunctionCode.Read;
            S7CommBody.Parameter.S7CommParameterItems = new List<BaseS7CommParameterItem>();
            foreach (var command in S7CommCmds)
            {
                S7CommParameterItem S7CommParameterItem = new S7CommParameterItem
                {
                    RegArea = command.RegArea,
                    StartAddress = command.Address,
                    RequestedDataLength = command.DataLength,
                    DBNumber = command.DBNo
                };
                S7CommParameterItem.Area = (S7AddressType)Enum.Parse(typeof(S7AddressType), S7CommParameterItem.RegArea.ParentRegArea.AreaName);
                S7CommBody.Parameter.S7CommParameterItems.Add(S7CommParameterItem);

                S7CommBody.Parameter.FunctionCode = FunctionCode.Write;
                S7CommDataItem s7CommDataItem = new S7CommDataItem();
                if (S7CommParameterItem.RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    s7CommDataItem.TransportSize = 0x03;
                }
                List<byte> writeBodyData = new List<byte>();

                foreach (var item in command.WriteParams)
                {
                    if (S7CommParameterItem.RegArea.AreaName == "C" || S7CommParameterItem.RegArea.AreaName == "T")
                    {
                        List<byte> bytes = new List<byte>();
                        if (S7CommParameterItem.RegArea.AreaName == "T")
                        {
                            bytes = BitConverter.GetBytes(item).Reverse().ToList();
                        }
                        else
                        {
                            bytes = BitConverter.GetBytes((short)item).Reverse().ToList();
                        }
                        bytes.Insert(0, 0);
                        writeBodyData.AddRange(bytes);
                        continue;
                    }
                    switch (S7CommParameterItem.RegArea.AddressWidth)
                    {
                        case AddressWidth.AddressLayoutBit:
                            writeBodyData.Add((byte)item);
                            break;
                        case AddressWidth.AddressLayoutByte:
                            writeBodyData.Add((byte)item);
                            break;
                        case AddressWidth.AddressLayoutInt16:
                            writeBodyData.AddRange(BitConverter.GetBytes((short)item).Reverse());
                            break;
                        case AddressWidth.AddressLayoutInt32:
                            writeBodyData.AddRange(BitConverter.GetBytes(item).Reverse());
                            break;
                        default:
                            break;
                    }
                }
                s7CommDataItem.Data = writeBodyData;
                if (S7CommParameterItem.RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    s7CommDataItem.Length = s7CommDataItem.Data.Count;
                }
                else
                {
                    s7CommDataItem.Length = s7CommDataItem.Data.Count * 8;
                }

                S7CommBody.DataItems.Add(s7CommDataItem);
            }

            List<byte> sendBytes = new List<byte>();
            List<byte> s7CommBytes = S7CommBody.Encoding();
            TPKT.Length = COTPByte.Count + s7CommBytes.Count + 4;
            sendBytes.AddRange(TPKT.Encoding());
            sendBytes.AddRange(COTPByte);
            sendBytes.AddRange(s7CommBytes);
            SendByte = sendBytes;
            IsCoded = true;
            return sendBytes;
        }
    }
    #endregion
}
