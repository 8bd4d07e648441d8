/*
 * Reply to RECOVERYUP, with the result plus the machine, module, stage, slot, part, reel and
 * feeder fields. NXTHostInteface fills it from the received report, skips Time, LineName and
 * RecoverStatus because this class lacks them, and sets Result to true.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SCADA.SMT.NXT
{
    /// <summary>
    ///回收回复
    /// </summary>
    class RECOVERYUP_ACK : HostInterfaceCommand
    {
        public RECOVERYUP_ACK()
        {

        }

        public RECOVERYUP_ACK(string str)
        {
            // As in RECOVERYUP, only the first carriage-return line is split into tab fields.
            var strs = str.Trim().Split('\r')[0].Split('\t');
            // On a name mismatch only a trace is written, and no field is read.
            if (strs[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }    
            // SeqID and ModuleNo must be numeric, and the frame needs at least ten fields, or
            // parsing throws.
            SeqID=int.Parse(strs[1]);
            // Only the exact text OK gives true.
            Result= strs[2].ResultToBool();
            MachineName = strs[3];
            ModuleNo = int.Parse(strs[4]);
            StageNo = strs[5];
            SlotNo = strs[6];
            PartNo = strs[7];
            ReelID = strs[8];
            FeederID = strs[9];
        }


        

        public bool Result { get; set; }

        public string MachineName { get; set; }

        public int ModuleNo { get; set; }

        public string StageNo { get; set; }

        public string SlotNo { get; set; }

        public string PartNo { get; set; }

        public string ReelID { get; set; }

        public string FeederID { get; set; }


        public override List<byte> Encoding()
        {
            StringBuilder sb = new StringBuilder();
            // Ten fields in constructor order, with Result written as OK or NG.
            sb.Append($"{CommandName}\t{SeqID}\t{Result.BoolToResult()}\t{MachineName}\t{ModuleNo}\t{StageNo}\t{SlotNo}\t{PartNo}\t{ReelID}\t{FeederID}");
            string str = sb.ToString();

            SendByte = str.CommandWarp();
            return SendByte;
        }
    }

}
