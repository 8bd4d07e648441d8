/*
 * Builds the reply to a parts supply request. Its twenty-field tab-separated line follows
 * PARTSSUPPLY's order, except that Result takes the place of Time and DeviceStatus and ErrorCode
 * follow TrayY. Encoding takes every value from properties the caller sets and wraps the text
 * through NXTHelper.CommandWarp.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    class PARTSSUPPLY_ACK : HostInterfaceCommand
    {
        #region 构造函数
        public PARTSSUPPLY_ACK()
        {
        }

        public PARTSSUPPLY_ACK(string str)
        {
        }
        #endregion

        #region 应答结果
        /// <summary>
        /// Sent as the third field, converted to wire text by BoolToResult.
        /// </summary>
        public bool Result { get; set; }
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

        #region 载具号
        public string StageNo { get; set; }
        #endregion
        #region 介质号
        public string GroupNo { get; set; }
        #endregion
        #region 模组槽号
        public string SlotNo { get; set; }
        #endregion
        #region set 次级槽号
        public string SubSlotNo { get; set; }
        #endregion
        #region 物料类型
        public string PartType { get; set; }
        #endregion
        #region 物料编码
        public string PartNo { get; set; }
        #endregion
        #region 收料盘号
        public string ReelID { get; set; }
        #endregion
        #region 是否允许人工操作
        public string ManualPermission { get; set; }
        #endregion
        #region 确认方式
        public string VerifyType { get; set; }
        #endregion
        #region 托盘层数
        public string TrayCount { get; set; }
        #endregion
        #region 托盘排列数
        public string TrayX { get; set; }
        #endregion
        #region 托盘列数
        public string TrayY { get; set; }
        #endregion
        #region 当前盘状态
        /// <summary>
        /// DeviceStatus and ErrorCode have no counterpart in PARTSSUPPLY and are appended after
        /// TrayY as the last two fields.
        /// </summary>
        public string DeviceStatus { get; set; }
        #endregion
        #region 错误编码
        public string ErrorCode { get; set; }
        #endregion
        public override List<byte> Encoding()
        {

            var values = new StringBuilder();
            // Ten fields come from string.Format, whose trailing tab joins them to the ten
            // concatenated fields that follow. A null string in either part becomes an empty field
            // rather than shifting later fields.
            values.Append(string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t",
                CommandName, this.SeqID, this.Result.BoolToResult(), this.LineName, this.MachineName, this.ModuleNo, this.StageNo, this.GroupNo, this.SlotNo, this.SubSlotNo));
            values.Append(this.PartType + "\t" + this.PartNo + "\t" + this.ReelID + "\t" + this.ManualPermission + "\t" + this.VerifyType + "\t" + this.TrayCount + "\t" + this.TrayX + "\t" + this.TrayY + "\t" + this.DeviceStatus + "\t" + this.ErrorCode);
            string strData = values.ToString();
            this.SendByte = NXTHelper.CommandWarp(strData);
            return this.SendByte;
        }
    }
}
