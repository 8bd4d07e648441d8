/*
 * Drives a device over SLMP/MC 3E in binary coding, pairing the area table built in the
 * constructor with SLMPBinCmd to build frames and SLMPBinMessage to hold replies. ReadNReg parses
 * a range once, caches the command under a key made of the device and the range text, and resends
 * that command on later calls. WriteReg builds a new command on each call and sends a single
 * dotted-bit write through WriteBit. SendCmd holds a lock on Comm for the whole exchange and reads
 * a nine-byte header, whose length field it hands back to ReadBytes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using SCADA.Attr;
using SCADA.Comm;

namespace SCADA.Drive.Mitsubishi.SLMP
{
    [DisplayName("三菱 SLMP/MC3E(二进制)")]
    [Company("三菱电机(Mitsubishi)")]
    [Description("此协议支持 三菱 SLMP/MC3E(二进制)")]
    public class SLMPBin : BaseMitsubishi
    {
        /// <summary>
        /// A null or empty address becomes 0. Any other text must parse as an int, otherwise
        /// int.Parse throws before the base constructor sees a value.
        /// </summary>
        public SLMPBin(IComm comm, string address) : this(comm,string.IsNullOrEmpty(address)?0:int.Parse(address))
        {
        }

        public SLMPBin(IComm comm, int address) : base(comm, address)
        {
            CodeType = CodeType.Bin;
            TargetDevice = "SLMP 二进制";
            // Every AreaName in this table has a matching key in SLMPBinCmd.SoftCodeDic, which the
            // encoder indexes with the parent area's name. Unlike the ASCII driver's table, SD is
            // a word area here, SS is typed Bit, and the dotted entries of Z, R and ZR have
            // RegDataType.Bit. The encoder picks its subcommand from the parent's AddressWidth, so
            // half-byte bit areas and Int16 word areas produce different frames. Dotted entries
            // use MixHex and split one word into 16 bits.
            RegAreas = new List<RegArea>
            {
                new RegArea
                {
                    AreaName = "SM",
                    AreaDescription = "特殊继电器",
                    RegSample = "SM0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                },
                new RegArea
                {
                    AreaName = "SD",
                    AreaDescription = "特殊继电器",
                    RegSample = "SD0" ,
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    TowByteSeq = TowByteSeq.BA,
                    ASCIITowByteSeq = TowByteSeq.AB,
                    ASCIIFourByteSeq = FourByteSeq.ABCD,
                    OnceReadCnt = 950,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8191) }
                },
                new RegArea
                {
                    AreaName = "X" ,
                    AreaDescription = "输入继电器",
                    RegSample = "X0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    AddressType = AddressType.OCT,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8191) }
                },

                new RegArea
                {
                    AreaName = "Y" ,
                    AreaDescription = "输出继电器 " ,
                    RegSample = "Y0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte ,
                    RegDataType = RegDataType.Bit,
                    AddressType = AddressType.OCT,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8191) }
                },
                new RegArea
                {
                    AreaName = "M" ,
                    AreaDescription = "内部继电器",
                    RegSample = "M0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8191) }
                },
                new RegArea
                {
                    AreaName = "L" ,
                    AreaDescription = "锁存继电器",
                    RegSample = "L0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8191) }
                },
                new RegArea
                {
                    AreaName = "F" ,
                    AreaDescription = "报警器" ,
                    RegSample = "F0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                },
                new RegArea
                {
                    AreaName = "V" ,
                    AreaDescription = "边沿继电器" ,
                    RegSample = "V0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                },
                new RegArea
                {
                    AreaName = "B" ,
                    AreaDescription = "链接继电器 " ,
                    RegSample = "B0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    AddressType = AddressType.HEX,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                },

                new RegArea
                {
                    AreaName = "D" ,
                    AreaDescription = "数据寄存器 " ,
                    RegSample = "D0",
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word ,
                    TowByteSeq = TowByteSeq.BA ,
                    ASCIITowByteSeq = TowByteSeq.AB,
                    ASCIIFourByteSeq = FourByteSeq.ABCD ,
                    OnceReadCnt = 950 ,
                    RegRanges = new List<RegRange>() { new RegRange(0, 74375) }
                },
                new RegArea
                {
                    AreaName = "D" ,
                    AreaDescription = "数据寄存器(D)位",
                    RegSample = "D0.0",
                    AddressWidth = AddressWidth.AddressLayoutBit,
                    RegDataType = RegDataType.Bit ,
                    TowByteSeq = TowByteSeq.BA ,
                    ASCIITowByteSeq = TowByteSeq.AB,
                    ASCIIFourByteSeq =  FourByteSeq.ABCD ,
                    OnceReadCnt = 15200,
                    AddressType = AddressType.MixHex,
                    RegRanges = new List<RegRange>() { new RegRange(0, 74375) }
                },
                 new RegArea
                {
                    AreaName = "W" ,
                    AreaDescription = "链接寄存器 " ,
                    RegSample = "W0.0",
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    TowByteSeq = TowByteSeq.BA,
                    ASCIITowByteSeq = TowByteSeq.AB,
                    ASCIIFourByteSeq=FourByteSeq.ABCD,
                    OnceReadCnt = 950,
                    AddressType = AddressType.HEX ,
                    RegRanges = new List<RegRange>() { new RegRange(0, 74375) }
                 },
                new RegArea
                {
                    AreaName = "W" ,
                    AreaDescription = "链接寄存器(W)位" ,
                    RegSample = "W0.0",
                    AddressWidth = AddressWidth.AddressLayoutBit,
                    RegDataType = RegDataType.Bit,
                    TowByteSeq = TowByteSeq.BA,
                    ASCIITowByteSeq = TowByteSeq.AB,
                    ASCIIFourByteSeq = FourByteSeq.ABCD,
                    OnceReadCnt = 15200,
                    AddressType = AddressType.MixHex,
                    RegRanges = new List<RegRange>() { new RegRange(0, 74375) }
                 },
                new RegArea
                 {
                    AreaName = "TS" ,
                    AreaDescription = "定时器触点" ,
                    RegSample = "TS0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                 },
                new RegArea
                 {
                    AreaName = "TC" ,
                    AreaDescription = "定时器线圈",
                    RegSample = "TC0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                 },
                 new RegArea
                 {
                    AreaName = "TN" ,
                    AreaDescription = "定时器当前值" ,
                    RegSample = "TN0",
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    TowByteSeq = TowByteSeq.BA,
                    ASCIITowByteSeq = TowByteSeq.AB,
                    ASCIIFourByteSeq = FourByteSeq.ABCD,
                    OnceReadCnt = 950,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                 },
                 new RegArea
                 {
                     AreaName = "TN" ,
                     AreaDescription = "定时器当前值(TN)位" ,
                     RegSample = "TN0.0",
                     AddressWidth = AddressWidth.AddressLayoutBit,
                     RegDataType = RegDataType.Bit,
                     TowByteSeq = TowByteSeq.BA,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq = FourByteSeq.ABCD,
                     OnceReadCnt = 15200,
                     AddressType = AddressType.MixHex,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                 },
                 new RegArea
                 {
                    AreaName = "SS" ,
                    AreaDescription = "累计定时器触点" ,
                    RegSample = "SS0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit ,
                    TowByteSeq = TowByteSeq.BA,
                    ASCIITowByteSeq = TowByteSeq.AB,
                    ASCIIFourByteSeq =FourByteSeq.ABCD,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                 },
                new RegArea
                {
                    AreaName = "SC" ,
                    AreaDescription = "累计定时器线圈" ,
                    RegSample = "SC0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                 },
                 new RegArea
                 {
                    AreaName = "SN" ,
                    AreaDescription = "累计定时器当前值(SN)" ,
                    RegSample = "SN0",
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    TowByteSeq = TowByteSeq.BA,
                    ASCIITowByteSeq = TowByteSeq.AB,
                    ASCIIFourByteSeq = FourByteSeq.ABCD,
                    OnceReadCnt = 950,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                 },
                 new RegArea
                 {
                     AreaName = "SN" ,
                     AreaDescription = "累计定时器当前值(SN)位" ,
                     RegSample = "SN0.0",
                     AddressWidth = AddressWidth.AddressLayoutBit,
                     RegDataType = RegDataType.Bit ,
                     TowByteSeq = TowByteSeq.BA ,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq =FourByteSeq.ABCD ,
                     OnceReadCnt = 15200,
                     AddressType = AddressType.MixHex,
                    RegRanges = new List<RegRange>() { new RegRange(0, 8263) }
                 },
                 new RegArea
                  {
                    AreaName = "CS" ,
                    AreaDescription = "计数器点" ,
                    RegSample = "CS0",
                    AddressWidth = AddressWidth.AddressLayoutHalfByte,
                    RegDataType = RegDataType.Bit,
                    OnceReadCnt = 3584,
                    RegRanges = new List<RegRange>() { new RegRange(0, 4131) }
                 },
                 new RegArea
                 {
                     AreaName = "CC" ,
                     AreaDescription = "计数器线圈",
                     RegSample = "CC0",
                     AddressWidth = AddressWidth.AddressLayoutHalfByte ,
                     RegDataType = RegDataType.Bit,
                     OnceReadCnt = 3584,
                     RegRanges = new List<RegRange>() { new RegRange(0, 4131) }
                 },
                 new RegArea
                 {
                     AreaName = "CN" ,
                     AreaDescription = "定时器当前值",
                     RegSample = "CN0",
                     AddressWidth = AddressWidth.AddressLayoutInt16,
                     RegDataType = RegDataType.Word,
                     TowByteSeq = TowByteSeq.BA,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq = FourByteSeq.ABCD,
                     OnceReadCnt = 950,
                     RegRanges = new List<RegRange>() { new RegRange(0, 4131) }
                 },

                 new RegArea
                 {
                     AreaName = "SB" ,
                     AreaDescription = "链接特殊继电器(SB)",
                     RegSample = "SB0",
                     AddressWidth = AddressWidth.AddressLayoutHalfByte,
                     RegDataType = RegDataType.Bit,
                     AddressType = AddressType.HEX ,
                     OnceReadCnt = 3584,
                     RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 },
                 new RegArea
                 {
                     AreaName = "SW" ,
                     AreaDescription = "链接特殊寄存器(SW)" ,
                     RegSample = "SW0",
                     AddressWidth = AddressWidth.AddressLayoutInt16,
                     RegDataType = RegDataType.Word,
                     TowByteSeq = TowByteSeq.BA,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq =FourByteSeq.ABCD,
                     AddressType = AddressType.HEX,
                     OnceReadCnt = 950,
                     RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 },
                 new RegArea
                 {
                     AreaName = "SW" ,
                     AreaDescription = "链接特殊寄存器(SW)位",
                     RegSample = "SW0.0",
                     AddressWidth = AddressWidth.AddressLayoutBit ,
                     RegDataType = RegDataType.Bit ,
                     TowByteSeq = TowByteSeq.BA,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq = FourByteSeq.ABCD,
                     OnceReadCnt = 15200,
                     AddressType = AddressType.MixHex ,
                    RegRanges = new List<RegRange>() { new RegRange(0, 74375) }
                 },
                 new RegArea
                 {
                     AreaName = "SW" ,
                     AreaDescription = "链接特殊寄存器(SW)",
                     RegSample = "SW0" ,
                     AddressWidth = AddressWidth.AddressLayoutInt16 ,
                     RegDataType = RegDataType.Word,
                     TowByteSeq = TowByteSeq.BA,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq = FourByteSeq.ABCD,
                     AddressType = AddressType.HEX,
                     OnceReadCnt = 950,
                     RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 },
                    new RegArea
                 {
                     AreaName = "S" ,
                     AreaDescription = "步进继电器   示例:S0" ,
                     RegSample = "S0" ,
                     AddressWidth = AddressWidth.AddressLayoutHalfByte ,
                     RegDataType = RegDataType.Bit ,
                     OnceReadCnt = 3584,
                     RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 },
                 new RegArea
                 {
                     AreaName = "DX" ,
                     AreaDescription = "直接输入(DX) " +
                                       "示例:DX0" ,
                     RegSample = "DX0",
                     AddressWidth = AddressWidth.AddressLayoutHalfByte ,
                     RegDataType = RegDataType.Bit,
                     AddressType = AddressType.OCT,
                     OnceReadCnt = 3584,
                     RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 },
                 new RegArea
                 {
                     AreaName = "DY" ,
                     AreaDescription = "直接输出(DY) 示例:DY0" ,
                     RegSample = "DY0",
                     AddressWidth = AddressWidth.AddressLayoutHalfByte ,
                     RegDataType = RegDataType.Bit,
                     AddressType = AddressType.OCT,
                     OnceReadCnt = 3584,
                     RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 },
                 new RegArea
                 {
                     AreaName = "Z" ,
                     AreaDescription = "变址寄存器(Z)  示例:Z0",
                     RegSample = "Z0",
                     AddressWidth = AddressWidth.AddressLayoutInt16,
                     RegDataType = RegDataType.Word,
                     TowByteSeq = TowByteSeq.BA,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq = FourByteSeq.ABCD ,
                    OnceReadCnt = 950,
                    RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 },
                 new RegArea
                 {
                     AreaName = "Z" ,
                     AreaDescription = "变址寄存器(Z)位 ",
                     RegSample = "Z0.0",
                     AddressWidth = AddressWidth.AddressLayoutBit ,
                     RegDataType = RegDataType.Bit,
                     TowByteSeq = TowByteSeq.BA,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq = FourByteSeq.ABCD,
                     OnceReadCnt = 15200 ,
                     AddressType = AddressType.MixHex ,
                    RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 },
                 new  RegArea
                 {
                     AreaName = "R",
                     AreaDescription = "文件寄存器(R)",
                     RegSample = "R0",
                     AddressWidth = AddressWidth.AddressLayoutInt16,
                     RegDataType = RegDataType.Word,
                     TowByteSeq = TowByteSeq.BA,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq = FourByteSeq.ABCD ,
                     OnceReadCnt = 950,
                     RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 },
                 new RegArea
                 {
                     AreaName = "R" ,
                     AreaDescription = "文件寄存器(R)位",
                     RegSample = "R0.0",
                     AddressWidth = AddressWidth.AddressLayoutBit,
                     RegDataType = RegDataType.Bit,
                     TowByteSeq = TowByteSeq.BA,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq = FourByteSeq.ABCD ,
                     OnceReadCnt = 15360 ,
                     AddressType = AddressType.MixHex ,
                    RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 },
                 new RegArea
                 {
                    AreaName = "ZR" ,
                    AreaDescription = "文件寄存器(链接号访问(ZR)",
                    RegSample = "ZR0",
                    AddressWidth = AddressWidth.AddressLayoutInt16,
                    RegDataType = RegDataType.Word,
                    TowByteSeq = TowByteSeq.BA,
                    ASCIITowByteSeq = TowByteSeq.AB,
                    ASCIIFourByteSeq = FourByteSeq.ABCD,
                    OnceReadCnt = 950,
                    AddressType = AddressType.HEX ,
                    RegRanges = new List<RegRange>() {new RegRange(0, 2047)}
                 },
                 new RegArea
                 {
                     AreaName = "ZR",
                     AreaDescription = "文件寄存器(ZR)位",
                     RegSample = "ZR0.0",
                     AddressWidth = AddressWidth.AddressLayoutBit,
                     RegDataType = RegDataType.Bit,
                     TowByteSeq = TowByteSeq.BA,
                     ASCIITowByteSeq = TowByteSeq.AB,
                     ASCIIFourByteSeq = FourByteSeq.ABCD,
                     OnceReadCnt = 15200,
                     AddressType = AddressType.MixHex,
                     RegRanges = new List<RegRange>() { new RegRange(0, 2047) }
                 }

            };
        }

        /// <summary>
        /// Reads all registers of a range with one command. It reuses the command built on the
        /// first call for the same text, and returns null when the exchange fails.
        /// </summary>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            // Because the key carries DeviceID and the literal range text, another device, or
            // another spelling of the same range, gets its own entry.
            var cacheKey = $"{DeviceID}.{DataDirect.Read}_{regNameRange}";
            BaseCmd cmd = GetBufferCmd(cacheKey);
            // This block runs only on a cache miss, so a change to the parsing takes effect for a
            // range only while its command is not yet cached.
            if (cmd == null)
            {
                var tagArea = GetRegArea(regNameRange);
                // The first parse uses the area's own numbering base and is the final range for
                // non-dotted areas.
                var tagRange = regNameRange.RangeParse(tagArea.AddressType);
                if (tagArea.AddressType == AddressType.MixHex)
                {
                    // The area is looked up again by its bare name, such as "D", and stored on the
                    // shared RegArea object. The link therefore stays for every later command on
                    // this area, and SLMPBinCmd.Encoding reads its width, device code and data
                    // type from it.
                    tagArea.ParentRegArea = GetRegArea(tagArea.AreaName);
                    // The part before the dot follows the word area's numbering, so the bit range
                    // is reparsed with the parent's base.
                    tagRange = regNameRange.DataRegBitRangeParse(tagArea.ParentRegArea.AddressType);
                    // Removing suffixes such as ".3" turns "W1A.3" into "W1A". Parsing that gives
                    // the words to read, which is kept as ParentRegRang.
                    var parRang = Regex.Replace(regNameRange, @"\.[A-Fa-f0-9]{1,}", "").RangeParse(tagArea.ParentRegArea.AddressType);
                    tagRange.ParentRegRang = parRang;
                }
                // This line needs tagRange.ParentRegRang to be non-null for non-dotted areas too,
                // since its Min and RangeLength set the start and the count.
                cmd = CreateCmd(tagArea, tagRange.ParentRegRang.Min, DataLength: tagRange.ParentRegRang.RangeLength);
                cmd.RegRange = tagRange;
                cmd.RegArea = tagArea;
                // TryAdd keeps an entry already stored under the key, and this call still sends
                // the command it just built.
                CmdBuffer.TryAdd(cacheKey, cmd);
            }

            // A cached command keeps its encoded bytes and its widened DataLength, so a repeated
            // read sends the same frame.
            BaseMessage response = SendCmd(cmd);
            // A null return means SendCmd caught an exception; no partial result is returned.
            if (response.ErrorMsg != null)
                return null;
            // The range and area come from the command because on a cache hit the locals above
            // were never assigned.
            return LoadRegs(cmd.RegRange, cmd.RegArea, response);
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            var ta = GetRegArea(regName);
            // One value on a dotted bit area becomes a WriteBit call, where 1 means true and every
            // other value means false.
            if(ta.AddressType == AddressType.MixHex && @params.Length==1)
                return WriteBit(regName, @params[0] == 1);
            // Several values, or a non-dotted area, are parsed with the area's own numbering base,
            // and Min gives the first register.
            var tagRang = regName.RangeParse(ta.AddressType);            
            // CreateCmd is virtual, so an override chooses the command type. The length is one
            // unit per value.
            var cmd = CreateCmd(ta, tagRang.Min, DataDirect.Write, @params.Length);
            cmd.WriteParams = @params.ToList();
            // SLMPBinCmd.Encoding takes its start address from RegRange.ParentRegRang.Min, not
            // from the address passed to CreateCmd, so this range must carry ParentRegRang.
            cmd.RegRange = tagRang;
            // Writes are not cached; a new frame is built and sent on every call.
            return SendWriteCmd(cmd);
        }


        /// <summary>
        /// Runs one request and reply under a lock on Comm and returns an SLMPBinMessage holding
        /// either the raw reply or an ErrorMsg.
        /// </summary>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            // The message is created outside the try so that it is there to carry an error.
            var response = new SLMPBinMessage(this, cmd.RegArea);
            lock (Comm)
            {
                try
                {
                    // Encoding runs inside the try, so a missing device code or an empty write
                    // list becomes ErrorMsg instead of escaping. Length 9 is the header read
                    // first.
                    var responseData = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.LengthAndUnknownLength)
                    {
                        Length = 9,
                        ComputeLengthFromData = (data) =>
                        {
                           // The length is little-endian in bytes 7 and 8: 0x0C then 0x00 gives
                           // 12.
                           var dataLen= (data[8] << 8) + data[7];
                           return dataLen;
                        }
                    });
                    // The raw bytes are kept as received; decoding happens elsewhere.
                    response.MessageBody = responseData;
                }
                catch (Exception ex)
                {
                    // The runtime class name leads the message, so a subclass reports under its
                    // own name.
                    response.ErrorMsg = $"{GetType().Name} {ex.Message}";
                }
            }
            return response;

        }

        /// <summary>
        /// Builds an unencoded SLMPBinCmd. The defaults mean one unit read; ReadNReg names only
        /// DataLength, and WriteReg adds the direction and the value count.
        /// </summary>
        protected virtual BaseCmd CreateCmd(RegArea area, int address, DataDirect DataDirect = DataDirect.Read, int DataLength = 1)
        {
            // The DataLength set here may be widened by Encoding for bit-device reads.
            return new SLMPBinCmd
            {
                RegArea = area,
                DataDirect = DataDirect,
                Address = address,
                DataLength = DataLength,
            };
        }
    }
}
