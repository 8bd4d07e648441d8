/*
 * Reply to SETEV, parsed from four tab fields and encoded back in the same order. Unlike the other
 * replies, MachineName comes before Result.
 */
using System.Collections.Generic;
using System.Text;

namespace SCADA.SMT.NXT
{
    /*
机器信号消息
Setev_ack：表示对Setev的回复
Setev_ack的结构如下
SETEV_ACK<TAB>SEQID<TAB>MACHINENAME<TAB>RESULT<LF>

     */
    public class SETEVACK : HostInterfaceCommand
    {
        public SETEVACK()
        {
            // Replaces the class name SETEVACK that the base constructor set, so frames carry
            // SETEV_ACK.
            CommandName = "SETEV_ACK";
        }

        /// <summary>
        /// Chaining to this() is needed so the name check below compares against SETEV_ACK rather
        /// than SETEVACK.
        /// </summary>
        public SETEVACK(string str) : this()
        {
            var strs = str.Trim().Split('\t');
            if (strs[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            // SeqID must be numeric and the frame needs four fields, or parsing throws; only OK
            // sets Result to true.
            SeqID = int.Parse(strs[1]);
            MachineName = strs[2];
            Result = strs[3].ResultToBool();
        }


        /// <summary>
        /// 机台号
        /// </summary>
        public string MachineName { get; set; }


        public bool Result { get; set; }

        public override List<byte> Encoding()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"{CommandName}\t{SeqID}\t{MachineName}\t{Result.BoolToResult()}");
            string str = sb.ToString();
            SendByte = str.CommandWarp();
            return SendByte;
        }
    }

}
