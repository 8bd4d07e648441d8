/*
 * Reply frame for a program change, carrying result, machine, module, lane and program name. The
 * string constructor reads the tab fields by fixed position, and Encoding writes them back in the
 * same order.
 */
using System.Collections.Generic;
using System.Text;

namespace SCADA.SMT.NXT
{
    /// <summary>
    ///程式變更==>==結果回復
    /// </summary>
    class PGCHANGEII_ACK : HostInterfaceCommand
    {
        public PGCHANGEII_ACK()
        {

        }

        public PGCHANGEII_ACK(string str)
        {
            var strs = str.Trim().Split('\t');
            // The first field must equal PGCHANGEII_ACK; on a mismatch only a trace is written,
            // and the properties keep their defaults.
            if (strs[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            // int.Parse throws on non-numeric text, and a frame with fewer than seven fields
            // throws IndexOutOfRangeException.
            SeqID = int.Parse(strs[1]);
            // Only the exact text OK sets Result to true.
            Result = strs[2].ResultToBool();
            MachineName = strs[3];
            ModuleNo = int.Parse(strs[4]);
            LaneNo = strs[5];
            ProgramName = strs[6];
        }

        public bool Result { get; set; }

        public string MachineName { get; set; }

        public int ModuleNo { get; set; }

        public string LaneNo { get; set; }


        public string ProgramName { get; set; }

        public override List<byte> Encoding()
        {
            StringBuilder sb = new StringBuilder();
            // Seven fields in the order the constructor reads them, with Result written back as OK
            // or NG.
            sb.Append($"{CommandName}\t{SeqID}\t{Result.BoolToResult()}\t{MachineName}\t{ModuleNo}\t{LaneNo}\t{ProgramName}");
            string str = sb.ToString();

            SendByte = str.CommandWarp();
            return SendByte;

        }
    }
}
