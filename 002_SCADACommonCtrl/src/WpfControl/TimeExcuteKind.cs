/*
 * The four ways a timed task can be scheduled, each with an EnumDisplay caption
 * for display.
 */
using SCADA.CommonLib;
using System;

namespace SCADA.CommonCtrl.WpfControl
{
    #region 时间

    public enum TimeExcuteKind
    {
        [EnumDisplay("每[单位]")]
        Every,
        [EnumDisplay("指定范围")]
        Period,
        [EnumDisplay("指定开始[单位]和间隔[单位]")]
        Range,
        [EnumDisplay("指定的[单位]")]
        Limit,
    }

    #endregion
}
