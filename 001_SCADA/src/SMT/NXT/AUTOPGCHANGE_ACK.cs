/*
 * Represents the reply to an automatic program change: a result flag plus line, machine, module,
 * lane, program and API details. The string constructor checks CommandName and then parses the
 * first line of tab-separated text by position. Encoding emits the same eleven fields in that
 * order through NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    internal class AUTOPGCHANGE_ACK : HostInterfaceCommand
    {
        public AUTOPGCHANGE_ACK() { }
        public AUTOPGCHANGE_ACK(string str)
        {

            // Only the first CR-delimited line is split on tabs. Eleven fields, indices 0 to 10,
            // are read, so a shorter line throws IndexOutOfRangeException.
            var strArray = str.Trim().Split('\r')[0].Split('\t');
            if (strArray[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = Int32.Parse(strArray[1]);
            // NXTHelper.ResultToBool turns the result field into a bool, and Encoding turns it
            // back with BoolToResult. A round trip keeps the value only while these two helpers
            // mirror each other.
            Result =NXTHelper.ResultToBool(strArray[2]);
            LineName = strArray[3];
            MachineName = strArray[4];
            ModuleNo = int.Parse(strArray[5]);
            LaneNo = strArray[6];
            ProgramName = strArray[7];
            ProgramName = strArray[8];
            APIName = strArray[9];
            ErrorCode = strArray[10];
            
        }


        /// <summary>
        /// 执行结果
        /// </summary>
        public bool Result { get; set; }
        public string LineName { get; set; }
        /// <summary>
        /// 机器名
        /// </summary>
        public string MachineName { get; set; }
        public int ModuleNo { get; set; }
        public string LaneNo { get; set; }
        public string ProgramName { get; set; }

        public string APIName { get; set; }
        public string ErrorCode { get; set; }

        public override List<byte> Encoding()
        {
            var str = new StringBuilder();
            // The text ends directly after ErrorCode with no trailing tab. The bytes from
            // CommandWarp are kept in SendByte and returned.
            str.Append($"{CommandName}\t{SeqID}\t{NXTHelper.BoolToResult(Result)}\t{LineName}\t{MachineName}\t{ModuleNo}\t{LaneNo}\t{ProgramName}\t{ProgramName}\t{APIName}\t{ErrorCode}");
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }
}
