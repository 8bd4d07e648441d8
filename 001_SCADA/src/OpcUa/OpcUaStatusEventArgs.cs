/*
 * Carries one OPC UA client status report, made of an error flag, a time and a text, and formats
 * it as a log line.
 */
using System;

namespace SCADA.OpcUa
{
    /// <summary>
    /// OpcUa状态改变事件参数
    /// </summary>
    public class OpcUaStatusEventArgs : EventArgs
    {
        /// <summary>
        /// 是否异常
        /// </summary>
        public bool Error { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime Time { get; set; }
        /// <summary>
        /// 文本
        /// </summary>
        public string Text { get; set; }

        public override string ToString()
        {
            // The prefix labels the line as normal or as an error; the time format puts two spaces
            // on each side of the time.
            if (!Error)
            {
                return "[正常]" + Time.ToString("  yyyy-MM-dd HH:mm:ss  ") + Text;
            }
            return "[异常]" + Time.ToString("  yyyy-MM-dd HH:mm:ss  ") + Text;
        }
    }
}
