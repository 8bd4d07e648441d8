/*
 * Represents a component-change report: a header with sequence, time, line, machine and module,
 * plus one CHANGECOMPONENT for each further line. The constructor hands the header line and the
 * property names to Fill, then maps every later CR-delimited line through NXTHelper.ToInfo.
 * Encoding writes the header, a row count and the rows, then wraps the text with
 * NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class CHANGECOMP : HostInterfaceCommand
    {
        public CHANGECOMP() { }
        public CHANGECOMP(string str)
        {
            var data = str.Trim().Split('\r');
            // The names are listed in the same order as the header fields that Encoding writes.
            this.Fill(data[0], nameof(CommandName), nameof(SeqID), nameof(Time), nameof(LineName), nameof(MachineName), nameof(ModuleNo));
            // Skip(1) drops the header, and each remaining line becomes one CHANGECOMPONENT. Text
            // with no second line yields an empty list.
            CHANGECOMPONENTs = data.Skip(1).Select(NXTHelper.ToInfo<CHANGECOMPONENT>).ToList();
        }

        public List<CHANGECOMPONENT> CHANGECOMPONENTs { get; set; } = new List<CHANGECOMPONENT>();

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
            str.Append($"{CHANGECOMPONENTs.Count}\r");
            str.Append(string.Join("\r", CHANGECOMPONENTs.Select(t => t.ToString())));
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }

    public class CHANGECOMPONENT
    {
        public string StageNo { get; set; }
        public string SlotNo { get; set; }
        public string PartNo { get; set; }
        public string FeederID { get; set; }
        public string ReelID { get; set; }
        public int Quantity { get; set; }

        public override string ToString()
        {
            // This field order, StageNo through Quantity, is the row layout that Encoding emits.
            return $"{StageNo}\t{SlotNo}\t{PartNo}\t{FeederID}\t{ReelID}\t{Quantity}";
        }
    }
}
