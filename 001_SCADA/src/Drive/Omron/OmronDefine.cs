/*
 * Builds read and write frames for controller memory areas and parses bit addresses written as
 * word.bit. A bit address such as 2.3 becomes the linear bit number word*16+bit. The command
 * encoder turns register addresses back into the address bytes of a frame. The frame holds a
 * two-byte command code, then a four-byte area-and-address field, then a high-byte-first item
 * count and any write data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SCADA.Drive.Omron
{
    internal class OmronBitReg
    {
        public OmronBitReg(int ByteAddr, int BitAddr)
        {
            this.ByteAddr = ByteAddr;
            this.BitAddr = BitAddr;
        }

        public int ByteAddr { get; set; }
        public int BitAddr { get; set; }
        /// <summary>
        /// Example: word 2, bit 3 gives 2*16+3 = 35, which is the number OmronCmd.Encoding splits
        /// back into word and bit for bit writes.
        /// </summary>
        public int StartAddress { get => ByteAddr * 16 + BitAddr; }
    }

    internal class OmronBitRegRange
    {
        public OmronBitReg StartReg { get; set; }
        public OmronBitReg EndReg { get; set; }

        public OmronBitRegRange(OmronBitReg StartReg, OmronBitReg EndReg)
        {
            this.StartReg = StartReg;
            this.EndReg = EndReg;
        }
    }

    internal class OmronCmd : BaseCmd
    {
        /// <summary>
        /// 目的地地址
        /// </summary>
        internal List<byte> SrcDst { get; set; }
        /// <summary>
        /// 命令
        /// </summary>
        internal short CmdIndex { get; set; }

        public OmronCmd() { }
        public override List<byte> Encoding()
        {
            // A read that was already encoded reuses SendByte, while writes are always encoded
            // again so the current WriteParams are taken.
            if (IsCoded && DataDirect == DataDirect.Read)
                return SendByte;
            List<byte> data = new List<byte>();
            List<byte> wfCod;

            var cmdregAddr = new List<byte> { 0x00, 0x00, 0x00, 0x00, };
            var writeData = new List<byte>();
            // The area code comes from the parent area name, which must be a member of
            // OmronAddress or Enum.Parse throws.
            var omronType = (OmronAddress)Enum.Parse(typeof(OmronAddress), RegArea.ParentRegArea.AreaName);
            cmdregAddr[0] = (byte)omronType;
            if (omronType == OmronAddress.E)
            {
                // The bank number is parsed as hex from the name after its first character: E3
                // adds 3 to the code, while E1A (0x1A) gives 0xE0 + 0x0A = 0xEA.
                var EBank = MsgExtersion.HexToInt(RegArea.AreaName.Substring(1));
                if (EBank >= 0x10)
                    cmdregAddr[0] = (byte)(0xe0 + (EBank - 0x10));
                else
                    cmdregAddr[0] += (byte)EBank;
            }
            if (DataDirect == DataDirect.Write && RegArea.RegDataType == RegDataType.Bit)
            {
                // For a bit write, Address is a linear bit number: 35 gives word bytes 0x00, 0x02
                // and bit byte 0x03.
                cmdregAddr[1] = (byte)(Address / 16 >> 8 & 0xff);
                cmdregAddr[2] = (byte)(Address / 16 & 0xff);
                cmdregAddr[3] = (byte)(Address % 16 & 0xff);
            }
            else
            {
                // All other accesses add 0x80 to the area code and put the word address high byte
                // first, leaving the last byte zero.
                cmdregAddr[0] += 0x80;
                cmdregAddr[1] = (byte)(Address >> 8 & 0xff);
                cmdregAddr[2] = (byte)(Address & 0xff);
            }
            // The item count is a short reversed to high byte first, which relies on a
            // little-endian host.
            writeData.AddRange(BitConverter.GetBytes((short)DataLength).Reverse().ToList());
            if (DataDirect == DataDirect.Read)
            {
                wfCod = new List<byte>() { 0x01, 0x01 };
            }
            else
            {
                //写落入
                wfCod = new List<byte>() { 0x01, 0x02 };
                WriteParams.ForEach(t =>
                {
                    if (RegArea.RegDataType == RegDataType.Bit)
                    {
                        // Bit writes send one byte per value; word writes send two bytes per
                        // value, high byte first.
                        writeData.Add((byte)(t & 0xff));
                    }
                    else
                    {
                        writeData.AddRange(BitConverter.GetBytes((short)t).Reverse().ToList());
                    }
                });
            }
            data.AddRange(wfCod);
            data.AddRange(cmdregAddr);
            data.AddRange(writeData);
            return data;
        }
    }

    internal static class OmronTagExtersion
    {
        private static string bitAddrParrent = @"\d{1,}\.(0[0-9]|1[0-5]|[0-9])";

        /// <summary>
        /// FINS 协议 位读取指令比较特殊 一定要由BYTE 和 位构成
        /// </summary>
        /// <param name="regAddr"></param>
        /// <returns></returns>
        internal static OmronBitReg OmronBitRegParse(this string regAddr)
        {
            // Only the first word.bit match in the name is used, and bits 0 to 15 are accepted, so
            // CIO10.12 gives word 10, bit 12.
            var bitAddr = Regex.Match(regAddr, bitAddrParrent).Value;
            if (bitAddr != null && bitAddr.Length > 0)
            {
                var ByteAddr = Regex.Match(bitAddr, @"^\d{1,}").Value;
                var BitAddr = Regex.Match(bitAddr, @"(?<=\.)(\d{0,1}|0[0-9]|1[0-5])$").Value;
                return new OmronBitReg(int.Parse(ByteAddr), BitAddr.Length == 0 ? 0 : int.Parse(BitAddr));
            }
            else
            {
                throw new Exception("位读取时寄存器地址设置不正确，请使用 CIO0.1类似的地址格式");
            }

        }

        /// <summary>
        /// FINS 协议 位范围读取 要由BYTE 和 位构成
        /// </summary>
        /// <param name="regName"></param>
        /// <returns></returns>
        internal static RegRange OmronBitRegRangeParse(this string regName)
        {
            if (Regex.IsMatch(regName, bitAddrParrent))
            {
                // The first match gives the start bit and the last gives the end, so a name with
                // one address yields a one-bit range; CIO0.1~CIO0.15 gives 1 to 15.
                var bitAddr = Regex.Matches(regName, bitAddrParrent);
                if (bitAddr.Count > 0)
                {
                    var StarRegAddr = bitAddr[0].Value.OmronBitRegParse().StartAddress;
                    var EndRegAddr = bitAddr[bitAddr.Count - 1].Value.OmronBitRegParse().StartAddress;
                    return new RegRange(StarRegAddr, EndRegAddr);
                }
                else
                {
                    throw new Exception("FINS 位读取时寄存器地址设置不正确，请使用 CIO0.1类似的地址格式");
                }
            }
            else { throw new Exception("FINS 位读取时寄存器地址设置不正确，请使用  CIO0.1类似的地址格式"); }
        }
    }
}
