/*
 * Talks to an S7-200 Smart controller over TCP using a TPKT header around COTP, then S7 commands.
 * Every read first calls Handshake, which connects once and then returns at once for as long as
 * ConnectState stays Connected. ReadNReg builds an S7CommCmd from the register text, caches it in
 * CmdBuffer, sends it through SendCmd and turns the reply into registers with LoadRegs. SendCmd
 * hands back the previous message when the reply bytes repeat, so registers that were already
 * decoded are reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using SCADA.Attr;
using SCADA.Comm;

namespace SCADA.Drive.Siemens.S7Comm
{
    [Company("西门子(Siemens)")]
    [DisplayName("西门子S7_200 Smart TCP")]
    [Description("此协议支持西门子S7_200 Smart 系列PLC 以太网默认端口102")]
    [DefaultCommWay(typeof(TcpComm), Port = 102)]
    public class S7_200Smart : BaseS7_200
    {
        /// <summary>
        /// Default PDU size. The setter raises a change notice only when the value actually
        /// differs.
        /// </summary>
        private int _PDUSize = 146;

        public int PDUSize
        {
            get
            {
                return _PDUSize;
            }
            set
            {
                if (value != _PDUSize)
                {
                    _PDUSize = value;
                    OnPropertyChanged("PDUSize");
                }
            }
        }

        public S7_200Smart(IComm commWay, string address) : this(commWay, ParseAddress(address))
        {
        }

        protected static int ParseAddress(string address)
        {
            int value;
            return int.TryParse(address, out value) ? value : 1;
        }

        public S7_200Smart(IComm commWay, int address) : base(commWay, address)
        {
            TargetDevice = "S7-200 Smart Tcp";
            DeviceAddress = address;
            CodeType = CodeType.Bin;
        }

        protected virtual bool Handshake()
        {
            // Passes the same two bytes as the source and the destination parameters of the
            // connection request. S7_300 overrides this with its own pair.
            return Handshake(new List<byte> { 0x02, 0x01 }, new List<byte> { 0x02, 0x01 });
        }

        protected bool Handshake(List<byte> srcTasp, List<byte> destTasp)
        {
            // Skips the exchange once connected. A failed attempt sets Disconnected below, so the
            // next read tries again.
            if (ConnectState == ConnectStates.Connected)
            {
                return true;
            }

            bool connected = false;
            List<byte> cotp = new COTP
            {
                PDUType = PDUType.CR,
                Destination = 0,
                Source = 1,
                Parameters =
                {
                    new COTPParameter { Code = 0xC0, Parameters = new List<byte> { 0x0A } },
                    new COTPParameter { Code = 0xC1, Parameters = srcTasp },
                    new COTPParameter { Code = 0xC2, Parameters = destTasp }
                }
            }.Encoding();
            // The TPKT length counts the whole packet: its own four header bytes plus the COTP
            // part.
            var tpkt = new TPKT { Length = cotp.Count + 4 };

            var request = new List<byte>();
            request.AddRange(tpkt.Encoding());
            request.AddRange(cotp);

            lock (Comm)
            {
                var responseInfo = new ResponseInfo(ResponseType.LengthAndUnknownLength) { Length = 5 };
                // Reads five bytes first, then as many more as byte 4, the COTP length indicator,
                // announces.
                responseInfo.ComputeLengthFromData = data => data[4];
                List<byte> response = Comm.ReadBytes(request, responseInfo);
                // Byte 5 is the COTP PDU type of the reply, and 0xD0 is a connection confirm. Any
                // other value, or a reply that is too short, counts as a failed handshake.
                if (response != null && response.Count > 5 && response[5] == 0xD0)
                {
                    connected = true;
                }
                else
                {
                    ScadaExtersion.PrintDebugLine(GetType().Name + " " + Comm?.CommInfo + " " + DeviceID + " 在握手时收到的数据长度小于5");
                }
            }

            ConnectState = connected ? ConnectStates.Connected : ConnectStates.Disconnected;
            return connected;
        }

        internal S7CommCmd CreateCmd(RegArea regArea, int address, int DBNo, DataDirect DataDirect = SCADA.DataDirect.Read, int DataLength = 1)
        {
            return new S7CommCmd
            {
                DeviceAddress = DeviceAddress,
                DataDirect = DataDirect,
                RegArea = regArea,
                Address = address,
                DataLength = DataLength,
                S7Type = S7Type,
                DBNo = DBNo
            };
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            try
            {
                if (Handshake())
                {
                    // The key joins DeviceID, the direction and the range text, so a later read of
                    // the same range on this device reuses the cached command.
                    string key = string.Format("{0}.{1}_{2}", DeviceID, DataDirect.Read, regNameRange);
                    BaseCmd cmd = GetBufferCmd(key);
                    if (cmd == null)
                    {
                        RegArea area = GetRegArea(TagExtersion.AreaParse(regNameRange));
                        RegRange range;
                        if (area.AddressWidth == AddressWidth.AddressLayoutBit)
                        {
                            S7BitRegRange bitRange = S7Extersions.S7BitRegRangeParse(regNameRange);
                            // Bit ranges are read as whole bytes, from the start byte to the end
                            // byte inclusive, so bits in bytes 0 to 2 give a length of 3. The DB
                            // number is 1 for areas whose name starts with V and 0 otherwise.
                            cmd = CreateCmd(area, bitRange.StartReg.ByteAddr, area.AreaName.StartsWith("V") ? 1 : 0, DataDirect.Read, bitRange.EndReg.ByteAddr - bitRange.StartReg.ByteAddr + 1);
                            range = new RegRange(bitRange.StartAddr, bitRange.EndAddr);
                        }
                        else
                        {
                            range = TagExtersion.RangeParse(regNameRange, AddressType.DEC);
                            int length;
                            if (area.AreaName == "C" || area.AreaName == "T")
                            {
                                length = range.RangeLength;
                            }
                            else
                            {
                                int width = (int)area.AddressWidth / 8;
                                // Rounds up to whole elements of the area's width in bytes. With a
                                // width of 2 and a RangeLength of 11, this gives ceil((11 - 1 + 2)
                                // / 2) = 6.
                                length = (int)Math.Ceiling((range.RangeLength - 1 + width) * 1d / width);
                            }

                            if (area.AreaName == "AIW" || area.AreaName == "AQW")
                            {
                                // Analog word areas are addressed at twice their index with DB
                                // number 0. Every other word area here uses DB number 1.
                                cmd = CreateCmd(area, range.Min * 2, 0, DataDirect.Read, length);
                            }
                            else
                            {
                                cmd = CreateCmd(area, range.Min, 1, DataDirect.Read, length);
                            }
                        }
                        cmd.RegArea = area;
                        cmd.RegRange = range;
                        CmdBuffer.TryAdd(key, cmd);
                    }

                    var message = SendCmd(cmd) as S7CommMessage;
                    // A message reused by SendCmd already holds its decoded registers, so they are
                    // returned without decoding again.
                    if (message.ChildRegs != null)
                    {
                        return message.ChildRegs;
                    }
                    if (message.ErrorMsg == null)
                    {
                        // Decodes once and stores the result on the message, which SendCmd keeps
                        // for the next comparison.
                        message.ChildRegs = LoadRegs(cmd.RegRange, cmd.RegArea, message);
                        return message.ChildRegs;
                    }
                    return new Dictionary<string, RegInfo>();
                }
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
            }
            // Reached after a failed handshake or an exception, so callers get an empty dictionary
            // here, never null.
            return new Dictionary<string, RegInfo>();
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            string key = string.Format("{0}.{1}_{2}", DeviceID, DataDirect.Write, regName);
            BaseCmd cmd = GetBufferCmd(key);
            if (cmd == null)
            {
                RegArea area = GetRegArea(TagExtersion.AreaParse(regName));
                int address;
                if (area.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    address = S7Extersions.S7BitRegParse(regName).StartAddress;
                }
                else
                {
                    address = TagExtersion.AddrParse(regName, AddressType.DEC);
                }
                cmd = CreateCmd(area, area.AreaName == "AIW" || area.AreaName == "AQW" ? address * 2 : address, area.AreaName.StartsWith("V") ? 1 : 0, DataDirect.Write, @params.Length);
            }
            // The length and the values are set on every call, so a cached command carries the
            // current values rather than those of an earlier write.
            cmd.DataLength = @params.Length;
            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            var message = new S7CommMessage(this, cmd.RegArea?.ParentRegArea);
            try
            {
                // Reads the four-byte TPKT header, then the rest. Bytes 2 and 3 give the total
                // length, so a header of 03 00 00 1F asks for 31 - 4 = 27 more bytes.
                var responseInfo = new ResponseInfo(ResponseType.LengthAndUnknownLength)
                {
                    Length = 4,
                    ComputeLengthFromData = data => (data[2] << 8) + data[3] - 4
                };
                List<byte> response = Comm.ReadBytes(cmd.Encoding(), responseInfo);
                if (response != null && response.Count > 0)
                {
                    // A reply identical to the last one returns the earlier message, together with
                    // any registers it already decoded.
                    if (cmd.ResponseMessage != null && ScadaExtersion.ByteListEquals(response, cmd.ResponseMessage.MessageBody))
                    {
                        return cmd.ResponseMessage;
                    }
                    message.MessageBody = response;
                }
                else
                {
                    message.ErrorMsg = GetType().Name + " TPKT 接收不正确";
                }
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
                message.ErrorMsg = ex.Message;
            }

            // Waits the link's minimum interval after every exchange, whether it succeeded or not.
            if (Comm.MinInterval > 0)
            {
                Thread.Sleep(Comm.MinInterval);
            }
            cmd.ResponseMessage = message;
            return message;
        }
    }
}
