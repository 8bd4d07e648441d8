/*
 * Report of a recovered reel or feeder. The string constructor reads twelve tab fields from the
 * first line of the frame, and Encoding writes them back in the same order. NXTHostInteface copies
 * the shared fields into RECOVERYUP_ACK.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SCADA.SMT.NXT
{
    /// <summary>
    /// 回收信息上报
    /// </summary>
    public class RECOVERYUP : HostInterfaceCommand
    {
        public RECOVERYUP()
        {
        }

        public RECOVERYUP(string str)
        {
            // Only the text before the first carriage return is parsed, so any lines after it are
            // ignored. Trim also strips tabs at both ends, so an empty last field leaves no entry
            // in the array.
            var strs = str.Trim().Split('\r')[0].Split('\t');
            // On a name mismatch only a trace is written, and the properties stay at their
            // defaults.
            if (strs[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = int.Parse(strs[1]);
            // Time must be exactly 14 digits in yyyyMMddHHmmss form, or construction throws.
            Time = strs[2].DateTimePares();
            LineName= strs[3];
            MachineName=strs[4];
            // ModuleNo is an int in both this class and RECOVERYUP_ACK, so it copies into the
            // reply; it must be numeric text here.
            ModuleNo=int.Parse(strs[5]);
            StageNo=strs[6];
            SlotNo=strs[7];
            PartNo=strs[8];
            ReelID=strs[9];
            FeederID=strs[10];
            RecoverStatus = strs[11];
        }

        public DateTime Time { get; set; }

        public string LineName { get; set; }       

        public string MachineName { get; set; }
       
        public int ModuleNo { get; set; }

        public string StageNo { get; set; }

        public string SlotNo { get; set; }

        public string PartNo { get; set; }

        public string ReelID { get; set; }

        public string FeederID { get; set; }

        public string RecoverStatus { get; set; }

        public override List<byte> Encoding()
        {
            StringBuilder sb = new StringBuilder();
            // Time is written with the same 14-digit pattern the constructor parses.
            sb.Append($"{CommandName}\t{SeqID}\t{Time:yyyyMMddHHmmss}\t{LineName}\t{MachineName}\t{ModuleNo}\t{StageNo}\t{SlotNo}\t{PartNo}\t{ReelID}\t{FeederID}\t{RecoverStatus}");
            string str = sb.ToString();

            SendByte = str.CommandWarp();
            return SendByte;
        }
    }

}
