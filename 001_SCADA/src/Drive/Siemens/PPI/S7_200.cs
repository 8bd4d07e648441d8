/*
 * Drives an S7-200 over its PPI serial link. ReadNReg turns the register text into an S7Cmd,
 * caches it in CmdBuffer and passes it to SendCmd. SendCmd sends the command, waits for a one-byte
 * acknowledgment, then sends a short fetch frame to collect the reply. PPIMessage checks that
 * reply, and LoadRegs maps it onto register names. WriteReg uses the same cache keys and sends
 * through SendWriteCmd.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Siemens.S7Comm;

namespace SCADA.Drive.Siemens.PPI
{
    [Company("西门子(Siemens)")]
    [DisplayName("西门子S7_200 CPU PPI")]
    [Description("此协议支持西门子S7_200 系列PLC,可操作的范围包括 I,O,SM,VB,VD,VW,默认通信参数9600,E,8,1,地址2")]
    [DefaultCommWay(typeof(SerialComm), BaudRate = 9600, DataBits = 8, Parity = Parity.Even, StopBits = StopBits.One)]
    public class S7_200 : BaseS7_200
    {
        /// <summary>
        /// The address text must be a decimal integer; anything else makes int.Parse throw.
        /// </summary>
        public S7_200(IComm commWay, string address) : this(commWay, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        public S7_200(IComm commWay, int address) : base(commWay, address)
        {
            TargetDevice = "S7_200 PPI";
        }

        private S7Cmd CreateCmd(RegArea regArea, int address, DataDirect dataDirect = DataDirect.Read, int dataLength = 1)
        {
            return new S7Cmd
            {
                DeviceAddress = DeviceAddress,
                DataDirect = dataDirect,
                RegArea = regArea,
                Address = address,
                DataLength = dataLength,
                S7Type = S7Type
            };
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            try
            {
                string key = string.Format("{0}.{1}_{2}", DeviceID, DataDirect.Read, regNameRange);
                BaseCmd cmd = GetBufferCmd(key);
                if (cmd == null)
                {
                    RegArea area = GetRegArea(TagExtersion.AreaParse(regNameRange));
                    RegRange range;
                    if (area.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        S7BitRegRange bitRange = S7Extersions.S7BitRegRangeParse(regNameRange);
                        area.ParentRegArea = GetRegAreas(area.AreaName + "B").FirstOrDefault();
                        // The length is the number of bytes the bit range spans: the end byte
                        // minus the start byte plus one.
                        cmd = CreateCmd(area, bitRange.StartReg.ByteAddr, DataDirect.Read, bitRange.EndReg.ByteAddr - bitRange.StartReg.ByteAddr + 1);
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
                            // Rounds up to whole elements: a width of 4 and a RangeLength of 9
                            // give ceil(12 / 4) = 3.
                            length = (int)Math.Ceiling((range.RangeLength - 1 + width) * 1d / width);
                        }

                        if (area.AreaName == "AIW" || area.AreaName == "AQW")
                        {
                            // Analog word areas are addressed at twice their index.
                            cmd = CreateCmd(area, range.Min * 2, DataDirect.Read, length);
                        }
                        else
                        {
                            cmd = CreateCmd(area, range.Min, DataDirect.Read, length);
                        }
                    }
                    cmd.RegRange = range;
                    cmd.RegArea = area;
                    CmdBuffer.TryAdd(key, cmd);
                }

                var message = SendCmd(cmd) as PPIMessage;
                var regs = new Dictionary<string, RegInfo>();
                if (message.ErrorMsg == null)
                {
                    // Only a reply without an error is decoded; an error gives an empty
                    // dictionary.
                    return LoadRegs(cmd.RegRange, cmd.RegArea, message);
                }
                return regs;
            }
            catch (Exception ex)
            {
                ScadaExtersion.Print(ex);
                // An exception returns null rather than an empty dictionary, so callers must check
                // for both.
                return null;
            }
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            var message = new PPIMessage(this, cmd.RegArea);
            // The lock spans both steps, so no other command on this link can come between the
            // acknowledgment and the fetch.
            lock (Comm)
            {
                try
                {
                    var fetch = new List<byte> { 0x10, 0x02, 0x00, 0x5C };
                    // The fetch frame is 10, the address, 00 and 5C, followed by a checksum over
                    // the bytes from index 1 and the 0x16 end byte.
                    fetch[1] = (byte)DeviceAddress;
                    fetch.Add(ScadaExtersion.CheckSum(fetch, 1, int.MaxValue));
                    fetch.Add(0x16);

                    var ackInfo = new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0xE5 } };
                    List<byte> ack = Comm.ReadBytes(cmd.Encoding(), ackInfo);
                    // The station must answer the command with exactly one 0xE5 byte before the
                    // data can be fetched.
                    if (ack.Count == 1 && ack[0] == 0xE5)
                    {
                        // Byte 1 of the reply is its length field. The bytes still to read are
                        // that count plus the checksum and end bytes, so 0x1B asks for 29 more.
                        var responseInfo = new ResponseInfo(ResponseType.LengthAndUnknownLength)
                        {
                            Length = 4,
                            ComputeLengthFromData = datas => datas[1] + 2
                        };
                        List<byte> response = Comm.ReadBytes(fetch, responseInfo);
                        if (response != null && response.Count > 0)
                        {
                            message.MessageBody = response;
                        }
                        else
                        {
                            message.ErrorMsg = "PPI的头部长度接收不正确";
                        }
                    }
                    else
                    {
                        message.ErrorMsg = "读命令发送后没有收到0xE5的确认结果";
                    }
                }
                catch (Exception ex)
                {
                    ScadaExtersion.Print(ex);
                    message.ErrorMsg = ex.Message;
                }
            }
            return message;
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
                cmd = CreateCmd(area, area.AreaName == "AIW" || area.AreaName == "AQW" ? address * 2 : address, DataDirect.Write, @params.Length);
            }
            // The length and the values are refreshed on every call, so a cached command sends the
            // current values.
            cmd.DataLength = @params.Length;
            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }
    }
}
