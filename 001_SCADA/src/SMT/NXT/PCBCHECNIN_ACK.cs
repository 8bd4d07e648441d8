/*
 * Parses the acknowledgement of a board check-in: seven tab-separated fields (name, sequence,
 * result, machine, lane, program and panel ID), read by index once the command name matches.
 */
using System;

namespace SCADA.SMT.NXT
{
    class PCBCHECNIN_ACK : HostInterfaceCommand
    {
        #region 构造函数
        public PCBCHECNIN_ACK()
        {
        }

        public PCBCHECNIN_ACK(string str)
        {
            // Splits the whole trimmed text on tabs. Fewer than seven fields throws
            // IndexOutOfRangeException, and a non-integer sequence number throws FormatException.
            var data = str.Trim().Split('\t');
            if (data[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            this.SeqID = int.Parse(data[1]);
            this.Result = NXTHelper.ResultToBool(data[2]);
            this.MachineName = data[3];
            this.LaneNo = data[4];
            this.ProgramName = data[5];
            this.PanelID = data[6];
        }
        #endregion
        #region 应答结果
        public bool Result { get; set; }
        #endregion

        #region 设备名
        public string MachineName { get; set; }
        #endregion

        #region 板的进入的Lane轨道的编号
        public string LaneNo { get; set; }
        #endregion

        #region 程序名
        public string ProgramName { get; set; }
        #endregion

        #region 板ID,一般情况下是板的SN号
        public string PanelID { get; set; }
        #endregion

    }
}
