/*
 * Production-completed report from the machine. The string constructor reads twelve tab fields by
 * position, including a 14-digit time and two block counts. Encoding writes them back in that
 * order, and NXTHostInteface copies its shared fields into PRODCOMPLETED_ACK.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SCADA.SMT.NXT
{
    ///<summary>
    ///生产完了报告
    ///</summary>
    public class PRODCOMPLETED : HostInterfaceCommand
    {
        public PRODCOMPLETED()
        {
        }

        public PRODCOMPLETED(string str)
        {
            var strs = str.Trim().Split('\t');
            // On a name mismatch only a trace is written, and every property keeps its default.
            if (strs[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = int.Parse(strs[1]);
            // The time must be exactly 14 digits as yyyyMMddHHmmss, or construction throws.
            Time = strs[2].DateTimePares();
            LineName = strs[3];
            MachineName = strs[4];
            // ModuleNo is a string here and in PRODCOMPLETED_ACK, so its text needs no numeric
            // form and copies straight into the reply.
            ModuleNo = strs[5];
            LaneNo = strs[6];
            ProductMode = strs[7];
            ProgramName = strs[8];
            PanelNo = strs[9];
            // Both counts go through int.Parse, so they must be numeric, and the frame needs at
            // least twelve fields.
            BlockCount = int.Parse(strs[10]);
            BlockSkipCount = int.Parse(strs[11]); 
            
        }

        public DateTime Time { get; set; }

        public string LineName { get; set; }

        public string MachineName { get; set; }

        public string ModuleNo { get; set; }

        public string LaneNo { get; set; }

        public string ProductMode { get; set; }

        public string ProgramName { get; set; }

        public string PanelNo { get; set; }

        public int BlockCount { get; set; }

        public int BlockSkipCount { get; set; }


        public override List<byte> Encoding()
        {
            StringBuilder sb = new StringBuilder();
            // Time is formatted with the same 14-digit pattern the constructor parses, so a round
            // trip keeps the value to the second.
            sb.Append($"{CommandName}\t{SeqID}\t{Time:yyyyMMddHHmmss}\t{LineName}\t{MachineName}\t{ModuleNo}\t{LaneNo}\t{ProductMode}\t{ProgramName}\t{PanelNo}\t{BlockCount}\t{BlockSkipCount}");
            string str = sb.ToString();

            SendByte = str.CommandWarp();
           return SendByte;

        }
    }
}
