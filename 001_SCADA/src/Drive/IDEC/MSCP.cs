/*
 * Provides the serial variant of the IDEC protocol, which inherits all reading and writing from
 * MSCPTCP and differs only in its default comm settings. It also defines MSCPCmd, the ASCII frame
 * builder that both variants use. A frame holds ENQ, a two-hex-digit station, a fixed 0, the
 * read/write character, the area character and a four-digit address. The length or write data
 * follows, then an XOR checksum and CR. The encoded bytes are cached in SendByte.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.IO.Ports;
using SCADA.Attr;

namespace SCADA.Drive.IDEC
{
    /// <summary>
    /// IDEC CPU 协议
    /// </summary>
    [Company("和泉(IDEC)")]
    [DisplayName("IDEC CPU(串口)")]
    [Description("支持 IDEC 公司 Smart系列PLC")]
    [DefaultCommWay(typeof(SCADA.Comm.SerialComm), PortName = "COM1", BaudRate = 9600, DataBits = 7, Parity = Parity.Even, StopBits = StopBits.One)]
    public class MSCP : MSCPTCP
    {
        public MSCP(SCADA.Comm.IComm commWay, int address) : base(commWay, address)
        {
        }
    }

    class MSCPCmd : BaseCmd
    {
        public override List<byte> Encoding()
        {
            // A read that was already encoded returns its cached bytes, while writes are rebuilt
            // on every call.
            if (IsCoded && DataDirect == DataDirect.Read)
                return SendByte;

            string sendStr = "";

            #region 发送字符串

            //帧起始(ENQ)
            sendStr += "\x05";

            //站编号(两个字节的ASCII)
            sendStr += this.DeviceAddress.ToString("X2");

            //命令[BE]
            sendStr += "0";

            //命令[R/W]
            sendStr += ((char)DataDirect).ToString();

            // Bit reads use the upper-case form of the area character, and all other requests use
            // it unchanged. After it, a MixOct address arrives as a linear bit index and is turned
            // back into octal-style digits: index 21 becomes 25 and is sent as "0025". Other
            // addresses are padded to four decimal digits.
            if (DataDirect == DataDirect.Read && RegArea.AddressWidth == AddressWidth.AddressLayoutBit)
                sendStr += ((char)(IDECAddressType)Enum.Parse(typeof(IDECAddressType), RegArea.AreaName)).ToString().ToUpper();
            else
                sendStr += ((char)(IDECAddressType)Enum.Parse(typeof(IDECAddressType), RegArea.AreaName)).ToString();

            //起始地址
            if (this.RegArea.AddressType == AddressType.MixOct)
                sendStr += int.Parse(GetMixOctAddressStr(Address)).ToString("D4");
            else
                sendStr += Address.ToString("D4");

            // Reads and word writes carry a hex count of twice DataLength, so 3 becomes "06". Word
            // writes then add four hex digits for the low 16 bits of each value.
            if (DataDirect == DataDirect.Read || (DataDirect == DataDirect.Write && RegArea.RegDataType == RegDataType.Word))
            {
                //字长
                sendStr += (DataLength * 2).ToString("X2");

                //写入值
                if (DataDirect == DataDirect.Write)
                    WriteParams.ForEach(t =>
                    {
                        sendStr += (t & 0xFFFF).ToString("X4");
                    });
            }
            else
            {
                // A bit write carries only WriteParams[0], as one hex digit; any further values
                // are not sent.
                sendStr += WriteParams[0].ToString("X1");
            }

            //XOR校验
            sendStr += sendStr.CheckXOR(0, int.MaxValue);

            //结束码(CR)
            sendStr += "\r";

            #endregion

            // The frame is stored so that the IsCoded shortcut at the top can return it for a
            // repeated read.
            SendByte = sendStr.ToByteList();

            return SendByte;
        }


        #region 使用方法

        /// <summary>
        /// 根据输入地址，转换成真实地址
        /// </summary>
        /// <param name="Address"></param>
        /// <returns></returns>
        private int GetMixOctAddress(int Address)
        {
            var hex = Address.ToString("D3");

            return (int.Parse(hex.Substring(0, hex.Length - 1)) * 8 + int.Parse(hex.Substring(hex.Length - 1)));
        }

        private string GetMixOctAddressStr(int address)
        {
            // Turns a linear bit index back into octal-style notation, the quotient by 8 followed
            // by the remainder: 21 becomes 25 and 16 becomes 20.
            return Math.Floor(address * 1.00 / 8).ToString() + (address % 8).ToString("D1");
        }
        #endregion
    }
}
