/*
 * Carries a board check-in as nine tab-separated fields. The layout is PCBCHECKOUT's without
 * PanelStatus, so the remaining time is the last field. The constructor reads them by index, and
 * Encoding writes them in the same order through NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class PCBCHECNIN : HostInterfaceCommand
    {
        #region 构造函数
        public PCBCHECNIN()
        {

        }

        public PCBCHECNIN(string str)
        {
            // The whole trimmed text is split on tabs, so anything joined to the last field by a
            // carriage return ends up in it. For example, "30\rX" makes int.Parse throw
            // FormatException. Fields beyond the ninth are ignored.
            var vals = str.Trim().Split('\t');
            if (vals[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            this.SeqID = int.Parse(vals[1]);
            this.Time = NXTHelper.DateTimePares(vals[2]);
            this.LineName = vals[3];
            this.MachineName = vals[4];
            this.LaneNo = vals[5];
            this.ProgramName = vals[6];
            this.PanelID = vals[7];
            this.CriticalMslRemainingTime = int.Parse(vals[8]);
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
        #region 板的进入的 Lane 轨道的编号
        public string LaneNo { get; set; }
        #endregion
        #region 程序名
        public string ProgramName { get; set; }
        #endregion
        #region 板ID,一般情况下是板的SN号
        public string PanelID { get; set; }
        #endregion
        #region 关键料使用剩余时间
        public int CriticalMslRemainingTime { get; set; }
        #endregion

        public override List<byte> Encoding()
        {
            var values = new StringBuilder();
            // Time is written as yyyyMMddHHmmss, and the remaining time comes last with no
            // trailing tab.
            values.Append(string.Format("{0}\t{1}\t{2:yyyyMMddHHmmss}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}", CommandName,
                this.SeqID,
                this.Time,
                this.LineName,
                this.MachineName,
                this.LaneNo,
                this.ProgramName,
                this.PanelID,
                this.CriticalMslRemainingTime));
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }
    }
}
