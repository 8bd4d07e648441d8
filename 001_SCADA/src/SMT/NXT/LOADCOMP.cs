/*
 * Represents a component-load report that uses the same header and CHANGECOMPONENT row layout as
 * the change report. The constructor passes the header line and property names to Fill, then maps
 * each later CR-delimited line through NXTHelper.ToInfo. Encoding writes the header, row count and
 * rows, then wraps them with NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class LOADCOMP : HostInterfaceCommand
    {
        public LOADCOMP() { }
        public LOADCOMP(string str)
        {
            var data = str.Trim().Split('\r');
            this.Fill(data[0], nameof(CommandName), nameof(SeqID), nameof(Time), nameof(LineName), nameof(MachineName), nameof(ModuleNo));
            // Rows are read as CHANGECOMPONENT, whose ToString gives the six-column order that
            // Encoding writes back.
            LOADCOMPs = data.Skip(1).Select(NXTHelper.ToInfo<CHANGECOMPONENT>).ToList();
        }

        public List<CHANGECOMPONENT> LOADCOMPs { get; set; } = new List<CHANGECOMPONENT>();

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
            str.Append($"{LOADCOMPs.Count}\r");
            str.Append(string.Join("\r", LOADCOMPs.Select(t => t.ToString())));
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }
}
