/*
 * Holds one automatic program-change command as typed fields and converts between those fields and
 * tab-separated text. The string constructor reads only the first CR-delimited line, checks its
 * first field against CommandName and fills the remaining fields by position. Encoding writes the
 * same fields back in the same order and hands the text to NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class AUTOPGCHANGE : HostInterfaceCommand
    {
        public AUTOPGCHANGE() { }
        public AUTOPGCHANGE(string str)
        {
            // Trim drops surrounding whitespace, then only the text before the first carriage
            // return is split on tabs. Fewer than ten fields throws IndexOutOfRangeException, and
            // a non-numeric SeqID, ModuleNo or ResponseTime makes int.Parse throw FormatException.
            var strArray = str.Trim().Split('\r')[0].Split('\t');
            // On a name mismatch the error is logged and every property set below keeps its
            // default value.
            if (strArray[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = Int32.Parse(strArray[1]);
            Time = NXTHelper.DateTimePares(strArray[2]);
            LineName = strArray[3];
            MachineName = strArray[4];
            ModuleNo = int.Parse(strArray[5]);
            LaneNo = strArray[6];
            MachineComServerName = strArray[7];
            ProgramName = strArray[8];
            ResponseTime = int.Parse(strArray[9]);
           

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
        public string LaneNo { get; set; }
        public string MachineComServerName { get; set; }
        public string ProgramName { get; set; }
        public int ResponseTime { get; set; }

        public override List<byte> Encoding()
        {
            var str = new StringBuilder();
            // Time is written as 14 digits, from year through second, and the field list ends with
            // a tab after ResponseTime. The wrapped bytes are stored in SendByte and also
            // returned.
            str.Append($"{CommandName}\t{SeqID}\t{Time:yyyyMMddHHmmss}\t{LineName}\t{MachineName}\t{ModuleNo}\t{LaneNo}\t{MachineComServerName}\t{ProgramName}\t{ResponseTime}\t");
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }
}
