/*
 * Encodes a 1E batch read or write as hex text, with the same fields as the binary frame and each
 * byte written as two uppercase hex digits. The result is stored in SendByte so later reads of the
 * same command reuse it.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;


namespace SCADA.Drive.Mitsubishi.MC
{
    /// <summary>
    /// MC1E 指令
    /// </summary>
    internal class MC1EASCIICmd : MC1ECmd
    {
        public override List<byte> Encoding()
        {
            // Only read frames are reused once coded; write frames are rebuilt on every call so
            // the current WriteParams are encoded.
            if (this.IsCoded && this.DataDirect == DataDirect.Read)
            {
                return this.SendByte;
            }
            string cmdStr = "";
            if (this.DataDirect == DataDirect.Read) //批量读取命令
            {
                cmdStr += "01";
            }
            else   //批量写入命令
            {
                if (this.RegArea.RegDataType == RegDataType.Bit)
                {
                    cmdStr += "02";
                }
                else
                {
                    cmdStr += "03";
                }
            }
            cmdStr += "FF"; //监视定时器
            cmdStr += "000A";//指令的长度
            // The device code bytes are reversed and the address is written as eight hex digits,
            // so the text runs high byte first, while the binary frame sends the address and then
            // the code, low byte first.
            cmdStr += string.Join("", this.SoftCodeDic[this.RegArea.AreaName].Reverse().Select(t => t.ToString("X2")));//软元件类型编码								
            cmdStr += this.Address.ToString("X8");//软元件起始地址
            if (this.RegArea.RegDataType == RegDataType.Bit && this.DataDirect == DataDirect.Read)
            {
                // Bit reads count in 16-point words: DataLength 32 gives "02".
                cmdStr += string.Format("{0:X2}", this.DataLength / 16); //软元件个数
            }
            else
            {
                cmdStr += string.Format("{0:X2}", this.DataLength); //软元件个数
            }

            cmdStr += "00";
            if (this.DataDirect == DataDirect.Write)
            {
                if (this.RegArea.RegDataType == RegDataType.Bit)
                {
                    // Bit writes pack two points per byte with the first point in the high nibble;
                    // an odd count pads the last low nibble with 0, so {1,0,1} gives "10" then
                    // "10".
                    for (int i = 0; i < this.WriteParams.Count; i += 2)
                    {
                        if ((i + 2) > this.WriteParams.Count)
                        {
                            cmdStr += ((this.WriteParams[i] << 4) | 0x00).ToString("X2");

                        }
                        else
                        {
                            cmdStr += ((this.WriteParams[i] << 4) | this.WriteParams[i + 1]).ToString("X2");
                        }
                    }
                }
                else
                {
                    foreach (var item in this.WriteParams)
                    {
                        // Each value is cut to 16 bits, so -1 becomes "FFFF".
                        cmdStr += (item & 0xFFFF).ToString("X4");
                    }
                }
            }
            this.SendByte = System.Text.Encoding.ASCII.GetBytes(cmdStr).ToList();
            return this.SendByte;
        }
    }
}
