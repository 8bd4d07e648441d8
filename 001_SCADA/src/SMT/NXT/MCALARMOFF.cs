/*
 * Carries a machine alarm-off event: time, line, machine, module and two error codes. The string
 * constructor matches CommandName, reads the first CR-delimited line and turns the code fields
 * from hex text into uint. Encoding writes the codes back as hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class MCALARMOFF : HostInterfaceCommand
    {
       
        public MCALARMOFF() { }
        public MCALARMOFF(string str)
        {
            var strArray = str.Trim().Split('\r')[0].Split('\t');
            if (strArray[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = Int32.Parse(strArray[1]);
            Time = NXTHelper.DateTimePares(strArray[2]);
            LineName = strArray[3];
            MachineName = strArray[4];
            ModuleNo = int.Parse(strArray[5]);
            // The result of HexToInt is cast to uint, so both codes are held as unsigned values.
            ErrorCode =(uint) MsgExtersion.HexToInt(strArray[6]);
            SubErrorCode = (uint)MsgExtersion.HexToInt(strArray[7]);
        }
        #region property

        public DateTime Time { get; set; }
        public string LineName { get; set; }
        /// <summary>
        /// 机器名
        /// </summary>
        public string MachineName { get; set; }
        public int ModuleNo { get; set; }
        public uint ErrorCode { get; set; }
        public uint SubErrorCode { get; set; }
        #endregion

        public override List<byte> Encoding()
        {

            var str = new StringBuilder();
            // X8 pads each code to eight uppercase hex digits, so 0x1A is sent as 0000001A.
            str.Append($"{CommandName}\t{SeqID}\t{Time:yyyyMMddHHmmss}\t{LineName}\t{MachineName}\t{ModuleNo}\t{ErrorCode:X8}\t{SubErrorCode:X8}");
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }
}
