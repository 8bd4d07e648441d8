using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// 匹配真实信息
    /// </summary>
    internal class MatchInfo
    {
        /// <summary>
        /// 位置
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 长度
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 位置
        /// </summary>
        public int Local => Index + Length;
    }

}
