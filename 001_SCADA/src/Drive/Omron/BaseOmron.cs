/*
 * Base of the Omron drivers. Holds the word and bit areas of the C-mode memory (CIO, LR, HR, AR,
 * DM, TC), reads a range by name and writes words; a subclass builds the frames (CreateCmd) and
 * sends them (SendCmd). Bit names are word.bit, e.g. CIO10.05; a bit range is read as whole words.
 * CModelCmd/CModelMessage build and check a Host Link C-mode frame:
 * '@' + unit(2) + header(2) + data + FCS(2 hex, XOR of all chars before it) + "*\r".
 */
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SCADA.Drive.Omron
{
    /// <summary>
    /// Subclasses supply the transport through SendCmd and may replace CreateCmd; ReadNReg and
    /// WriteReg only fill in addresses and lengths.
    /// </summary>
    public abstract class BaseOmron : BaseProtocol
    {
        /// <summary>
        /// 区域名 -> C 模式命令头第二字符(读 R?,写 W?)
        /// </summary>
        internal static readonly Dictionary<string, char> HeaderCodes = new Dictionary<string, char>
        {
            { "CIO", 'R' }, { "LR", 'L' }, { "HR", 'H' }, { "AR", 'J' }, { "DM", 'D' }, { "TC", 'C' }
        };

        protected BaseOmron(IComm comm, int address) : base(comm, address)
        {
            // Each name is registered twice with the same AreaName, once as a word area and once
            // as a bit area; GetRegArea must tell them apart from the register name.
            foreach (var name in HeaderCodes.Keys)
            {
                RegAreas.Add(new RegArea { AreaName = name, AreaDescription = name + "(字)", RegDataType = RegDataType.Word, AddressWidth = AddressWidth.AddressLayoutInt16, RegRanges = new List<RegRange> { new RegRange(0, 9999) } });
                // Bit addresses are flat, word*16 + bit, so CIO9999.15 is 9999*16 + 15 = 159999,
                // the top of the range.
                RegAreas.Add(new RegArea { AreaName = name, AreaDescription = name + "(位)", RegDataType = RegDataType.Bit, AddressWidth = AddressWidth.AddressLayoutBit, RegRanges = new List<RegRange> { new RegRange(0, 9999 * 16 + 15) } });
            }
        }

        internal virtual BaseCmd CreateCmd(RegArea regArea, DataDirect dataDirect = DataDirect.Read)
        {
            // Virtual so a subclass can return a different command type that encodes its own
            // frame.
            return new OmronCmd { DeviceAddress = DeviceAddress, RegArea = regArea, DataDirect = dataDirect };
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            try
            {
                var regArea = GetRegArea(regNameRange);
                bool isBit = regArea.RegDataType == RegDataType.Bit;
                // Bit names use the word.bit parser so the range comes back in flat bit addresses;
                // word names use the plain range parser.
                var regRange = isBit ? regNameRange.OmronBitRegRangeParse() : TagExtersion.RangeParse(regNameRange);
                var cmd = CreateCmd(regArea);
                cmd.RegRange = regRange;
                // A bit range is read as whole words: CIO10.05 to CIO11.02 is bits 165..178, so
                // Address = 165/16 = 10 and DataLength = 178/16 - 10 + 1 = 2 words.
                cmd.Address = isBit ? regRange.Min / 16 : regRange.Min;
                cmd.DataLength = isBit ? regRange.Max / 16 - regRange.Min / 16 + 1 : regRange.RangeLength;
                var msg = SendCmd(cmd);
                // Any error reported by the reply makes the whole read return null rather than a
                // partial result.
                if (msg.ErrorMsg != null) return null;
                if (!isBit) return LoadRegs(regRange, regArea, msg);
                var result = new Dictionary<string, RegInfo>();
                // Data holds 16 bits per word read, starting at bit 0 of word Address, so bit addr
                // sits at index addr - Address*16 (165 - 160 = 5); the count check stops early if
                // the reply held fewer bits.
                for (int addr = regRange.Min; addr <= regRange.Max && addr - cmd.Address * 16 < msg.Data.Count; addr++)
                {
                    // Builds the word.bit name with a two-digit bit, so 165 becomes CIO10.05.
                    var name = $"{regArea.AreaName}{addr / 16}.{addr % 16:D2}";
                    result.Add(name, new RegInfo(this, name, regArea, addr) { Value = msg.Data[addr - cmd.Address * 16] });
                }
                return result;
            }
            catch (Exception ex)
            {
                // Parse errors and unknown areas end up here as well as send failures, so callers
                // only ever see null.
                ex.Print();
                return null;
            }
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            var cmd = CreateCmd(GetRegArea(regName), DataDirect.Write);
            // Only the start of the range is used; the words written are one per parameter from
            // there, and exceptions from parsing are not caught here.
            cmd.Address = TagExtersion.RangeParse(regName).Min;
            cmd.DataLength = @params.Length;
            cmd.WriteParams = @params.ToList();
            return SendWriteCmd(cmd);
        }
    }

    /// <summary>
    /// C 模式命令:读 R?+地址(4)+字数(4),写 W?+地址(4)+每字4位HEX
    /// </summary>
    internal class CModelCmd : BaseCmd
    {
        public override List<byte> Encoding()
        {
            bool read = DataDirect == DataDirect.Read;
            // Reading 2 words of DM from address 100 on unit 1 gives "@01RD01000002"; a write
            // sends each value masked to 16 bits as 4 hex digits, so -1 becomes FFFF.
            var frame = $"@{DeviceAddress:D2}{(read ? 'R' : 'W')}{BaseOmron.HeaderCodes[RegArea.AreaName]}{Address:D4}"
                + (read ? DataLength.ToString("D4") : string.Concat(WriteParams.Select(t => (t & 0xFFFF).ToString("X4"))));
            // The FCS covers every character from '@' up to here and is written as two uppercase
            // hex digits before the "*\r" terminator.
            frame += CModelMessage.Fcs(frame).ToString("X2") + "*\r";
            SendByte = System.Text.Encoding.ASCII.GetBytes(frame).ToList();
            return SendByte;
        }
    }

    /// <summary>
    /// C 模式响应:@ + 单元号 + 命令头 + 结束码(2) + 数据 + FCS + *\r
    /// </summary>
    internal class CModelMessage : BaseMessage
    {
        public CModelMessage(BaseDevice protocol, RegArea regArea) : base(protocol, regArea) { }

        /// <summary>
        /// XORs the character codes starting from 0, so an empty string gives 0.
        /// </summary>
        internal static int Fcs(string frame) => frame.Aggregate(0, (fcs, c) => fcs ^ c);

        public override void Decoding(List<byte> responseMsg)
        {
            var str = System.Text.Encoding.ASCII.GetString(responseMsg.ToArray());
            // The last four characters are the two FCS digits and "*\r", so fcsAt is where the FCS
            // starts.
            int fcsAt = str.Length - 4;
            // 11 is the shortest valid reply: '@', unit (2), header (2), end code (2), FCS (2) and
            // "*\r" (2).
            if (str.Length < 11 || str[0] != '@' || !str.EndsWith("*\r"))
                ErrorMsg = "C模式响应格式不正确:" + str;
            else if (Fcs(str.Substring(0, fcsAt)).ToString("X2") != str.Substring(fcsAt, 2))
                ErrorMsg = "C模式响应FCS校验错误";
            else if (str.Substring(5, 2) != "00")
                ErrorMsg = "C模式结束码:" + str.Substring(5, 2);
            else
            {
                DataBody = responseMsg.SubBody(7, fcsAt);
                // Each word is 4 hex characters starting at index 7, the first character after the
                // end code; a trailing group shorter than 4 is ignored.
                var words = Enumerable.Range(0, DataBody.Count / 4).Select(i => Convert.ToInt32(str.Substring(7 + i * 4, 4), 16));
                // Bit areas expand each word least significant bit first into 16 values of 0 or 1,
                // so bit b of word i is at index i*16 + b, which is the indexing ReadNReg relies
                // on; 0x0021 gives 1,0,0,0,0,1 then zeros.
                Data = RegArea.RegDataType == RegDataType.Bit
                    ? words.SelectMany(w => Enumerable.Range(0, 16).Select(b => (w >> b) & 1)).ToList()
                    : words.ToList();
            }
        }
    }
}
