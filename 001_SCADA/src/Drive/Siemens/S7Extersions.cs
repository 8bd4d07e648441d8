/*
 * Holds helpers for S7 addressing and decoding. MsgDecoding turns a reply body into integers,
 * using fixed-size records for the T and C areas and the shared decoder for every other area. The
 * string extensions parse byte.bit addresses into S7BitReg and S7BitRegRange, whose positions are
 * counted in bits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SCADA.Attr;
using SCADA.Comm;

namespace SCADA.Drive.Siemens
{
    static class S7200Helper
    {
        public static List<int> MsgDecoding(BaseMessage message, List<byte> dataBody)
        {
            List<int> dataList = new List<int>();
            if (message.RegArea.AreaName=="T")
            {
                // Each T record is 5 bytes. Reversing it and reading 4 bytes keeps its last 4
                // bytes as a big-endian value on a little-endian host and drops the first byte;
                // for example, 00 00 00 01 2C gives 300. The body length must be a multiple of 5,
                // or the last partial record throws.
                for (int i = 0; i < dataBody.Count; i += 5)
                    dataList.Add(BitConverter.ToInt32(dataBody.Skip(i).Take(5).Reverse().ToArray(), 0));
            }
            else if(message.RegArea.AreaName == "C")
            {
                // C records are 3 bytes, read the same way into an unsigned 16-bit value from the
                // last two bytes; for example, 00 01 F4 gives 500.
                for (int i = 0; i < dataBody.Count; i += 3)
                    dataList.Add(BitConverter.ToUInt16(dataBody.Skip(i).Take(3).Reverse().ToArray(), 0));
            }
            else
            {
                // Areas other than T and C go to MsgExtersion.Decoding with the message's protocol
                // and area.
                dataList = MsgExtersion.Decoding(dataBody, message.Protocol, message.RegArea);
            }
            return dataList;
        }
    }
    class S7BitReg
    {
        public S7BitReg(int ByteAddr,int BitAddr)
        {
            this.ByteAddr = ByteAddr;
            this.BitAddr = BitAddr;
        }
        public int ByteAddr { get; set; }
        public int BitAddr { get; set; }
        /// <summary>
        /// Counts bits from byte 0, so 10.3 gives 10 * 8 + 3 = 83.
        /// </summary>
        public int StartAddress
        {
            get { return this.ByteAddr * 8 + BitAddr; }
        }
    }
    class S7BitRegRange
    {
        public S7BitReg StartReg { get; set; }
        public S7BitReg EndReg { get; set; }
        public int StartAddr
        {
            get { return StartReg.StartAddress; }
        }
        public int EndAddr
        {
            get { return EndReg.StartAddress; }
        }
     
        /// <summary>
        /// This is the difference of two bit positions, not an inclusive count: 0.1 to 1.2 gives 10
        /// - 1 = 9.
        /// </summary>
        public int RangeLength
        {
            get { return EndReg.StartAddress-StartReg.StartAddress; }
        }
        public S7BitRegRange(S7BitReg StartReg, S7BitReg EndReg)
        {
            this.StartReg = StartReg;
            this.EndReg = EndReg;
        }
    }
static   class S7Extersions
    {
        /// <summary>
        /// Uses the first digits.0-7 match anywhere in the name, so I12.5 gives byte 12, bit 5. A
        /// bit digit of 8 or 9 finds no match and throws. Match.Value is empty rather than null
        /// when nothing matches, so the length test decides.
        /// </summary>
        internal static S7BitReg S7BitRegParse(this string RegName)
        {
            string dataFormat = Regex.Match(RegName, "\\d{1,}\\.[0-7]").Value;
            if (dataFormat != null && dataFormat.Length > 0)
            {
                string byteAddress = Regex.Match(dataFormat, "^\\d{1,}").Value;
                string bitAddress = Regex.Match(dataFormat, "(?<=\\.)[0-7]").Value;
                return new S7BitReg( int.Parse(byteAddress), int.Parse(bitAddress));
            }
            else
                throw new Exception("位读取时寄存器地址设置不正确，请使用 I0.1类似的地址格式");
        }
        /// <summary>
        /// Start comes from the first match and end from the last. I0.1-I1.2 spans both, a single
        /// address gives start equal to end, and any middle matches are ignored.
        /// </summary>
        internal static S7BitRegRange S7BitRegRangeParse(this string RegName)
        {
            MatchCollection RegRange = Regex.Matches(RegName, "\\d{1,}\\.[0-7]");
            if (RegRange.Count>0)
            {
                S7BitReg startReg = RegRange[0].Value.S7BitRegParse();
                S7BitReg endReg = RegRange[RegRange.Count - 1].Value.S7BitRegParse();
                return new S7BitRegRange(startReg, endReg);
            }
            else
                throw new Exception("位读取时寄存器地址设置不正确，请使用 I0.1类似的地址格式");
        }
    }

}
