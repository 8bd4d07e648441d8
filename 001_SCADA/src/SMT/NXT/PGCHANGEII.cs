/*
 * Carries an extended program change. Its header is the same eight fields as PGCHANGE, followed by
 * a count of UsedPG entries, the entries themselves, a count of part codes and the codes. The
 * string constructor checks the name and fills only the header through Fill, while Encoding writes
 * the header plus both lists and wraps the text through NXTHelper.CommandWarp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class PGCHANGEII : HostInterfaceCommand
    {
        #region 使用的所有供料单元内物料信息(用于供料方式判断)
        /// <summary>
        /// Starts empty, so Encoding writes a count of 0 when nothing has been added.
        /// </summary>
        public List<UsedPG> UsedPGs { get; set; } = new List<UsedPG>();
        #endregion
        #region 物料编码集合
        public List<string> Parts { get; set; } = new List<string>();
        #endregion
        #region 构造函数
        public PGCHANGEII()
        {
        }

        public PGCHANGEII(string str)
        {
            // This split is used only for the name check; the property values come from Fill on
            // the same trimmed text.
            var data = str.Trim().Split('\t');
            if (data[0] != CommandName)
            {
                ScadaExtersion.PrintTraceError("命令内容与命令名称匹配错误,命令名称是" + CommandName);
                return;
            }
            // The eight names are passed in field order, so the header must keep this order for
            // Fill to assign the right values.
            this.Fill(str.Trim(), nameof(CommandName), nameof(SeqID), nameof(Time), nameof(LineName), nameof(MachineName), nameof(ModuleNo), nameof(LaneNo), nameof(ProgramName));
        }

        #endregion
        #region 时间
        public DateTime Time { get; set; }
        #endregion
        #region 队名
        public string LineName { get; set; }
        #endregion
        #region 设备名
        public string MachineName { get; set; }
        #endregion
        #region 模组号
        public int ModuleNo { get; set; }
        #endregion
        #region 板的进入的 Lane 轨道的编号
        public string LaneNo { get; set; }
        #endregion
        #region 程序名
        public string ProgramName { get; set; }
        #endregion

        public override List<byte> Encoding()
        {
            var values = new StringBuilder();
            values.Append(string.Format("{0}\t{1}\t{2:yyyyMMddHHmmss}\t{3}\t{4}\t{5}\t{6}\t{7}", CommandName,
                this.SeqID,
                this.Time,
                this.LineName,
                this.MachineName,
                this.ModuleNo,
                this.LaneNo,
                this.ProgramName));
            // With one UsedPG (stage 1, slot 3) and parts "A" and "B", the tail reads
            // "\t1\r1\t3\t2\rA\rB". With both lists empty it reads "\t0\r\t0\r".
            values.Append(string.Format("\t{0}\r", UsedPGs.Count));
            values.Append(string.Join("\t", UsedPGs.Select(t => t.ToString())));
            values.Append(string.Format("\t{0}\r", Parts.Count));
            values.Append(string.Join("\r", Parts.Select(t => t.ToString())));
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }
    }
    public class UsedPG
    {
        #region -载具号
        public string StageNo { get; set; }
        #endregion
        #region -设备槽号
        public string SlotNo { get; set; }
        #endregion

        /// <summary>
        /// A null StageNo or SlotNo becomes an empty string, so each entry still yields exactly two
        /// tab-separated fields.
        /// </summary>
        public override string ToString()
        {
            return StageNo + "\t" + SlotNo;
        }
    }

}
