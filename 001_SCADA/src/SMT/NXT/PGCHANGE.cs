/*
 * Carries a program change as eight tab-separated fields: name, sequence, time, line, machine,
 * module, lane and program. The constructor reads them by index, and Encoding writes them in the
 * same order through NXTHelper.CommandWarp, so a change to one list must be mirrored in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class PGCHANGE : HostInterfaceCommand
    {
        #region 构造函数
        public PGCHANGE()
        {
        }

        public PGCHANGE(string str)
        {
            // Splits the whole trimmed text on tabs without cutting at a carriage return. A short
            // line throws IndexOutOfRangeException, and non-integer SeqID or ModuleNo throws
            // FormatException.
            var data = str.Trim().Split('\t');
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
            this.LaneNo = data[6];
            this.ProgramName = data[7];
        }
        #endregion
        #region 时间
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
        #region 板的进入的 Lane 轨道的编号
        public string LaneNo { get; set; }
        #endregion
        #region 程序名
        public string ProgramName { get; set; }
        #endregion

        public override List<byte> Encoding()
        {
            var values = new StringBuilder();
            // Time goes out as yyyyMMddHHmmss. ModuleNo sits before LaneNo, matching constructor
            // indexes five and six.
            values.Append(string.Format("{0}\t{1}\t{2:yyyyMMddHHmmss}\t{3}\t{4}\t{5}\t{6}\t{7}", CommandName,
                this.SeqID,
                this.Time,
                this.LineName,
                this.MachineName,
                this.ModuleNo,
                this.LaneNo,
                this.ProgramName));
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }
    }
}
