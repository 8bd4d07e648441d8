/*
 * Two option lists for boolean registers: BoolRegUIMode chooses a lamp or a switch and shows its
 * captions through EnumDisplay, while TriggerMode lists seven trigger kinds with no captions.
 */
using SCADA.CommonLib;
using System.Windows.Threading;

namespace SCADA.CommonCtrl.SCADAUI
{
    /// <summary>
    /// 布尔的UI种类
    /// </summary>
    public enum BoolRegUIMode
    {
        /// <summary>
        /// 指示灯
        /// </summary>
        [EnumDisplay("指示灯")]
        Lamp,
        /// <summary>
        /// 切换开关
        /// </summary>
        [EnumDisplay("切换开关")]
        Switch,
    }

    public enum TriggerMode
    {
        Reverse,
        ClickReverse,
        LongPress,
        Set,
        Reset,
        Plus,
        SelfReset,
    }
}
