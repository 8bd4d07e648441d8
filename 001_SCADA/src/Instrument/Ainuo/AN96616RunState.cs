/*
 * Five run states from Standby (0) to Finish (4), so the reply digit can be cast directly.
 */
namespace SCADA.Instrument.Ainuo
{
    /// <summary>
    /// AN96616 运行状态,数值是仪器回复中的状态位数字
    /// </summary>
    public enum AN96616RunState
    {
        Standby = 0,
        GroupSetting = 1,
        Setting = 2,
        Testing = 3,
        Finish = 4
    }
}
