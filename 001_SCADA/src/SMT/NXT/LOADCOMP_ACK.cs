/*
 * Builds the reply to a component-load report: machine, module and a list of row objects. Encoding
 * writes the header ending in the row count, then each row's ToString on its own CR-separated
 * line, and wraps the text with NXTHelper.CommandWarp.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    internal class LOADCOMP_ACK : HostInterfaceCommand
    {
        public LOADCOMP_ACK() { }
        public LOADCOMP_ACK(string str)
        {
        }

        /// <summary>
        /// Empty by default, which gives a count of 0 and a trailing CR.
        /// </summary>
        public List<UNLOADCOMPONENT_ACK> LOADCOMPONENT_ACKs { get; set; } = new List<UNLOADCOMPONENT_ACK>();

        /// <summary>
        /// 机器名
        /// </summary>
        public string MachineName { get; set; }
        public int ModuleNo { get; set; }

        public override List<byte> Encoding()
        {
            var str = new StringBuilder();
            str.Append($"{CommandName}\t{SeqID}\t{MachineName}\t{ ModuleNo}\t");
            str.Append($"{LOADCOMPONENT_ACKs.Count}\r");
            str.Append(string.Join("\r", LOADCOMPONENT_ACKs.Select(t => t.ToString())));
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }
}
