/*
 * Reply to PRODCOMPLETED, carrying the result plus the machine, module, lane, mode, program and
 * panel fields. NXTHostInteface fills it by copying the same-named properties from the received
 * report and setting Result to true. Time, LineName and the block counts are not part of the
 * reply.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SCADA.SMT.NXT
{
    ///<summary>
    ///生产完了报告回复
    ///</summary>
    class PRODCOMPLETED_ACK : HostInterfaceCommand
    {
        public PRODCOMPLETED_ACK()
        {

        }

        public PRODCOMPLETED_ACK(string str)
        {
            var strs = str.Trim().Split('\t');
            // A mismatched first field is only traced, and parsing stops there.
            if (strs[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            // A non-numeric SeqID throws, and a frame with fewer than nine fields throws on
            // indexing.
            SeqID = Int32.Parse(strs[1]);
            // Only the exact text OK gives true.
            Result = strs[2].ResultToBool();
            MachineName=strs[3];
            ModuleNo=strs[4];
            LaneNo=strs[5];
            ProductMode=strs[6];
            ProgramName=strs[7];
            PanelNo=strs[8];
        }

        public bool Result { get; set; }

        public string MachineName { get; set; }

        public string ModuleNo { get; set; }

        public string LaneNo { get; set; }

        public string ProductMode { get; set; }

        public string ProgramName { get; set; }

        public string PanelNo { get; set; }

        public override List<byte> Encoding()
        {
            StringBuilder sb = new StringBuilder();
            // Nine fields, with Result third as OK or NG, in the order the constructor reads them.
            sb.Append($"{CommandName}\t{SeqID}\t{Result.BoolToResult()}\t{MachineName}\t{ModuleNo}\t{LaneNo}\t{ProductMode}\t{ProgramName}\t{PanelNo}");
            string str = sb.ToString();

            SendByte = str.CommandWarp();
            return SendByte;
        }
    }
}
