/*
 * Keep-alive message made of only the command name and a sequence number, parsed from and encoded
 * to tab-separated text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class KEEPALIVE : HostInterfaceCommand
    {
        public KEEPALIVE() { }
        public KEEPALIVE(string str)
        {

            // The whole trimmed text is split on tabs without cutting at a CR, so a second field
            // of 7 gives SeqID 7.
            var strArray = str.Trim().Split('\t');
            if (strArray[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            SeqID = Int32.Parse(strArray[1]);
        }

        public override List<byte> Encoding()
        {
            var str = new StringBuilder();
            str.Append($"{CommandName}\t{SeqID}");
            var s = str.ToString();
            SendByte = NXTHelper.CommandWarp(s);
            return SendByte;
        }
    }
}
