/*
 * Carries an alarm-on report as one tab-separated line of eight fields. The string constructor
 * parses them by index into typed properties, and Encoding writes them back in the same order and
 * wraps the text through NXTHelper.CommandWarp. A field added on one side must therefore be added
 * at the same position on the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class MCALARMON : HostInterfaceCommand
    {
        #region 构造函数
        public MCALARMON()
        {
        }

        public MCALARMON(string str)
        {
            // Only the first line counts. Index 0 always exists after Split, so the name check
            // itself cannot fail on a short line, but later indexes can throw
            // IndexOutOfRangeException.
            var data = str.Trim().Split('\r')[0].Split('\t');
            if (data[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            this.SeqID = int.Parse(data[1]);
            this.Time = NXTHelper.DateTimePares(data[2]);
            this.LineName = data[3];
            this.MachineName = data[4];
            this.ModuleNo = int.Parse(data[5]);
            // Error codes travel as hex text. Encoding pads them to eight upper-case hex digits,
            // so 26 becomes "0000001A", and HexToInt reads that text back here before the cast to
            // uint.
            this.ErrorCode = (uint)data[6].HexToInt();
            this.SubErrorCode = (uint)data[7].HexToInt();
        }
        #endregion

        #region 日期时间
        public DateTime Time { get; set; }
        #endregion

        #region 队名
        public string LineName { get; set; }
        #endregion

        #region 设备名
        public string MachineName { get; set; }
        #endregion

        #region 模组号
        public int ModuleNo { get; set; }
        #endregion

        #region 报警编码
        public uint ErrorCode { get; set; }
        #endregion

        #region 报警子编码
        public uint SubErrorCode { get; set; }
        #endregion


        public override List<byte> Encoding()
        {
            var values = new StringBuilder();
            // Time is written as fourteen digits in yyyyMMddHHmmss order. After a name mismatch
            // Time stays DateTime.MinValue, which formats as 00010101000000.
            values.Append(string.Format("{0}\t{1}\t{2:yyyyMMddHHmmss}\t{3}\t{4}\t{5}\t{6:X8}\t{7:X8}", CommandName,
                this.SeqID,
                this.Time,
                this.LineName,
                this.MachineName,
                this.ModuleNo,
                this.ErrorCode,
                this.SubErrorCode));
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }
    }
}
