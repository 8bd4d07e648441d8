/*
 * Carries feeder usage counts for one machine module: a header line with sequence, time, line,
 * machine and module, and one FeederUsageInfo per following line. The string constructor checks
 * CommandName, parses the header by tab position and maps each later CR-delimited line through
 * NXTHelper.ToInfo. Encoding reverses this: it puts the row count at the end of the header line
 * and joins the rows with CRs before calling NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class FEEDERUSAGE : HostInterfaceCommand
    {   
        /// <summary>
        /// Initialized empty. If the command name does not match, the constructor returns before
        /// replacing this list, so it stays empty.
        /// </summary>
        public List<FeederUsageInfo> FeederUsageInfos { get; set; }=new List<FeederUsageInfo>();
        public FEEDERUSAGE() { }
        public FEEDERUSAGE(string str)
        {

            // The header needs six fields, indices 0 to 5. SeqID and ModuleNo must be integers or
            // int.Parse throws FormatException.
            var strArray = str.Trim().Split('\r')[0].Split('\t');
            if (strArray[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = Int32.Parse(strArray[1]);
            Time =NXTHelper.DateTimePares(strArray[2]);
            LineName = strArray[3];
            MachineName = strArray[4];
            ModuleNo =int.Parse(strArray[5]);
            // The input is trimmed and split again so that every line after the header becomes a
            // row. A count field on the header line sits past index 5 and is not read.
            FeederUsageInfos = str.Trim().Split('\r').Skip(1).Select(NXTHelper.ToInfo<FeederUsageInfo>).ToList();
        }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime Time { get; set; }
        public string LineName { get; set; }
        /// <summary>
        /// 机器名
        /// </summary>
        public string MachineName { get; set; }
        public int ModuleNo { get; set; }
        public override List<byte> Encoding()
        {
            var str = new StringBuilder();
            str.Append($"{CommandName}\t{SeqID}\t{Time:yyyyMMddHHmmss}\t{LineName}\t{MachineName}\t{ModuleNo}\t");
            str.Append($"{FeederUsageInfos.Count}\r");
            str.Append(string.Join("\r", FeederUsageInfos.Select(t=>t.ToString())));
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }

    /// <summary>
    /// 飞达使用情况
    /// </summary>
    public class FeederUsageInfo
    {
        public string StageNo { get; set; }
        public string SlotNo { get; set; }
        public string FeederID { get; set; }
        public int PickupCount { get; set; }
        public int ErrorParts { get; set; }
        public int RejectParts { get; set; }
        public int DislodgedParts { get; set; }
        public int NoPickup { get; set; }

        public override string ToString()
        {
            // Columns are StageNo, SlotNo and FeederID, followed by the five counters, matching
            // the row layout that Encoding joins.
            return $"{StageNo}\t{SlotNo}\t{FeederID}\t{PickupCount}\t{ErrorParts}\t{RejectParts}\t{DislodgedParts}\t{NoPickup}";
        }
    }
}
