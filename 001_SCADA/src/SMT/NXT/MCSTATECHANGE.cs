/*
 * Carries a machine state change as one tab-separated line of eight fields: name, sequence, time,
 * line, machine, module, previous state and current state. The constructor reads them by index
 * from the first line, and Encoding writes them in the same order, so both field lists must change
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class MCSTATECHANGE : HostInterfaceCommand
    {
        #region 构造函数
        public MCSTATECHANGE()
        {
        }

        public MCSTATECHANGE(string str)
        {
            // Text after the first carriage return is ignored. A line with fewer than eight fields
            // throws IndexOutOfRangeException partway through, after the earlier properties are
            // already set.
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
            // Both states are kept as raw text with no check or mapping, and Encoding writes them
            // back unchanged.
            this.PreviousStatus = data[6];
            this.CurrentStatus = data[7];
        }

        #endregion

        #region 日期和时间
        public DateTime Time { get; set; }
        #endregion

        #region 队名 LineName
        public string LineName { get; set; }
        #endregion

        #region 设备名 MachineName
        public string MachineName { get; set; }
        #endregion

        #region 模组号 ModuleNo
        public int ModuleNo { get; set; }
        #endregion

        #region 机器先前的状态 PreviousStatus
        public string PreviousStatus { get; set; }
        #endregion

        #region 机器的目前状态 CurrentStatus
        public string CurrentStatus { get; set; }
        #endregion

        public override List<byte> Encoding()
        {
            var values = new StringBuilder();
            // Time is written back in the fourteen-digit yyyyMMddHHmmss form, and ModuleNo is
            // written as plain decimal digits.
            values.Append(string.Format("{0}\t{1}\t{2:yyyyMMddHHmmss}\t{3}\t{4}\t{5}\t{6}\t{7}", CommandName,
                this.SeqID,
                this.Time,
                this.LineName,
                this.MachineName,
                this.ModuleNo,
                this.PreviousStatus,
                this.CurrentStatus));
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }
    }
}
