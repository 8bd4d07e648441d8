/*
 * Defines three board check-out messages, each paired with a class describing per-feeder part
 * records. Each command class reads the same ten tab-separated header fields by index and writes
 * them back in the same order through NXTHelper.CommandWarp. The three differ only in the item
 * type of their UsedComponents list. UsedComponent carries separate pickup counters,
 * UsedComponentII replaces them with one pickup status plus sequence, module, block and reference,
 * and UsedComponentIII adds vendor, lot, date code and class on top of that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    /// <summary>
    /// The first-level check-out message, whose items keep pickup results as separate counters.
    /// </summary>
    public class PCBCHECKOUT : HostInterfaceCommand
    {
        #region  使用的所有供料单元内物料信息(用于供料方式判断)
        /// <summary>
        /// Initialised to an empty list, so the object can be used without a null check.
        /// </summary>
        public List<UsedComponent> UsedComponents { get; set; } = new List<UsedComponent>();
        #endregion
        #region 构造函数
        public PCBCHECKOUT()
        {

        }
        /// <summary>
        /// Reads name, sequence, time, line, machine, lane, program, panel ID, remaining time and
        /// panel status, in that order.
        /// </summary>
        public PCBCHECKOUT(string str)
        {
            // The whole trimmed text is split on tabs with no cut at a carriage return, so an
            // inner line break stays inside a field. With fewer than ten fields
            // IndexOutOfRangeException is thrown after the earlier properties are already set.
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
            // Must be integer text: an empty field or a value like "12.5" makes int.Parse throw
            // FormatException.
            this.CriticalMslRemainingTime = int.Parse(vals[8]);
            this.PanelStatus = vals[9];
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
        #region 板状态
        public string PanelStatus { get; set; }
        #endregion

        public override List<byte> Encoding()
        {
            var values = new StringBuilder();
            // Fields are written in the constructor's index order, with Time as yyyyMMddHHmmss and
            // the remaining time as plain decimal digits.
            values.Append(string.Format("{0}\t{1}\t{2:yyyyMMddHHmmss}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}", CommandName,
                this.SeqID,
                this.Time,
                this.LineName,
                this.MachineName,
                this.LaneNo,
                this.ProgramName,
                this.PanelID,
                this.CriticalMslRemainingTime,
                this.PanelStatus));
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }


    }
    /// <summary>
    /// One feeder's record at the first level. Pickup outcomes are held as five separate counts:
    /// picked, error, rejected, dislodged and not picked.
    /// </summary>
    public class UsedComponent
    {
        #region **载具号
        public string StageNo { get; set; }
        #endregion
        #region **载具槽号
        public string SlotNo { get; set; }
        #endregion
        #region **物料编码
        public string PartNo { get; set; }
        #endregion
        #region **收料盘号
        public string ReelID { get; set; }
        #endregion
        #region **飞达号
        public string FeederID { get; set; }
        #endregion
        #region **吸料数
        public int PickupCount { get; set; }
        #endregion
        #region **异常吸料数
        public int ErrorParts { get; set; }
        #endregion
        #region **异常丢料数
        public int RejectParts { get; set; }
        #endregion
        #region **飞脱丢物料数
        public int DislodgedParts { get; set; }
        #endregion
        #region **未吸取数
        public int NoPickup { get; set; }
        #endregion
    }

    /// <summary>
    /// Second-level check-out message. Its header parsing and encoding are identical to PCBCHECKOUT
    /// field for field; only the item type UsedComponentII differs.
    /// </summary>
    public class PCBCHECKOUTII : HostInterfaceCommand
    {
        #region  使用的所有供料单元内物料信息(用于供料方式判断)
        public List<UsedComponentII> UsedComponents { get; set; } = new List<UsedComponentII>();
        #endregion
        #region 构造函数
        public PCBCHECKOUTII()
        {

        }
        public PCBCHECKOUTII(string str)
        {
            // Same tab split and index order as PCBCHECKOUT: ten fields are required, and an inner
            // carriage return stays inside a field.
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
            this.PanelStatus = vals[9];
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
        #region 板状态
        public string PanelStatus { get; set; }
        #endregion
        public override List<byte> Encoding()
        {
            var values = new StringBuilder();
            values.Append(string.Format("{0}\t{1}\t{2:yyyyMMddHHmmss}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}", CommandName,
                this.SeqID,
                this.Time,
                this.LineName,
                this.MachineName,
                this.LaneNo,
                this.ProgramName,
                this.PanelID,
                this.CriticalMslRemainingTime,
                this.PanelStatus));
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }
    }
    /// <summary>
    /// Per-record item for the second level. Instead of counters it stores one PickupStatus value
    /// and identifies the record by SequenceNo and a module code. ModuleNo is text here, while the
    /// command classes in these files store ModuleNo as int.
    /// </summary>
    public class UsedComponentII
    {
        #region *顺序号
        public string SequenceNo { get; set; }
        #endregion
        #region *模组编码(模组组号)
        public string ModuleNo { get; set; }
        #endregion
        #region **载具号
        public string StageNo { get; set; }
        #endregion
        #region **载具槽号
        public string SlotNo { get; set; }
        #endregion
        #region **物料编码
        public string PartNo { get; set; }
        #endregion
        #region **收料盘号
        public string ReelID { get; set; }
        #endregion
        #region **飞达号
        public string FeederID { get; set; }
        #endregion
        #region **吸取状态枚举(吸料+异常吸料+丢料+异常丢料+飞脱丢+未吸取 状态)
        /// <summary>
        /// A single integer standing for one of the pickup outcomes that UsedComponent counts
        /// separately.
        /// </summary>
        public int PickupStatus { get; set; }
        #endregion
        #region **Block号
        public int BlickNo { get; set; }
        #endregion
        #region **Reference
        public int Reference { get; set; }
        #endregion
    }
    /// <summary>
    /// Third-level check-out message. It uses the same ten-field header handling as the other two
    /// levels, with UsedComponentIII items.
    /// </summary>
    public class PCBCHECKOUTIII : HostInterfaceCommand
    {
        #region  使用的所有供料单元内物料信息(用于供料方式判断)
        public List<UsedComponentIII> UsedComponents { get; set; } = new List<UsedComponentIII>();
        #endregion
        #region 构造函数
        public PCBCHECKOUTIII()
        {

        }
        public PCBCHECKOUTIII(string str)
        {
            // Same parsing rules as the other levels: tab split of the whole trimmed text, ten
            // fields read by index, and int.Parse for the remaining time.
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
            this.PanelStatus = vals[9];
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
        #region 板的进入的Lane轨道的编号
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
        #region 板状态
        public string PanelStatus { get; set; }
        #endregion
        public override List<byte> Encoding()
        {
            var values = new StringBuilder();
            values.Append(string.Format("{0}\t{1}\t{2:yyyyMMddHHmmss}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}", CommandName,
                this.SeqID,
                this.Time,
                this.LineName,
                this.MachineName,
                this.LaneNo,
                this.ProgramName,
                this.PanelID,
                this.CriticalMslRemainingTime,
                this.PanelStatus));
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }
    }
    /// <summary>
    /// Extends the UsedComponentII fields with Vendor, LotNo, DateCode and Lightingclass. The block
    /// number is named BlockNo here but BlickNo in UsedComponentII, so code that copies between the
    /// two must map that property by hand.
    /// </summary>
    public class UsedComponentIII
    {
        #region *顺序号
        public string SequenceNo { get; set; }
        #endregion
        #region *模组编码(模组组号)
        public string ModuleNo { get; set; }
        #endregion
        #region **载具号
        public string StageNo { get; set; }
        #endregion
        #region **载具槽号
        public string SlotNo { get; set; }
        #endregion
        #region **物料编码
        public string PartNo { get; set; }
        #endregion
        #region **收料盘号
        public string ReelID { get; set; }
        #endregion
        #region **飞达号
        public string FeederID { get; set; }
        #endregion
        #region **吸取状态枚举(吸料+异常吸料+丢料+异常丢料+飞脱丢+未吸取 状态)
        public int PickupStatus { get; set; }
        #endregion
        #region **Block号
        public int BlockNo { get; set; }
        #endregion
        #region **Reference
        public int Reference { get; set; }
        #endregion
        #region *供应商
        public string Vendor { get; set; }
        #endregion
        #region *批次号
        public string LotNo { get; set; }
        #endregion
        #region *生产日期
        /// <summary>
        /// Held as text; no date parsing is applied.
        /// </summary>
        public string DateCode { get; set; }
        #endregion
        #region *等级
        public string Lightingclass { get; set; }
        #endregion
    }
}
