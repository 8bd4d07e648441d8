/*
 * Builds the binary 1E frame for a batch read or write: command byte, fixed header bytes,
 * four-byte start address, two-byte device code from SoftCodeDic, point count and, for writes, the
 * packed data. The encoded bytes are kept in SendByte and returned unchanged for later reads of
 * the same command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.Drive.Mitsubishi.MC
{
    /// <summary>
    /// MC1E 指令
    /// </summary>
    internal class MC1ECmd : BaseCmd
    {
        public override List<byte> Encoding()
        {
            if (this.IsCoded && this.DataDirect == DataDirect.Read)
            {
                return this.SendByte;
            }
            List<byte> cmd = new List<byte>();
            if(this.DataDirect==DataDirect.Read) //批量读取命令
            {
                cmd.Add(0x01);
            }
            else   //批量写入命令
            {
                if (this.RegArea.RegDataType== RegDataType.Bit)
                {
                    cmd.Add(0x02);
                }
                else
                {
                    cmd.Add(0x03);
                }
            }
            cmd.Add(0xFF); //监视定时器
            cmd.Add(0x0A);//指令的长度
            cmd.Add(0x00);
            // BitConverter follows the machine's byte order, giving low byte first on
            // little-endian hosts, so address 100 becomes 64 00 00 00.
            cmd.AddRange(BitConverter.GetBytes(this.Address));//软元件起始地址
            // An area name that is not in SoftCodeDic throws KeyNotFoundException.
            cmd.AddRange(this.SoftCodeDic[this.RegArea.AreaName]);//软元件类型编码
            if (this.RegArea.RegDataType == RegDataType.Bit&& this.DataDirect == DataDirect.Read)
            {
                // The count is cast to one byte; bit reads send DataLength/16 words, so 512 points
                // send 32.
                cmd.Add((byte)(this.DataLength / 16)); //软元件个数
            }
            else
            {
                cmd.Add((byte)this.DataLength); //软元件个数
            }
            
            cmd.Add(0x00);
            if (this.DataDirect == DataDirect.Write)
            {
                if (this.RegArea.RegDataType == RegDataType.Bit)
                {
                    // Two bit values go into each byte with the first in the high nibble; an odd
                    // final value gets a zero low nibble, so {1,1,0} gives 0x11 and 0x00.
                    for (int i = 0; i < this.WriteParams.Count; i += 2)
                    {
                        if ((i + 2) > this.WriteParams.Count)
                        {
                            cmd.Add((byte)((this.WriteParams[i] << 4) | 0x00));

                        }
                        else
                        {
                            cmd.Add((byte)((this.WriteParams[i] << 4) | this.WriteParams[i + 1]));
                        }
                    }
                }
                else
                {
                    foreach (var item in this.WriteParams)
                    {
                        // Keeps the first two bytes of each int, which are the low 16 bits on
                        // little-endian hosts.
                        cmd.AddRange(BitConverter.GetBytes(item).Take(2));
                    }
                }
            }
            this.SendByte = cmd;
            return this.SendByte;
        }

        /// <summary>
        /// Two-byte device codes keyed by RegArea.AreaName; TC and CC are separate entries from T
        /// and C.
        /// </summary>
        protected readonly Dictionary<string, byte[]> SoftCodeDic = new Dictionary<string, byte[]>
        {
            {"D", new byte[] { 0x20, 0x44 } },
            {"R", new byte[] { 0x20, 0x52 } },
            {"TC", new byte[]{ 0x4E, 0x54 } },
            {"T", new byte[]{ 0x53, 0x54 } },
            {"CC", new byte[]{ 0x4E, 0x43 } },
            {"C", new byte[]{ 0x53, 0x43 } },
            {"X", new byte[]{ 0x20, 0x58 } },
            {"Y", new byte[]{ 0x20, 0x59 } },
            {"M", new byte[]{ 0x20, 0x4D } },
            {"S", new byte[]{ 0x20, 0x53 } }
        };
    }
}
