/*
 * Models a BOM list message: a header line with sequence, time, line, machine, lane and program,
 * followed by one line per used BOM entry. Parsing fills only the header from the first
 * CR-delimited line, so UsedBOMs keeps its empty initial list. Encoding writes the header and an
 * entry count, then each UsedBOM.ToString() on its own CR-separated line, and wraps the result
 * with NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class BOMLIST : HostInterfaceCommand
    {
        #region property

        /// <summary>
        /// Starts as an empty list, so Encoding can read Count without a null check.
        /// </summary>
        public List<UsedBOM> UsedBOMs { get; set; } = new List<UsedBOM>();
        #endregion
        public BOMLIST() { }
        public BOMLIST(string str)
        {

            var strArray = str.Trim().Split('\r')[0].Split('\t');
            if (strArray[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = Int32.Parse(strArray[1]);
            Time =NXTHelper.DateTimePares(strArray[2]);
            LineName = strArray[3];
            MachineName = strArray[4];
            LaneNo = strArray[5];
            ProgramName = strArray[6];

        }
        public DateTime Time { get; set; }
        public string LineName { get; set; }
        /// <summary>
        /// 机器名
        /// </summary>
        public string MachineName { get; set; }
        public string LaneNo { get; set; }
        public string ProgramName { get; set; }
       
        public override List<byte> Encoding()
        {
            var str = new StringBuilder();
            str.Append($"{CommandName}\t{SeqID}\t{Time:yyyyMMddHHmmss}\t{LineName}\t{MachineName}\t{LaneNo}\t{ProgramName}\t");
            // The count closes the header line. With two entries the text is the header, then 2,
            // CR, the first entry, CR, the second entry. With no entries it ends in 0 followed by
            // a CR.
            str.Append($"{UsedBOMs.Count}\r");
            str.Append(string.Join("\r", UsedBOMs.Select(t => t.ToString())));
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }

        /// <summary>
        /// One BOM row, written as three tab-separated fields in the order BlockNo, PartNo,
        /// Reference.
        /// </summary>
        public class UsedBOM
        {
            /// <summary>
            /// ボックス名
            /// </summary>
            public string BlockNo { get; set; }
            public string PartNo { get; set; }
            public string Reference { get; set; }
            public override string ToString()
            {
                return $"{BlockNo}\t{PartNo}\t{Reference}";
            }
        }
   
}
