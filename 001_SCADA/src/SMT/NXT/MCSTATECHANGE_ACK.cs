/*
 * Acknowledges a state change with a five-field tab-separated line. The constructor takes sequence
 * number, result, machine and module by index from the first line, and Encoding writes them back
 * in that order through NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    class MCSTATECHANGE_ACK : HostInterfaceCommand
    {
        #region 构造函数
        public MCSTATECHANGE_ACK()
        {
        }

        public MCSTATECHANGE_ACK(string str)
        {
            // Only the first line is split. Fewer than five tab fields throws
            // IndexOutOfRangeException, and int.Parse rejects non-numeric SeqID or ModuleNo with
            // FormatException.
            var data = str.Trim().Split('\r')[0].Split('\t');
            if (data[0] != CommandName)
            {
                // A mismatched name is traced and the constructor returns with every property at
                // its default.
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            this.SeqID = int.Parse(data[1]);
            this.Result = NXTHelper.ResultToBool(data[2]);
            this.MachineName = data[3];
            this.ModuleNo = int.Parse(data[4]);
        }
        #endregion

        #region 应答结果
        public bool Result { get; set; }
        #endregion

        #region 设备名
        public string MachineName { get; set; }
        #endregion

        #region 模组号
        public int ModuleNo { get; set; }
        #endregion

        public override List<byte> Encoding()
        {
            var values = new StringBuilder();
            values.Append(string.Format("{0}\t{1}\t{2}\t{3}\t{4}", CommandName,
                this.SeqID,
                this.Result.BoolToResult(),
                this.MachineName,
                this.ModuleNo));
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }
    }
}
