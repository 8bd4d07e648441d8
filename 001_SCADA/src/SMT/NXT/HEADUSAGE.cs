/*
 * Models a head usage report with a header of sequence, time, line, machine and module, plus a
 * list of plain string rows. The string constructor matches CommandName and then fills only the
 * header from the first CR-delimited line. Encoding appends the row count to the header, joins
 * HEADUSAGEs with CRs and wraps the text with NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class HEADUSAGE : HostInterfaceCommand
    {
        /// <summary>
        /// Rows are stored as ready-made strings and written unchanged. The list stays empty after
        /// parsing.
        /// </summary>
        public List<string> HEADUSAGEs { get; set; } = new List<string>();
        public HEADUSAGE() { }
        public HEADUSAGE(string str)
        {

            var strArray = str.Trim().Split('\r')[0].Split('\t');
            if (strArray[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = Int32.Parse(strArray[1]);
            Time =NXTHelper.DateTimePares( strArray[2]);
            LineName = strArray[3];
            MachineName = strArray[4];
            ModuleNo = int.Parse(strArray[5]);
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
            // With three rows the header ends in 3 and a CR; with none it ends in 0 and a CR.
            str.Append($"{HEADUSAGEs.Count}\r");
            str.Append(string.Join("\r", HEADUSAGEs.Select(t => t.ToString())));
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }

    
}
