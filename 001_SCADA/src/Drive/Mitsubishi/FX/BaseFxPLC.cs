/*
 * Builds and exchanges read, write and forced-bit commands for FX-series PLCs, and the MC variants
 * reuse the same path. Public calls such as WriteReg, SetBit, ResetBit and ReadNReg turn a
 * register name into a RegArea and an address, pass those to CreateCmd, and hand the command to
 * SendCmd. SendCmd holds the Comm lock for the whole request and reply. ReadNReg keeps built
 * commands in CmdBuffer, and SendCmd keeps the last good reply on the command, so a repeated read
 * that returns the same bytes reuses registers already parsed. Counter current values (CC) split
 * at 200 into 16-bit and 32-bit registers.
 */
using SCADA.Attr;
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SCADA.Drive.Mitsubishi.FX
{
    public abstract class BaseFxPLC : BaseMitsubishi
    {
        /// <summary>
        /// Model selector that CreateCmd copies into every FxCmd; each concrete constructor sets
        /// it, and FX3GA sets it to FX3U.
        /// </summary>
        protected FxType FxType { get; set; }
        /// <summary>
        /// A null or empty address string maps to device address 0; any other text goes through
        /// int.Parse, so non-numeric text throws.
        /// </summary>
        protected BaseFxPLC(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        protected BaseFxPLC(IComm commWay, int addr) : base(commWay, addr)
        {
        }

        /// <summary>
        /// Picks the command type from the runtime type: an MCF1 gets an MCCmd carrying its MCType,
        /// checksum flag and DeviceAddress, and every other driver gets an FxCmd carrying FxType.
        /// Only FxCommandConst.FxCmdRead gives DataDirect.Read; force-on, force-off and write all
        /// count as writes, and that direction later selects the reply framing in SendCmd.
        /// </summary>
        protected virtual BaseCmd CreateCmd(RegArea area, int address, FxCommandConst fxCommand, int dataLength = 1)
        {
            BaseCmd cmd = null;
            if (this is MC.MCF1 mcf1)
            {
                cmd = new MC.MCCmd()
                {
                    MCType = mcf1.MCType,
                    IsIncluedCheckSum = mcf1.IsIncluedCheckSum,
                    DataDirect = fxCommand == FxCommandConst.FxCmdRead ? DataDirect.Read : DataDirect.Write,
                    RegArea = area,
                    Address = address,
                    DataLength = dataLength,
                    DeviceAddress = DeviceAddress
                };
            }
            else
            {
                cmd = new FxCmd()
                {
                    FxCommand = fxCommand,
                    DataDirect = fxCommand == FxCommandConst.FxCmdRead ? DataDirect.Read : DataDirect.Write,
                    RegArea = area,
                    Address = address,
                    DataLength = dataLength,
                    FxType = FxType
                };
                // Matched by class name, so FX1NENET, or any class whose name contains ENET, gets
                // the ENET flag.
                if (GetType().Name.Contains("ENET"))
                {
                    (cmd as FxCmd).IsENETModel = true;
                }
            }
            return cmd;
        }

        /// <summary>
        /// Turns one bit on. For a word-bit name in MixHex form it reads the word, changes the bit
        /// and writes the whole word back, as two separate exchanges. Other bit areas get a single
        /// force-on command at the parsed address.
        /// </summary>
        public override ExecuteResult<bool> SetBit(string regName)
        {
            RegArea regArea = GetRegArea(regName);
            if (regArea.AddressType == AddressType.MixHex)
            {
                // The regex on the next line drops the dot and the hex digits after it, so D100.A
                // becomes D100; Min modulo 16 is taken as the bit position inside that word.
                RegRange reg16_2 = MitsubishiExtersions.DataRegBitRangeParse(regName, AddressType.DEC);
                string word = Regex.Replace(regName, @"\.[A-Fa-f0-9]{1,}", "");
                // If the read yields null, val.Value throws InvalidOperationException before
                // anything is written.
                int? val = (int?)ReadReg(word);
                return WriteReg(word, BitHelper.SetBit(val.Value, reg16_2.Min % 16));
            }
            RegRange reg = TagExtersion.RangeParse(regName, AddressType.DEC);
            BaseCmd cmd = CreateCmd(regArea, reg.Min, FxCommandConst.FxCmdForceOn);
            return SendWriteCmd(cmd);

        }

        /// <summary>
        /// Mirror of SetBit: for MixHex names it clears the bit by read-modify-write, otherwise it
        /// sends a force-off command.
        /// </summary>
        public override ExecuteResult<bool> ResetBit(string regName)
        {
            RegArea regArea = GetRegArea(regName);
            if (regArea.AddressType == AddressType.MixHex)
            {
                RegRange reg16_2 = MitsubishiExtersions.DataRegBitRangeParse(regName, AddressType.DEC);
                string word = Regex.Replace(regName, @"\.[A-Fa-f0-9]{1,}", "");
                int? val = (int?)ReadReg(word);
                return WriteReg(word, BitHelper.ReSetBit(val.Value, reg16_2.Min % 16));
            }
            RegRange reg = TagExtersion.RangeParse(regName, AddressType.DEC);
            BaseCmd cmd = CreateCmd(regArea, reg.Min, FxCommandConst.FxCmdForceOff);
            return SendWriteCmd(cmd);

        }

        /// <summary>
        /// Chooses among three write paths. A single value to a MixHex word-bit goes to WriteBit,
        /// where only 1 counts as on. A single value to a bit area on plain FX drivers becomes a
        /// force command: 0 resets and any other value sets. Everything else is a block write of
        /// all values from the parsed address.
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // An empty parameter list returns false without touching the device.
            if (@params.Count() == 0)
                return false;
            RegArea regArea = GetRegArea(regName);
            // On non-MCF1 drivers a CC name is resolved again through GetRegistersByRangeName, so
            // CC200 and above get the 32-bit CC area; an empty result leaves Value null and the
            // access throws.
            if (regArea.AreaName == FxAddressType.CC.ToString() && !(this is MC.MCF1))
                regArea = GetRegistersByRangeName(regName).FirstOrDefault().Value.RegArea;
            if (regArea.AddressType == AddressType.MixHex && @params.Count() == 1)
                return WriteBit(regName, @params[0] == 1);
            RegRange reg = TagExtersion.RangeParse(regName, regArea.AddressType);
            if (regArea.AddressWidth == AddressWidth.AddressLayoutBit && @params.Count() == 1 && ((this is MC.MCF1) == false) && !(this is MC.MC1E))
            {
                if (@params[0] == 0)
                    return ResetBit(regName);
                return SetBit(regName);
            }
            BaseCmd cmd = CreateCmd(regArea, reg.Min, FxCommandConst.FxCmdWrite, @params.Count());
            cmd.DataLength = @params.Count();
            // Values go out in order from reg.Min, one per register.
            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }

        /// <summary>
        /// Returns the parsed registers of a range, or null when the reply carries an error. The
        /// built command is cached under DeviceID, direction and range text, so later calls with
        /// the same text skip parsing and alignment.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            string cmdkey = $"{DeviceID}.{DataDirect.Read}_{regNameRange}";
            BaseCmd cmd = GetBufferCmd(cmdkey);
            if (cmd == null)
            {
                RegRange reg;
                RegArea regArea = GetRegistersByRangeName(regNameRange).FirstOrDefault().Value.RegArea;
                // Bit areas are read as whole words. MixHex names keep the bit range but request
                // its parent word; other bit ranges are aligned with the HEX mode and read through
                // their ParentRegRang.
                if (regArea.RegDataType == RegDataType.Bit)
                {
                    if (regArea.AddressType == AddressType.MixHex)
                    {
                        reg = MitsubishiExtersions.DataRegBitRangeParse(regNameRange, AddressType.DEC);
                        // Removing the dot and the single hex digit after it turns D100.3 into
                        // D100, the word range actually requested.
                        RegRange r = TagExtersion.RangeParse(Regex.Replace(regNameRange, @"\.[A-Fa-f0-9]{1}", ""), AddressType.DEC);
                        reg.ParentRegRang = r;
                    }
                    else
                    {
                        RegRange r = TagExtersion.RangeParse(regNameRange, regArea.AddressType);
                        reg = TagExtersion.AddressAlignment(r, AddressAlignmentType.HEX);
                    }
                }
                else
                {
                    RegRange r = TagExtersion.RangeParse(regNameRange, AddressType.DEC);
                    if (regArea.AddressWidth == AddressWidth.AddressLayoutBit)
                    {
                        reg = TagExtersion.AddressAlignment(r, AddressAlignmentType.HEX);
                    }
                    else
                    {
                        reg = r;
                    }
                }
                // The request covers ParentRegRang, while cmd.RegRange keeps the caller's range
                // for LoadRegs.
                cmd = CreateCmd(regArea, reg.ParentRegRang.Min, FxCommandConst.FxCmdRead, reg.ParentRegRang.RangeLength);
                cmd.RegRange = reg;
                // If two callers miss at once, TryAdd keeps whichever command was stored first,
                // and this call still uses its own.
                CmdBuffer.TryAdd(cmdkey, cmd);
            }
            BaseMessage msg = SendCmd(cmd);
            // ChildRegs is already set when SendCmd returned the remembered message because the
            // reply bytes matched, so parsing is skipped.
            if (msg.ChildRegs != null)
                return msg.ChildRegs;
            if (msg.ErrorMsg == null)
            {
                Dictionary<string, RegInfo> regs = LoadRegs(cmd.RegRange, cmd.RegArea, msg);
                msg.ChildRegs = regs;
                return regs;
            }
            return null;
        }

        /// <summary>
        /// Holds the Comm lock for the exchange, decides how ReadBytes knows the reply is complete,
        /// and wraps the bytes in a message. MCF4 replies end at CR LF. MCF1 reads end at 0x03 plus
        /// two checksum bytes when enabled. MCF1 writes read one byte first and size the rest from
        /// it: 6 gives 4, any other value gives 6. Plain FX reads end at 0x03 plus two bytes, and
        /// plain FX writes end at 0x06.
        /// </summary>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            BaseMessage msg;
            lock (Comm)
            {
                ResponseInfo info = new ResponseInfo(ResponseType.FlagAndKnownLength);
                if (this is MC.MCF4)
                {
                    info.ResponseType = ResponseType.EndFlag;
                    info.EndFlags = new byte[] { 0x0D, 0x0A };
                }
                else if (this is MC.MCF1 mcf1)
                {
                    if (cmd.DataDirect == DataDirect.Read)
                    {
                        info.EndFlags = new byte[] { 0x03 };
                        info.Length = mcf1.IsIncluedCheckSum ? 2 : 0;
                    }
                    else
                    {
                        info.ResponseType = ResponseType.LengthAndUnknownLength;
                        info.Length = 1;
                        info.ComputeLengthFromData = s =>
                        {
                            return s[0] == 6 ? 4 : 6;
                        };
                    }
                }
                else
                {
                    if (cmd.DataDirect == DataDirect.Read)
                    {
                        info.EndFlags = new byte[] { 0x03 };
                        info.Length = 2;
                    }
                    else
                    {
                        info.EndFlags = new byte[] { 0x06 };
                    }
                }

                List<byte> resp = Comm.ReadBytes(cmd.Encoding(), info);
                if (resp?.Count > 0)
                {
                    // A reply identical to the last good one returns that same message object,
                    // with any registers already parsed on it.
                    if (cmd.ResponseMessage != null && ScadaExtersion.ByteListEquals(resp, cmd.ResponseMessage.MessageBody))
                    {
                        return cmd.ResponseMessage;
                    }
                }
                else
                {
                    // A null or empty reply becomes an error message, and it is not stored on the
                    // command.
                    msg = new FxMessage(this, cmd.RegArea)
                    {
                        ErrorMsg = this.GetType().Name + " 设备响应不正确"
                    };
                    return msg;
                }

                if (this is MC.MCF1)
                {
                    msg = new MC.MCMessage(this, cmd.RegArea)
                    {
                        MessageBody = resp
                    };
                }
                else
                {
                    msg = new FxMessage(this, cmd.RegArea)
                    {
                        MessageBody = resp
                    };
                }
            }
            // Only an error-free message is remembered for the byte comparison above.
            if (string.IsNullOrEmpty(msg.ErrorMsg))
            {
                cmd.ResponseMessage = msg;
            }
            return msg;
        }

        /// <summary>
        /// CC names are expanded here one register at a time because the CC area changes width at
        /// 200; other areas use the base expansion. For a CC range starting at 198 with length 4,
        /// CC198 and CC199 are 16-bit entries, and CC200 and CC201 carry the 32-bit area. Null or
        /// empty input gives an empty dictionary.
        /// </summary>
        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange))
            {
                return new Dictionary<string, RegInfo>();
            }
            // Upper-casing before the area lookup makes cc10 and CC10 resolve alike.
            regNameRange = regNameRange.ToUpper();
            RegArea regArea = GetRegArea(regNameRange);

            if (regArea.AreaName == FxAddressType.CC.ToString())
            {
                RegArea areaLong = RegAreas.Where(r => r.AreaName == regArea.AreaName && r.AddressWidth == AddressWidth.AddressLayoutInt32).FirstOrDefault();
                RegRange reg = TagExtersion.RangeParse(regNameRange, regArea.AddressType);
                int offset = reg.Min;
                Dictionary<string, RegInfo> regDict = new Dictionary<string, RegInfo>();
                // i runs from 0 to RangeLength - 1, so offset + i is the actual counter number.
                for (int i = reg.Min - offset; i < reg.Min - offset + reg.RangeLength; i++)
                {
                    //  CC0 - 199  16位
                    //  CC200 - 255  32位
                    RegInfo regInfo = null;
                    if ((offset + i) < 200)
                    {
                        regInfo = new RegInfo(this, regArea.AreaName + (offset + i).ToString(), offset + i);
                    }
                    else
                    {
                        regInfo = new RegInfo(this, regArea.AreaName + (offset + i).ToString(), areaLong, offset + i);
                    }
                    regDict.Add(regInfo.RegName, regInfo);
                }
                return regDict;
            }
            else
            {
                return base.GetRegistersByRangeName(regNameRange);
            }
        }
    }
}
