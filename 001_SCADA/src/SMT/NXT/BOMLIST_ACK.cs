/*
 * Carries the reply to a BOM list: result, machine, lane and program. The string constructor
 * checks CommandName and then parses the first CR-delimited line by tab position. Encoding writes
 * the same six fields in that order, with no trailing tab, through NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    internal class BOMLIST_ACK : HostInterfaceCommand
    {
        public BOMLIST_ACK() { }
        public BOMLIST_ACK(string str)
        {

            // Six fields are read, indices 0 to 5. A missing field throws
            // IndexOutOfRangeException, and a non-numeric SeqID throws FormatException.
            var strArray = str.Trim().Split('\r')[0].Split('\t');
            if (strArray[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = Int32.Parse(strArray[1]);
            Result = NXTHelper.ResultToBool(strArray[2]);
            MachineName = strArray[3];
            LaneNo = strArray[4];
            ProgramName = strArray[5];

        }

        #region property

        /// <summary>
        /// 执行结果
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// 机器名
        /// </summary>
        public string MachineName { get; set; }
        public string LaneNo { get; set; }
        public string ProgramName { get; set; }
        #endregion
        public override List<byte> Encoding()
        {
            var str = new StringBuilder();
            str.Append($"{CommandName}\t{SeqID}\t{NXTHelper.BoolToResult(Result)}\t{MachineName}\t{LaneNo}\t{ProgramName}");
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }
}
