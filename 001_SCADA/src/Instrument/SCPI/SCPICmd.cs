/*
 * One SCPI command node; nodes chain through ParentCmd, and ToString renders the whole path.
 */
using System;

namespace SCADA.Instrument.SCPI
{
    /// <summary>
    /// 表示一个SCPI命令元素
    /// </summary>
    class SCPICmd
    {
        public SCPICmd(string cmdName)
        {
            CmdName = cmdName;
        }

        public SCPICmd()
        {

        }
        public string CmdName { get; set; }

        public SCPICmd ParentCmd { get; set; }

        public object Parameter { get; set; }

        public override string ToString()
        {
            String cmdStr="";
            if (ParentCmd != null)
            {
                // The recursion renders the parent chain first, including each parent's parameter:
                // a parent MEAS and child VOLT with Parameter 10 give "MEAS:VOLT 10".
                cmdStr = ParentCmd + ":";
            }
            cmdStr += CmdName;
            if (Parameter != null)
            {
                cmdStr += " " + Parameter.ToString();
            }
            return cmdStr;
        }
    }
}
