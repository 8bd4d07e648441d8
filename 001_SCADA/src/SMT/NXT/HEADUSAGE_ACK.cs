/*
 * Reply to a head usage report: a result flag, a machine name and a module number. After matching
 * CommandName, the string constructor reads five tab-separated fields from the first line.
 * Encoding writes the same five fields back, converting Result with NXTHelper.BoolToResult, and
 * wraps them through CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    internal class HEADUSAGE_ACK : HostInterfaceCommand
    {
        public HEADUSAGE_ACK() { }
        public HEADUSAGE_ACK(string str)
        {

            // Five fields are needed. A missing field throws IndexOutOfRangeException, and a
            // non-integer SeqID or ModuleNo throws FormatException.
            var strArray = str.Trim().Split('\r')[0].Split('\t');
            if (strArray[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = Int32.Parse(strArray[1]);
            Result = NXTHelper.ResultToBool(strArray[2]);
            MachineName = strArray[3];
            ModuleNo = int.Parse(strArray[4]);
        }

        /// <summary>
        /// 执行结果
        /// </summary>
        public bool Result { get; set; }
        
        /// <summary>
        /// 机器名
        /// </summary>
        public string MachineName { get; set; }
        public int ModuleNo { get; set; }
        public override List<byte> Encoding()
        {
            var str = new StringBuilder();
            str.Append($"{CommandName}\t{SeqID}\t{NXTHelper.BoolToResult(Result)}\t{MachineName}\t{ModuleNo}");
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }
}
