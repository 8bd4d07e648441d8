/*
 * Handles a multi-line nozzle usage report. The first line holds the header fields, and each later
 * line holds one NozzleUsageInfo record of thirteen tab-separated values. The string constructor
 * splits the text at carriage returns, fills the header through Fill and turns each later line
 * into a record through NXTHelper.ToInfo. Encoding reverses this: it writes the header, a record
 * count and then the records, each separated by a carriage return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class NOZZLEUSAGE : HostInterfaceCommand
    {
        #region 吸嘴使用情况信息
        /// <summary>
        /// Starts as an empty list, so Encoding can read Count and join the records without a null
        /// check when the parameterless constructor is used.
        /// </summary>
        public List<NozzleUsageInfo> NozzleUsageInfos { get; set; } = new List<NozzleUsageInfo>();
        #endregion

        #region 构造函数
        public NOZZLEUSAGE()
        {
        }

        public NOZZLEUSAGE(string str)
        {
            // Unlike the single-line commands, every line is kept: element 0 is the header and the
            // rest are records. Trim first removes trailing carriage returns, so a trailing line
            // break does not yield an empty record.
            var data = str.Trim().Split('\r');
            // Fill receives the header line and the property names in field order. The record
            // count that Encoding writes after ModuleNo is not among these names, so the number of
            // records comes from the number of lines instead.
            this.Fill(data[0], nameof(CommandName), nameof(SeqID), nameof(Time), nameof(LineName), nameof(MachineName), nameof(ModuleNo));
            this.NozzleUsageInfos = data.Skip(1).Select(NXTHelper.ToInfo<NozzleUsageInfo>).ToList();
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

        public override List<byte> Encoding()
        {
            var values = new StringBuilder();
            // The trailing tab makes the record count that follows the seventh field of the header
            // line.
            values.Append(string.Format("{0}\t{1}\t{2:yyyyMMddHHmmss}\t{3}\t{4}\t{5}\t", CommandName,
                this.SeqID,
                this.Time,
                this.LineName,
                this.MachineName,
                this.ModuleNo));
            // With two records the text reads "...ModuleNo\t2\r<record 1>\r<record 2>"; with none
            // it ends in "\t0\r" and nothing after.
            values.Append(string.Format("{0}\r", NozzleUsageInfos.Count));
            values.Append(string.Join("\r", NozzleUsageInfos.Select(t => t.ToString())));
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }
    }

    public class NozzleUsageInfo
    {
        #region 吸嘴编号
        public string NozzleNo { get; set; }
        #endregion

        #region 吸嘴座位置号
        public string NozzlePitNo { get; set; }
        #endregion

        #region 吸嘴ID
        public string NozzleID { get; set; }
        #endregion

        #region 吸嘴名
        public string NozzleName { get; set; }
        #endregion

        #region 吸嘴状态ID
        public string NozzleSTID { get; set; }
        #endregion

        #region 吸嘴状态名
        public string NozzleSTName { get; set; }
        #endregion

        #region 吸取数 
        public int PickupCount { get; set; }
        #endregion
        #region 异常吸嘴数
        public int ErrorNozzle { get; set; }
        #endregion
        #region 异常弃置数
        public int ErrorReject { get; set; }
        #endregion
        #region 弃置吸嘴数
        public int RejectNozzle { get; set; }
        #endregion
        #region 飞脱弃置数
        public int DislodgeNozzle { get; set; }
        #endregion
        #region 再识别数
        public int Rescancount { get; set; }
        #endregion
        #region 未吸取数
        public int NoPickup { get; set; }

        /// <summary>
        /// Writes the thirteen properties tab-separated in declaration order. These are the record
        /// lines that the NOZZLEUSAGE string constructor later passes to NXTHelper.ToInfo, so their
        /// order must match.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}", NozzleNo, NozzlePitNo, NozzleID, NozzleName, NozzleSTID, NozzleSTName, PickupCount, ErrorNozzle, ErrorReject, RejectNozzle, DislodgeNozzle, Rescancount, NoPickup);
        }
        #endregion
    }
}
