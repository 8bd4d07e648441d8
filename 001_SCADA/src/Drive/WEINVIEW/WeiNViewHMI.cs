/*
 * Drives a touch panel by reusing Modbus RTU command encoding and wrapping each frame in a
 * six-byte header. The constructor registers the LB bit area and the LW and RW word areas.
 * ReadNReg and WriteReg turn a tag name into a ModbusRtuCmd through CreateCmd, which maps the area
 * and address via WeiNViewAddress; ReadNReg also caches its commands. SendCmd locks the comm
 * object for the whole exchange and replaces the RTU CRC with the header on the way out. On the
 * way back it rebuilds an RTU-shaped body with a fresh CRC so ModbusRtuMessage can parse it.
 */
using SCADA.Attr;
using SCADA.Comm;
using SCADA.Drive.Modbus;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace SCADA.Drive.WEINVIEW
{
    [SCADA.Attr.Company("威纶通(Weintek)")]
    [DisplayName("威纶通触摸屏")]
    [Description("此协议 支持 威纶通 触摸屏通信,默认端口8000,地址2")]
    [DefaultCommWay(typeof(TcpComm), Port = 8000)]
    public class WeiNViewHMI : BaseProtocol
    {
        public WeiNViewHMI(IComm comm, int address) : base(comm, address)
        {
            CodeType = CodeType.Bin;
            // The areas registered here are what GetRegArea returns. Their AddressType sets how
            // tag numbers are parsed, and their AddressWidth decides whether ReadNReg fills Int32
            // and Int64. LB covers bits 0..65535.
            RegAreas.Add(new()
            {
                AreaName = "LB",
                RegSample = "LB0~20",
                AreaDescription = "",
                AddressWidth = AddressWidth.AddressLayoutBit,
                AddressType = AddressType.DEC,
                RegDataType = RegDataType.Bit,
                RegRanges = new List<RegRange>() { new RegRange(0, 65535) }
            });
            // LW and RW are word areas addressed in decimal, limited to 0..9999 and 0..55535.
            RegAreas.Add(new()
            {
                AreaName = "LW",
                RegSample = "LW0~20",
                AreaDescription = "",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                AddressType = AddressType.DEC,
                RegDataType = RegDataType.Word,
                RegRanges = new List<RegRange>() { new RegRange(0, 9999) }
            });
            RegAreas.Add(new()
            {
                AreaName = "RW",
                RegSample = "RW0~20",
                AreaDescription = "",
                AddressWidth = AddressWidth.AddressLayoutInt16,
                AddressType = AddressType.DEC,
                RegDataType = RegDataType.Word,
                RegRanges = new List<RegRange>() { new RegRange(0, 55535) },
            });
        }
        /// <summary>
        /// A null or empty string gives address 0; other text goes through Convert.ToInt32, which
        /// throws FormatException for non-numeric text.
        /// </summary>
        public WeiNViewHMI(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : Convert.ToInt32(address))
        {
        }
        /// <summary>
        /// Transaction counter written into the first two header bytes. As a ushort it wraps from
        /// 65535 back to 0, and it is only changed inside the lock in SendCmd.
        /// </summary>
        private ushort cmdIndex = 0;
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            Drive.Modbus.ModbusRtuMessage message = new Drive.Modbus.ModbusRtuMessage(this, cmd.RegArea);

            // The lock covers send, receive and the pause afterwards. Commands on the same comm
            // object therefore never interleave, and each gets its own counter value.
            lock (Comm)
            {
                try
                {
                    var cmdFrame = cmd.Encoding().ToList();
                    cmdFrame.RemoveRange(cmdFrame.Count - 2, 2);
                    // cmdFrame.Count is read while the argument list is built, before InsertRange
                    // runs, so the length field is the CRC-less body size. For example, an 8-byte
                    // RTU frame becomes 6 bytes, the length bytes are 00 06, and 12 bytes are
                    // sent.
                    cmdFrame.InsertRange(0, new List<byte>() { (byte)((cmdIndex >> 8) & 0XFF), (byte)(cmdIndex & 0XFF), 0, 0, (byte)(cmdFrame.Count >> 8), (byte)(cmdFrame.Count & 0XFF) });
                    // Comm is asked for a 6-byte header first, with the length of the rest of the
                    // reply taken from header byte 5, the low length byte.
                    var recFrame = Comm.ReadBytes(cmdFrame, new ResponseInfo(ResponseType.LengthAndUnknownLength) { Length = 6, ComputeLengthFromData = bytes => bytes[5]
                    });
                    // A null reply compares false here, so a missing reply and one shorter than
                    // the header both end in the error branch.
                    if (recFrame?.Count >= 6)
                    {
                        var bodyFrame = recFrame.Skip(6).ToList();
                        // Appending a CRC over the body makes it an RTU frame again for
                        // ModbusRtuMessage. BitConverter writes the low byte first on
                        // little-endian platforms.
                        bodyFrame.AddRange(BitConverter.GetBytes((ushort)ScadaExtersion.CheckCRC(bodyFrame, 0xFFFF, 0, 0x7FFFFFFF)));
                        message.MessageBody = bodyFrame;
                    }
                    else
                    {
                        message.ErrorMsg = "WeiNView的消息头没有收到";
                    }
                }
                catch (Exception EError)
                {
                    ScadaExtersion.Print(EError);
                    message.ErrorMsg = EError.Message;
                }
                // The counter advances after success and failure alike, so a failed exchange still
                // uses up its number.
                cmdIndex++;
                if (Comm.MinInterval > 0)
                {
                    // Sleeping while still holding the lock spaces requests from all callers at
                    // least MinInterval milliseconds apart.
                    Thread.Sleep(Comm.MinInterval);
                }
            }
            return message;
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            var regArea = GetRegArea(regNameRange);
            var regRange = TagExtersion.RangeParse(regNameRange, regArea.AddressType);

            // The key depends on device, direction and exact range text, so LW0~20 and LW0~21 get
            // separate cached commands.
            string cmdKey = $"{DeviceID}.{DataDirect.Read}_{regNameRange}";
            var cmd = GetBufferCmd(cmdKey);
            if (cmd == null)
            {
                cmd = CreateCmd(regNameRange, DataDirect.Read, regRange.RangeLength);
                cmd.RegRange = regRange;
                // TryAdd leaves an entry another caller already added; this call still sends the
                // command it built itself.
                CmdBuffer.TryAdd(cmdKey, cmd);
            }
            var message = SendCmd(cmd);
            Dictionary<string, RegInfo> retDic = new Dictionary<string, RegInfo>();

            // The loop stops at the shorter of reply data and requested range, so a short or empty
            // reply yields fewer or no entries instead of an index error.
            for (int i = 0; i < Math.Min(message.Data.Count, regRange.RangeLength); i++)
            {
                string offsetAddr = regArea.AreaName + TagExtersion.IntToAddr(regRange.Min + i, regArea.AddressType);
                // Bit areas get only Value; word areas also copy the Int32 and Int64 views at the
                // same index.
                if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
                {
                    retDic.Add(offsetAddr, new RegInfo(this, offsetAddr, regArea, regRange.Min + i) { Value = message.Data[i] });
                }
                else
                {
                    retDic.Add(offsetAddr, new RegInfo(this, offsetAddr, regArea, regRange.Min + i) { Value = message.Data[i], Int32 = message.Int32[i], Int64 = message.Int64[i] });
                }
            }
            return retDic;
        }
        internal virtual Modbus.BaseModbusCmd CreateCmd(string regName, DataDirect dataDirect = DataDirect.Read, int dataLength = 1)
        {
            string areaName = TagExtersion.AreaParse(regName);
            var regArea = GetRegArea(areaName);
            // HMIAreaMap throws KeyNotFoundException for an area name it lacks. GetRegArea above
            // supplies the AddressType used to parse the number.
            var area = WeiNViewAddress.HMIAreaMap[areaName];

            return new Modbus.ModbusRtuCmd()
            {
                DeviceAddress = DeviceAddress,
                RegArea = area,
                DataDirect = dataDirect,
                DataLength = dataLength,
                Address = WeiNViewAddress.GetHMIAddress(areaName, TagExtersion.AddrParse(regName, regArea.AddressType)),
            };
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            var cmd = CreateCmd(regName, DataDirect.Write, @params.Length);
            var regArea = GetRegArea(regName);

            // A single value on a MixHex area goes through WriteBit, as true only when it equals
            // 1.
            if (regArea.AddressType == AddressType.MixHex && @params.Length == 1)
            {
                return WriteBit(regName, @params[0] == 1);
            }
            // Otherwise width picks the function code: multiple coils for bit areas such as LB,
            // multiple registers for LW and RW, even when only one value is written.
            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                cmd.ModbusCmdCode = Modbus.ModbusCmdCode.WriteMultipleCoil;
            }
            else
            {
                cmd.ModbusCmdCode = Modbus.ModbusCmdCode.WriteMultipleRegister;
            }
            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }
    }
}
