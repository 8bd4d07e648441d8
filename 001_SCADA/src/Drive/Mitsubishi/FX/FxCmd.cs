/*
 * Builds a Mitsubishi FX ASCII request frame. Encoding takes a bit or word base address from the
 * Fx tables, chosen by CPU type and area name, and adds the scaled register address. It writes the
 * command character and the address in the form the CPU family needs. Reads and writes add a byte
 * count, and writes add each value low byte first. The frame ends with ETX and a checksum, and the
 * result is cached in SendByte.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace SCADA.Drive.Mitsubishi.FX
{
    internal class FxCmd : BaseCmd
    {
        #region Properties

        internal FxCommandConst FxCommand { get; set; }

        internal FxType FxType { get; set; }

        internal FxAddressType FxAddressType { get; set; }

        internal bool IsENETModel { get; set; }

        internal int ByteCount { get; private set; }//字节数

        internal int DataBodyCount { get; private set; }//BODY数据总数

        private int RealFxAddress { get; set; }//实际地址

        private int FxShiftAddress { get; set; }//偏移地址

        #endregion



        #region Function

        public override List<byte> Encoding()
        {
            if (this.IsCoded && this.DataDirect == SCADA.DataDirect.Read)
            {
                return this.SendByte;
            }
            string strCommand = "";
            strCommand += ((char)ASCII.STX);//头部STX
            this.FxAddressType = (FxAddressType)Enum.Parse(typeof(FxAddressType), this.RegArea.AreaName);
            // Bit-area writes use the bit base table. Every read and every word-width write uses
            // the word table with a byte offset.
            if (this.DataDirect == DataDirect.Write && this.RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
            {
                FxShiftAddress = Fx.FxAddrBit[this.FxType][this.FxAddressType];
                int fx0OctAddr = this.Address;
                if (this.RegArea.AddressType == AddressType.OCT)
                {
                    try
                    {
                        // StrToOct rereads the digits of Address. Any failure is rethrown as an
                        // error saying the area's address must be octal.
                        fx0OctAddr = this.Address.ToString().StrToOct();
                    }
                    catch (Exception ex)
                    {
                        ex.Print();
                        throw new Exception(this.RegArea.AreaName + " 的地址必须是8进制的");
                    }

                }
                // CC addresses from 200 up are remapped onto the CT word base, offset by Address -
                // 200.
                if (this.FxAddressType == FxAddressType.CC && this.Address >= 200)
                {
                    fx0OctAddr = this.Address - 200;
                    RealFxAddress = Fx.FxAddrWord[this.FxType][FxAddressType.CT] + (fx0OctAddr >> 8) + (fx0OctAddr << 8);
                }
                else
                {
                    // The address is added with its two bytes swapped and masked to 16 bits. For
                    // example, 0x0012 with base 0x0500 gives 0x0500 + 0x0000 + 0x1200 = 0x1700.
                    RealFxAddress = (FxShiftAddress + (fx0OctAddr >> 8) + (fx0OctAddr << 8)) & 0xFFFF;
                }

            }
            else
            {
                FxShiftAddress = Fx.FxAddrWord[this.FxType][this.FxAddressType];
                // Address times the parent width's value must be a multiple of 8, and that product
                // over 8 is the byte offset. Address 10 with a width value of 16 adds 20.
                var len = this.Address * (int)this.RegArea.ParentRegArea.AddressWidth;
                if (len % 8 != 0)
                {
                    throw new System.Exception(this.RegArea.AreaName + "的地址必须为8或者8 的整倍数");
                }
                if (this.FxAddressType == FxAddressType.CC && this.Address >= 200)
                {
                    RealFxAddress = Fx.FxAddrWord[this.FxType][FxAddressType.CT] + (this.Address - 200) * (int)this.RegArea.ParentRegArea.AddressWidth / 8;
                }
                else
                {
                    RealFxAddress = FxShiftAddress + this.Address * (int)this.RegArea.ParentRegArea.AddressWidth / 8;
                }
            }
            // FX0N to FX2NC use the command character with four address digits. FX3U, FX3UC and
            // FX3G prefix "E" and use five digits, except for the two force commands, which keep
            // four. Any other type throws.
            switch (this.FxType)
            {
                case FxType.FX0N:
                case FxType.FX1S:
                case FxType.FX1N:
                case FxType.FX2N:
                case FxType.FX2NC:
                    strCommand += ((char)this.FxCommand).ToString() + RealFxAddress.ToString("X4");
                    break;
                case FxType.FX3U:
                case FxType.FX3UC:
                case FxType.FX3G:
                    if (this.FxCommand == FxCommandConst.FxCmdForceOn || this.FxCommand == FxCommandConst.FxCmdForceOff)
                    {
                        strCommand += "E" + ((char)this.FxCommand).ToString() + RealFxAddress.ToString("X4");
                    }
                    else
                    {
                        strCommand += "E" + ((char)this.FxCommand).ToString() + RealFxAddress.ToString("X5");
                    }
                    break;
                default:
                    throw new System.Exception("暂时不支持此CPU");
            }
            if (this.FxCommand == FxCommandConst.FxCmdRead || this.FxCommand == FxCommandConst.FxCmdWrite)
            {
                ByteCount = this.RegArea.ParentRegArea.AddressWidth.RequestBodyCount(this.DataLength);
                strCommand += ByteCount.ToString("X2");
                //写入模式,需要附加写入的数据
                if (this.FxCommand == FxCommandConst.FxCmdWrite)
                {
                    // Each value is written low byte first, with two hex digits per byte and four
                    // bytes in 32-bit areas. For example, 0x1234 is written "3412".
                    foreach (var item in WriteParams)
                    {
                        strCommand += (item & 0xFF).ToString("X2");
                        strCommand += ((item >> 8) & 0xFF).ToString("X2");
                        if (this.RegArea.AddressWidth == AddressWidth.AddressLayoutInt32)
                        {
                            strCommand += ((item >> 16) & 0xFF).ToString("X2");
                            strCommand += ((item >> 24) & 0xFF).ToString("X2");
                        }
                    }
                }
            }
            strCommand += ((char)ASCII.ETX);
            strCommand += (strCommand.CheckSum(1));
            this.SendByte = strCommand.ToByteList();
            if (this.IsENETModel)
            {
                // The checksum starts at index 1, so raising the first byte does not change it.
                this.SendByte[0] += 0x80;//ENET消息,将STX的标志位变化
            }
            return this.SendByte;
        }

        /// <summary>
        /// Returns only the command prefix. FX2N and FX2NC use the bare character. The FX3 family
        /// adds "E", plus a trailing "0" except for the force commands. Other types throw.
        /// </summary>
        internal string GetFxRealCmd(FxType FxCpuModel, FxCommandConst cmd)
        {
            switch (FxCpuModel)
            {
                case FxType.FX2N:
                case FxType.FX2NC:
                    return ((char)cmd).ToString();
                case FxType.FX3U:
                case FxType.FX3UC:
                case FxType.FX3G:
                    if (cmd == FxCommandConst.FxCmdForceOn || cmd == FxCommandConst.FxCmdForceOff)
                    {
                        return "E" + ((char)cmd).ToString();
                    }
                    else
                    {
                        return "E" + ((char)cmd).ToString() + "0";
                    }
                default:
                    throw new System.Exception("暂时不支持此CPU");
            }
        }

        #endregion
    }
}
