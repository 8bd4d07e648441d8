/*
 * Builds an ASCII SLMP/MC3E request frame as text. An 18-character header is followed by command
 * text made of a leading 0000, a command code chosen by direction, a subcommand, a two-character
 * device code, a six-character start address in the area's radix, a four-digit hex count, and any
 * write data. The text length is then written into the header at offset 14. The bytes are kept in
 * SendByte, and a read that is already coded reuses them, while writes are always rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.Drive.Mitsubishi.SLMP
{
    /// <summary>
    /// 三菱SLMP/MC3E(ASCII)相关指令
    /// </summary>
    internal class SLMPASCIICmd : SLMPBinCmd
    {
        public override List<byte> Encoding()
        {
            if (IsCoded && DataDirect == DataDirect.Read)
                return SendByte;
            string Header = "500000FF03FF000000";
            var SendStr = "0000";
            SendStr += DataDirect == DataDirect.Read ? "0401" : "1401";
            // Every branch adds exactly one subcommand: 0001 for half-byte width and 0000 for
            // every other listed width. The gotos reach the shared code that follows.
            switch (RegArea.ParentRegArea.AddressWidth)
            {
                case AddressWidth.AddressLayoutHalfByte: //半字操作
                    SendStr += "0001";
                    goto case AddressWidth.AddressLayoutBit;
                case AddressWidth.AddressLayoutInt16: //字操作
                    SendStr += "0000";
                    goto case AddressWidth.AddressLayoutBit;
                case AddressWidth.AddressLayoutBit:  //位操作
                case AddressWidth.AddressLayoutByte: //字操作
                case AddressWidth.AddressLayoutInt32: //双字操作
                    if (RegArea.ParentRegArea.AddressWidth != AddressWidth.AddressLayoutHalfByte && RegArea.ParentRegArea.AddressWidth != AddressWidth.AddressLayoutInt16)
                        SendStr += "0000";
                    // The area name is padded with * to two characters, so D becomes D*.
                    SendStr += (RegArea.AreaName + "**").Substring(0, 2);
                    var TempRegAddr = RegRange.ParentRegRang.Min;
                    // Bit reads are widened to whole 16-bit words. For example, a start of 21 and
                    // a Max of 40 become start 16 and length ceil(25/16)*16=32.
                    if (RegArea.ParentRegArea.RegDataType == RegDataType.Bit && DataDirect == DataDirect.Read)
                    {
                        TempRegAddr -= TempRegAddr % 16;
                        DataLength = (int) (Math.Ceiling((RegRange.Max - TempRegAddr + 1) * 1.0 / 16) * 16);
                    }

                    // DEC and HEX use zero-padded formatting. OCT pads with six leading zeros and
                    // keeps the last six digits.
                    if (RegArea.ParentRegArea.AddressType == AddressType.DEC)
                        SendStr += TempRegAddr.ToString("D6"); //格式化为6位的十进制字符串
                    else if (RegArea.ParentRegArea.AddressType == AddressType.OCT)
                    {
                        string strReg = "000000" + MsgExtersion.IntToOct(TempRegAddr);
                        SendStr += strReg.Substring(strReg.Length - 6);
                    }
                    else if (RegArea.ParentRegArea.AddressType == AddressType.HEX)
                        SendStr += TempRegAddr.ToString("X6"); //直接格式化为6位的HEX字符串
                    SendStr += DataLength.ToString("X4"); //操作长度写入指令部分，16进制，字符串形式
                    if (DataDirect == DataDirect.Write)
                    {
                        if (WriteParams?.Count > 0)
                        {
                            // Each value takes a fixed number of hex characters chosen by the
                            // area's own data type: 2 for Byte, 8 for DoubleWord, 1 for Bit and 4
                            // for Word. A write with no values throws.
                            switch (RegArea.RegDataType)
                            {
                                case RegDataType.Byte:
                                    foreach (var Value in WriteParams)
                                        SendStr += (Value & 0xFF).ToString("X2");
                                    break;
                                case RegDataType.DoubleWord:
                                    foreach (var Value in WriteParams)
                                        SendStr += Value.ToString("X8");
                                    break;
                                case RegDataType.Bit:
                                    for (int i = 0; i < WriteParams?.Count; i++)
                                        SendStr += WriteParams[i].ToString("X1");
                                    break;
                                case RegDataType.Word:
                                    foreach (var Value in WriteParams)
                                        SendStr += (Value & 0xFFFF).ToString("X4");
                                    break;
                            }
                        }
                        else throw new Exception("写指令没有要写入的数据");
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Overwrites the four placeholder characters with the command text length in hex. A
            // typical read is 4+4+4+2+6+4=24 characters, which is written as 0018.
            Header = Header.Remove(14, 4);
            Header = Header.Insert(14, SendStr.Length.ToString("X4"));
            Header += SendStr;
            SendByte = System.Text.Encoding.ASCII.GetBytes(Header).ToList();

            return SendByte;
        }
    }
}
