/*
 * Flag values for the control chart rules that mark a process as out of control, plus a selector
 * between X and R charts. Each rule owns one bit, so several rules combine into one value. For
 * example, a point that breaks rules 1 and 3 gives 1 | 4 = 5. InControled (0) means no rule was
 * hit, and only the rules carry Description text.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SCADA.CommonCtrl.WpfControl.Charts
{
    /// <summary>
    /// 出控规则
    /// </summary>
    [Flags]
    public enum OutControlType
    {
        /// <summary>
        /// 受控
        /// </summary>
        InControled = 0,

        /// <summary>
        /// 1点落在A区以外
        /// </summary>
        [Description("1点落在A区以外")]
        Rule1=1,

        /// <summary>
        /// 连续9点落在中心线同一侧
        /// </summary>
        [Description("连续9点落在中心线同一侧")]
        Rule2=2,

        /// <summary>
        /// 连续6点递增或递减
        /// </summary>
        [Description("连续6点递增或递减")]
        Rule3=4,

        /// <summary>
        /// 连续14点中相邻点上下交替
        /// </summary>
        [Description("连续14点中相邻点上下交替")]
        Rule4=8,

        /// <summary>
        /// 连续3点落在中心线的同一侧的B区以外
        /// </summary>
        [Description("连续3点落在中心线的同一侧的B区以外")]
        Rule5=16,

        /// <summary>
        /// 连续五点中有四点落在中心线同一侧的C区以外
        /// </summary>
        [Description("连续五点中有四点落在中心线同一侧的C区以外")]
        Rule6=32,

        /// <summary>
        /// 15点在C区中心线上下
        /// </summary>
        [Description("15点在C区中心线上下")]
        Rule7=64,

        /// <summary>
        /// 8点在中心线两侧,但无一在C区
        /// </summary>
        [Description("8点在中心线两侧,但无一在C区")]
        Rule8 = 128,
    }

    /// <summary>
    /// Values start at 1, so default(XRType) is 0 and matches neither named member.
    /// </summary>
    public enum XRType
    {
        XType = 1,
        RType = 2
    }
}
