/*
 * Builds the ASCII request frame for one FBs read or write. The frame holds a start byte, a
 * two-digit station, a two-digit command, a hex point count, the area letter, a zero-padded start
 * address and any write data. A checksum over everything before it follows, and an ETX terminator
 * ends the frame. The encoded bytes are kept in SendByte.
 */
using System.Collections.Generic;

namespace SCADA.Drive.FBs
{
    internal class FatekCmd : BaseCmd
    {
        public override List<byte> Encoding()
        {
            // A read that was already encoded returns its cached bytes, while writes are rebuilt
            // on every call.
            if (IsCoded && DataDirect == DataDirect.Read)
                return SendByte;

            var sendStr = "";
            sendStr += "\x02"; // 0
            sendStr += DeviceAddress.ToString("D2"); // 1--2

            if (DataDirect == DataDirect.Read)
            {
                if (this.RegArea.RegDataType == RegDataType.Bit)
                    sendStr += 44.ToString("D2");  // 3--4 读位变量状态
                else
                    sendStr += 46.ToString("D2");  // 3--4 读字变量状态
            }
            else
            {
                if (this.RegArea.RegDataType == RegDataType.Bit)
                    sendStr += 45.ToString("D2");  // 3--4写位变量状态
                else
                    sendStr += 47.ToString("D2");  // 3--4 写字变量状态
            }

            // 永宏读的个数以位为单位，即使位变量一次最多读16个，实际返回数值是所有16位的值，类似先对起始地址进行16倍数修正，然后读取整个块数据
            sendStr += DataLength.ToString("X2");  //5--6 读取个数

            sendStr += this.RegArea.AreaName; //7

            // R addresses take five digits and all other areas take four. For example, station 1
            // reading 2 words from R100 yields STX, "01", "46", "02", "R", "00100", then the
            // checksum and ETX.
            if (RegArea.AreaName == nameof(FBsAddressType.R))
                sendStr += Address.ToString("D5"); //8--12 起始地址
            else
                sendStr += Address.ToString("D4"); //8--11 起始地址

            // 写数据
            if (DataDirect == DataDirect.Write)
            {
                // Each bit value is sent as one character: 1 for any nonzero value and 0
                // otherwise. Each word value is sent as four hex digits of its low 16 bits, so -1
                // becomes FFFF.
                WriteParams.ForEach(t =>
                {
                    if (RegArea.RegDataType == RegDataType.Bit)
                    {
                        if (t != 0)
                            sendStr += "1";
                        else
                            sendStr += "0";
                    }
                    else
                        sendStr += (t & 0xFFFF).ToString("X4");
                });
            }

            //计算检验和
            sendStr += ScadaExtersion.CheckSum(sendStr, 0, int.MaxValue);

            //结束码(ETX)
            sendStr += "\x03";

            // The frame is stored so that the IsCoded shortcut at the top can return it for a
            // repeated read.
            SendByte = sendStr.ToByteList();

            return SendByte;
        }


    }
}
