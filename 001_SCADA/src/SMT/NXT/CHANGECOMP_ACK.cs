/*
 * Builds the reply to a component change: machine, module and a list of per-slot results. Encoding
 * writes a header that ends in the row count, then one CR-separated row per CHANGECOMPONENT_ACK.
 * Each row holds stage, slot, converted result, feeder, reel and remaining time, and the text is
 * wrapped with NXTHelper.CommandWarp.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    internal class CHANGECOMP_ACK : HostInterfaceCommand
    {
        public CHANGECOMP_ACK() { }
        public CHANGECOMP_ACK(string str)
        {
        }

        /// <summary>
        /// Empty by default, so an ACK with no rows encodes a count of 0 followed by a CR.
        /// </summary>
        public List<CHANGECOMPONENT_ACK> CHANGECOMPONENT_ACKs { get; set; } = new List<CHANGECOMPONENT_ACK>();

        /// <summary>
        /// 机器名
        /// </summary>
        public string MachineName { get; set; }
        public int ModuleNo { get; set; }

        public override List<byte> Encoding()
        {
            var str = new StringBuilder();
            str.Append($"{CommandName}\t{SeqID}\t{MachineName}\t{ ModuleNo}\t");
            str.Append($"{CHANGECOMPONENT_ACKs.Count}\r");
            // Rows are formatted inline rather than through ToString. Result is converted with
            // BoolToResult, as in the other ACKs.
            str.Append(string.Join("\r", CHANGECOMPONENT_ACKs.Select(t => $"{t.StageNo}\t{t.SlotNo}\t{t.Result.BoolToResult()}\t{t.FeederID}\t{t.ReelID}\t{t.RemainingTime}")));
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }

    /// <summary>
    /// One slot's result in the reply. RemainingTime is kept as text and written unchanged.
    /// </summary>
    internal class CHANGECOMPONENT_ACK
    {
        public string StageNo { get; set; }
        public string SlotNo { get; set; }
        /// <summary>
        /// 执行结果
        /// </summary>
        public bool Result { get; set; }
        public string FeederID { get; set; }
        public string ReelID { get; set; }
        /// <summary>
        /// 重新更改元件周期
        /// </summary>
        public string RemainingTime { get; set; }
    }
}
