/*
 * Names the fourteen actions a hotkey setting can select, using Chinese member names.
 */
namespace SCADA.CommonCtrl.HotKey
{
    public enum EHotKeySetting {
        全屏,
        截图,
        播放,
        前进,
        后退,
        保存,
        打开,
        新建,
        删除,
        计算器,
        注销,
        管理员,
        作业员,
        工程师,
    }
}
