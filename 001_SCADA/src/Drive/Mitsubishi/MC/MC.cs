/*
 * Reads and writes PLC registers over the 1E frame, in binary (MC1E) or as hex text (MC1EASCII),
 * on top of the FX2N driver's register areas. ReadNReg turns a register range string into a
 * command once and caches it by device and range. On every call it sends that command through
 * SendCmd, which locks the shared channel, waits for a reply of precomputed length and wraps the
 * bytes in an MC1EMessage that LoadRegs reads. The ASCII subclass changes only the command type,
 * the CodeType and the batch sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using SCADA.Drive.Mitsubishi.SLMP;

namespace SCADA.Drive.Mitsubishi.MC
{
    /// <summary>
    /// MC 1E通讯协驱动
    /// </summary>
    [Attr.Company("三菱电机(Mitsubishi)")]
    [DisplayName("三菱MC 1E协议")]
    [Description("三菱MC 1E,ENET-ADP,ENET-L通信,模块配置MC协议,通信格式二进制")]
    public class MC1E : Drive.Mitsubishi.FX.FX2N
    {
        /// <summary>
        /// An empty or null address string selects device address 0; any other text must parse as
        /// an integer or int.Parse throws.
        /// </summary>
        public MC1E(Comm.IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        public MC1E(Comm.IComm comm, int address) : base(comm, address)
        {
            this.CodeType = CodeType.Bin;
            this.TargetDevice = "MC1E 二进制";
            // Batch limits per area are 512 bit points or 64 words per request, which keeps the
            // one-byte point count in MC1ECmd in range (512/16 = 32, and 64).
            foreach (var item in RegAreas)
            {
                if (item.RegDataType == RegDataType.Bit)
                {
                    item.OnceReadCnt = 512;
                }
                else
                {
                    item.OnceReadCnt = 64;
                }
            }
        }

        /// <summary>
        /// Writes a single 1 to the named point; ResetBit below writes a one-element array whose
        /// only value defaults to 0.
        /// </summary>
        public override ExecuteResult<bool> SetBit(string regName)
        {
            return this.WriteReg(regName, new int[] { 1 });
        }

        public override ExecuteResult<bool> ResetBit(string tagName)
        {
            return this.WriteReg(tagName, new int[1]);
        }


        /// <summary>
        /// Maps the FX read/write constant onto a read or write direction for the binary 1E frame;
        /// MC1EASCII overrides this to produce its text-encoded command.
        /// </summary>
        protected override BaseCmd CreateCmd(RegArea area, int address, FX.FxCommandConst fxCommand, int dataLength = 1)
        {
            return new MC1ECmd
            {
                DataDirect = fxCommand == FX.FxCommandConst.FxCmdRead ? DataDirect.Read : DataDirect.Write,
                RegArea = area,
                Address = address,
                DataLength = dataLength,
                DeviceAddress = this.DeviceAddress
            };
        }

        /// <summary>
        /// Builds an SLMP binary command from direction and length; unlike the overload above, it
        /// sets no DeviceAddress.
        /// </summary>
        protected virtual BaseCmd CreateCmd(RegArea area, int address, DataDirect DataDirect = DataDirect.Read, int DataLength = 1)
        {
            return new SLMPBinCmd
            {
                RegArea = area,
                DataDirect = DataDirect,
                Address = address,
                DataLength = DataLength
            };
        }

        /// <summary>
        /// The expected reply size is a 2-byte header (end code at byte 1, see MC1EMessage) plus
        /// the data, multiplied by CodeType's numeric value.
        /// </summary>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            BaseMessage message = null;
            // Locking on the shared channel stops one request/response exchange, including its
            // pause, from interleaving with another on the same channel.
            lock (this.Comm)
            {
                int length = 0;
                if (cmd.DataDirect == DataDirect.Read)
                {
                    if (cmd.RegArea.RegDataType == RegDataType.Bit)
                    {
                        // Bit reads come back in 16-point words, so 32 points gives 32/16*2+2 = 6
                        // bytes before scaling; integer division drops a partial word, so 20
                        // points also counts as one word and gives 4.
                        length = (cmd.DataLength / 16 * 2 + 2) * ((int)this.CodeType);
                    }
                    else
                    {
                        // Word reads: 10 words gives 10*2+2 = 22 bytes before scaling.
                        length = (cmd.DataLength * 2 + 2) * ((int)this.CodeType);
                    }
                }
                else
                {
                    // A write reply carries only the 2-byte header.
                    length = 2 * ((int)this.CodeType);
                }
                Comm.ResponseInfo responseInfo = new Comm.ResponseInfo(SCADA.Comm.ResponseType.Length)
                {
                    Length = length
                };
                var reslut = this.Comm.ReadBytes(cmd.Encoding(), responseInfo);
                // A null or empty reply becomes a message with a no-response error, so callers
                // check ErrorMsg rather than null.
                if (reslut?.Count > 0)
                {
                    message = new MC1EMessage(this, cmd.RegArea)
                    {
                        MessageBody = reslut
                    };
                }
                else
                {
                    message = new MC1EMessage(this, cmd.RegArea) { ErrorMsg = this.GetType().Name + " 设备没有响应" };
                }
                // The pause runs while the lock is still held, so the next command on this channel
                // starts at least MinInterval milliseconds later.
                if (this.Comm.MinInterval > 0)
                {
                    Thread.Sleep(this.Comm.MinInterval);
                }
            }
            return message;
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {

            // The cache key combines device, direction and the raw range text, so the same range
            // written differently builds and caches a separate command.
            string CmdName = $"{DeviceID}.{DataDirect.Read}_{regNameRange}";
            var cmd = this.GetBufferCmd(CmdName);
            if (cmd == null)
            {
                // The area of the first register in the range decides the encoding for the whole
                // range.
                RegArea regRange = GetRegistersByRangeName(regNameRange)
                    .FirstOrDefault().Value.RegArea;
                RegRange newRange;
                if (regRange.RegDataType == RegDataType.Bit)
                {
                    if (regRange.AddressType == AddressType.MixHex)
                    {
                        newRange = MitsubishiExtersions.DataRegBitRangeParse(regNameRange, AddressType.DEC);
                        // MixHex bit ranges are parsed in decimal; the parent word range comes
                        // from the same text with each dot plus single hex digit removed, e.g.
                        // D100.0-D101.F becomes D100-D101.
                        var parentRegRang = TagExtersion.RangeParse(Regex.Replace(regNameRange, @"\.[A-Fa-f0-9]{1}", ""), AddressType.DEC);
                        newRange.ParentRegRang = parentRegRang;
                    }
                    else
                    {
                        var originalRange = TagExtersion.RangeParse(regNameRange, regRange.AddressType);
                        // Other bit areas are passed through AddressAlignment in HEX mode before
                        // the request is built.
                        newRange = TagExtersion.AddressAlignment(originalRange, AddressAlignmentType.HEX);
                    }
                }
                else
                {
                    var originalRange = TagExtersion.RangeParse(regNameRange, AddressType.DEC);
                    // Word areas laid out by bit are aligned the same way; plain word areas keep
                    // the parsed range unchanged.
                    if (regRange.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        newRange = TagExtersion.AddressAlignment(originalRange, AddressAlignmentType.HEX);

                    }
                    else
                    {
                        newRange = originalRange;
                    }
                }

                // The request uses the parent range's start and length, while the full range is
                // stored on the command and handed to LoadRegs with each reply.
                cmd = this.CreateCmd(regRange, newRange.ParentRegRang.Min, FX.FxCommandConst.FxCmdRead,
                    newRange.ParentRegRang.RangeLength);
                cmd.RegRange = newRange;
                // TryAdd keeps whichever command was cached first if two callers build one for the
                // same key.
                this.CmdBuffer.TryAdd(CmdName, cmd);

            }
            var message = this.SendCmd(cmd);
            // Any failed exchange, including no response, yields null rather than an exception.
            if (message != null && message.ErrorMsg == null)
            {
                return this.LoadRegs(cmd.RegRange, cmd.RegArea, message);
            }
            return null;
        }
    }

    /// <summary>
    /// MC 1E 通讯协议
    /// </summary>
    [Attr.Company("三菱电机(Mitsubishi)")]
    [DisplayName("三菱MC 1E协议(ASCII)")]
    [Description("三菱MC 1E,ENET-ADP,ENET-L通信,模块配置MC协议,使用ASCII通信格式")]
    public class MC1EASCII : MC1E
    {
        public MC1EASCII(Comm.IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }
        public MC1EASCII(Comm.IComm comm, int address) : base(comm, address)
        {
            // The base constructor has already set the binary batch sizes; these overwrite them
            // with 256 bits and 32 words and set ABCD order for four-byte values.
            this.CodeType = CodeType.ASCII;
            this.TargetDevice = "MC1E ASCII";
            foreach (var item in this.RegAreas)
            {
                if (item.RegDataType == RegDataType.Bit)
                {
                    item.OnceReadCnt = 256;
                }
                else
                {
                    item.OnceReadCnt = 32;
                }
                item.ASCIIFourByteSeq = FourByteSeq.ABCD;
            }
        }


        /// <summary>
        /// Same mapping as the binary driver, but it yields MC1EASCIICmd so the frame goes out as
        /// hex text.
        /// </summary>
        protected override BaseCmd CreateCmd(RegArea area, int address, FX.FxCommandConst fxCommand, int dataLength = 1)
        {
            return new MC1EASCIICmd
            {
                DataDirect = fxCommand == FX.FxCommandConst.FxCmdRead ? DataDirect.Read : DataDirect.Write,
                RegArea = area,
                Address = address,
                DataLength = dataLength,
                DeviceAddress = this.DeviceAddress
            };
        }
    }
}
