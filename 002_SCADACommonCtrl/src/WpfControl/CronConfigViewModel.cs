/*
 * What CronConfigView edits: for seconds, minutes, hours and weekdays, how the unit fires (every,
 * a range, a start and interval, or chosen values), with the range and the chosen values.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.WpfControl
{
    public class CronConfigViewModel : ObservableObject
    {
        public BaseTimeItemConfigModel SecondModel { get; set; } = new BaseTimeItemConfigModel("秒", 60);
        public BaseTimeItemConfigModel MinuteModel { get; set; } = new BaseTimeItemConfigModel("分钟", 60);
        public BaseTimeItemConfigModel HourModel { get; set; } = new BaseTimeItemConfigModel("小时", 24);
        public BaseTimeItemConfigModel WeekModel { get; set; } = new WeekModel();
    }

    public class BaseTimeItemConfigModel : ObservableObject
    {
        private TimeExcuteKind excuteKind;

        public BaseTimeItemConfigModel(string unit, int unitCount)
        {
            Unit = unit;
            CronRangeModel = new CronRangeModel { Val1 = 0, Val2 = unitCount - 1 };
            MulUnitSelector = new MulUnitSelector(unitCount);
        }

        public string Unit { get; }
        public TimeExcuteKind ExcuteKind { get => excuteKind; set { excuteKind = value; OnPropertyChanged(); } }
        public CronRangeModel CronRangeModel { get; }
        public MulUnitSelector MulUnitSelector { get; }
    }

    /// <summary>Weekdays: 7 choices, written 1-7.</summary>
    public class WeekModel : BaseTimeItemConfigModel
    {
        public WeekModel() : base("周", 7) { CronRangeModel.Val1 = 1; CronRangeModel.Val2 = 7; }
    }

    /// <summary>Two numbers: from-to for a range, start/interval for a step.</summary>
    public class CronRangeModel : ObservableObject
    {
        private int val1, val2;
        public int Val1 { get => val1; set { val1 = value; OnPropertyChanged(); } }
        public int Val2 { get => val2; set { val2 = value; OnPropertyChanged(); } }
    }

    /// <summary>One check per unit value.</summary>
    public class MulUnitSelector : ObservableObject
    {
        public MulUnitSelector(int count) { IsSelected = new ObservableCollection<bool>(Enumerable.Repeat(false, count)); }
        public ObservableCollection<bool> IsSelected { get; }
    }
}
