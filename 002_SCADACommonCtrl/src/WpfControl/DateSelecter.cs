/*
 * Builds a WPF date-range picker in code: a combo box of named intervals, a hidden fixed-interval
 * check box, and start and end DateTimePickers, all bound to this control as their DataContext.
 * Choosing an interval sets TimeInterval. Its change callback reads the current shift times from
 * Schedual and writes StartDateTime and EndDateTime, which reach the pickers through two-way
 * bindings and OnPropertyChanged. IsFixedInterval switches between two modes: fixed mode, where no
 * range is computed, and shift-based mode, which needs a Schedual and swaps in a shorter interval
 * list. Assigning Schedual runs the same recomputation, so a new schedule refreshes the range
 * without reselecting an interval.
 */
using SCADA.CommonLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Xceed.Wpf.Toolkit;
namespace SCADA.CommonCtrl.WpfControl
{
    public class DateSelecter : BaseUserControl
    {
        /// <summary>
        /// Backing store for the private TimeIntervals list that the combo box shows. It has no
        /// default, so the constructor fills it, and the IsFixedInterval callback later replaces
        /// the whole dictionary, which the ItemsSource binding picks up.
        /// </summary>
        private static readonly DependencyProperty TimeIntervalsProperty = DependencyProperty.Register("TimeIntervals", typeof(Dictionary<string, DateRangeInterval>), typeof(DateSelecter), new PropertyMetadata(null));
        private DateTime _StartDateTime;
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartDateTime
        {
            get { return _StartDateTime; }
            set
            {
                // Equal values are ignored, so the two-way picker binding does not keep re-raising
                // notifications.
                if (value != _StartDateTime)
                {
                    _StartDateTime = value;
                    // In fixed mode a new start also re-notifies EndDateTime and redraws the end
                    // picker, so both fields refresh together; the end value itself is not changed
                    // here.
                    if (IsFixedInterval)
                    {
                        OnPropertyChanged("EndDateTime");
                        EndDateTimePicker.InvalidateVisual();
                    }
                    OnPropertyChanged("StartDateTime");
                }
            }
        }

        private DateTime _EndDateTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDateTime
        {
            get { return _EndDateTime; }
            set
            {
                if (value != _EndDateTime)
                {
                    _EndDateTime = value;
                    // Mirror of the StartDateTime setter: in fixed mode the start side is
                    // re-notified and redrawn as well.
                    if (IsFixedInterval)
                    {
                        OnPropertyChanged("StartDateTime");
                        StartDateTimePicker.InvalidateVisual();
                    }
                    OnPropertyChanged("EndDateTime");
                }
            }
        }
        DateTimePicker StartDateTimePicker { get; set; }
        DateTimePicker EndDateTimePicker { get; set; }
        public DateSelecter()
        {
            // Shared margin; the end picker copies the start picker's margin, format and format
            // string instead of setting its own.
            Thickness marginThickness = new Thickness(5, 2, 5, 2);
            GroupBox mainGroup = new GroupBox();
            mainGroup.SetBinding(GroupBox.HeaderProperty, new Binding("Title"));
            Grid mainGrid = new Grid();
            mainGroup.Content = mainGrid;
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Initial list, used until IsFixedInterval turns false. Keys are combo box labels and
            // values are the DateRangeInterval each label selects. 今天 selects 近1天 while 当天 selects
            // 当天, and TimeIntervalPropertyChanged gives both the same 24-hour start.
            TimeIntervals = new Dictionary<string, DateRangeInterval>()
            {
                { "当班", DateRangeInterval.当班 },
                { "今天", DateRangeInterval.近1天 },
                { "当天", DateRangeInterval.当天 },
                { "近三天", DateRangeInterval.近3天 },
                { "本周", DateRangeInterval.本周 },
                { "近一周", DateRangeInterval.近1周 },
                { "本月", DateRangeInterval.本月 },
                { "一个月", DateRangeInterval.近1月 },
                { "三个月", DateRangeInterval.近3月 },
                { "半年", DateRangeInterval.半年 },
                { "今年", DateRangeInterval.本年 },
                { "近一年", DateRangeInterval.近1年 },
                { "自定义", DateRangeInterval.自定义 }
            };
            Grid row0Grid = new Grid();
            row0Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row0Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

            // The combo box shows each entry's Key and reports its Value, so SelectedValue is the
            // DateRangeInterval itself. Because that binds two-way to TimeInterval, picking an
            // item runs TimeIntervalPropertyChanged.
            ComboBox cb_TimeIntervals = new ComboBox()
            {
                Margin = marginThickness,
                DisplayMemberPath = "Key",
                SelectedValuePath = "Value"
            };
            cb_TimeIntervals.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(TimeIntervals)));
            cb_TimeIntervals.SetBinding(Selector.SelectedValueProperty, new Binding(nameof(TimeInterval)) { Mode = BindingMode.TwoWay });
            Grid.SetRow(cb_TimeIntervals, 0);
            Grid.SetColumn(cb_TimeIntervals, 0);
            row0Grid.Children.Add(cb_TimeIntervals);

            var cb = new CheckBox()
            {
                Margin = marginThickness,
                Content = "固定区间",
                VerticalAlignment = VerticalAlignment.Center
            };
            cb.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsFixedInterval)));
            Grid.SetRow(cb, 0);
            Grid.SetColumn(cb, 1);
            // Hidden keeps the cell's layout space but blocks interaction, so IsFixedInterval
            // changes only from code or from bindings on this control.
            cb.Visibility = Visibility.Hidden;
            row0Grid.Children.Add(cb);
            Grid.SetRow(row0Grid, 0);
            Grid.SetColumn(row0Grid, 1);
            mainGrid.Children.Add(row0Grid);
            TextBlock tb_StartTime = new TextBlock()
            {
                Text = "从:",
                Margin = marginThickness
            };
            Grid.SetRow(tb_StartTime, 1);
            mainGrid.Children.Add(tb_StartTime);

            TextBlock tb_EndTime = new TextBlock()
            {
                Text = "到:",
                Margin = marginThickness
            };
            Grid.SetRow(tb_EndTime, 2);
            mainGrid.Children.Add(tb_EndTime);

            StartDateTimePicker = new DateTimePicker()
            {
                Margin = marginThickness
            };
            StartDateTimePicker.SetBinding(Control.ForegroundProperty, new Binding("Foreground"));
            StartDateTimePicker.SetBinding(Control.BackgroundProperty, new Binding("Background"));

            // StartDateTime is a plain CLR property, not a dependency property. Picker edits flow
            // into its setter, and computed starts reach the picker only through the
            // OnPropertyChanged call in that setter.
            StartDateTimePicker.SetBinding(DateTimePicker.ValueProperty, new Binding(nameof(StartDateTime)) { Mode = BindingMode.TwoWay });
            StartDateTimePicker.Format = DateTimeFormat.Custom;
            StartDateTimePicker.FormatString = "yyyy-MM-dd HH:mm:ss";
            Grid.SetColumn(StartDateTimePicker, 2);
            Grid.SetRow(StartDateTimePicker, 1);
            mainGrid.Children.Add(StartDateTimePicker);
            EndDateTimePicker = new DateTimePicker
            {
                Margin = StartDateTimePicker.Margin,
                Format = StartDateTimePicker.Format,
                FormatString = StartDateTimePicker.FormatString
            };
            EndDateTimePicker.SetBinding(Control.ForegroundProperty, new Binding("Foreground"));
            EndDateTimePicker.SetBinding(Control.BackgroundProperty, new Binding("Background"));
            EndDateTimePicker.SetBinding(DateTimePicker.ValueProperty, new Binding(nameof(EndDateTime)) { Mode = BindingMode.TwoWay });
            Grid.SetColumn(EndDateTimePicker, 2);
            Grid.SetRow(EndDateTimePicker, 2);
            mainGrid.Children.Add(EndDateTimePicker);
            // Every binding above uses a relative path, so these assignments make this control the
            // source for the group header, the combo box, the check box and both pickers.
            mainGroup.DataContext = this;
            StartDateTimePicker.DataContext = this;
            EndDateTimePicker.DataContext = this;
            Content = mainGroup;
            MinWidth = 180;

        }
        Dictionary<string, DateRangeInterval> TimeIntervals
        {
            get { return (Dictionary<string, DateRangeInterval>)GetValue(TimeIntervalsProperty); }
            set { SetValue(TimeIntervalsProperty, value); }
        }
        public static readonly DependencyProperty IsFixedIntervalProperty =
            DependencyProperty.Register("IsFixedInterval", typeof(bool), typeof(DateSelecter), new PropertyMetadata(false, IsFixedIntervalPropertyChanged));

        public bool IsFixedInterval
        {
            get => (bool)GetValue(IsFixedIntervalProperty);
            set => SetValue(IsFixedIntervalProperty, value);
        }

        /// <summary>
        /// Turning fixed mode on only moves TimeInterval to 当天; the recomputation this triggers
        /// stops at its IsFixedInterval check, so the times keep their values. Turning it off
        /// without a Schedual is refused by setting it back to true, which re-enters this callback
        /// on the true branch. With a Schedual, shift-based mode gets a shorter list that leaves
        /// out 本周, 本月 and 本年, and starts on 当班.
        /// </summary>
        private static void IsFixedIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateSelecter dateSelecter = (DateSelecter)d;
            if (e.NewValue.Equals(true))
            {
                dateSelecter.TimeInterval = DateRangeInterval.当天;
            }
            else
            {
                if (dateSelecter.Schedual == null)
                {
                    dateSelecter.IsFixedInterval = true;
                    Debug.WriteLine("选择非固定间隔的时间区间时没有指定班次信息");
                }
                else
                {
                    dateSelecter.TimeIntervals = new Dictionary<string, DateRangeInterval>()
                    {
                        { "当班",DateRangeInterval.当班 },
                        { "当天",DateRangeInterval.当天 },
                        { "三天",DateRangeInterval.近3天 },
                        { "一周",DateRangeInterval.近1周 },
                        { "一个月",DateRangeInterval.近1月 },
                        { "三个月",DateRangeInterval.近3月 },
                        { "半年",DateRangeInterval.半年 },
                        { "一年",DateRangeInterval.近1年 },
                        { "自定义",DateRangeInterval.自定义 }
                    };
                    // A dependency property callback fires only when the value actually changes.
                    // If TimeInterval is already 当班, the range is recomputed directly here.
                    if (dateSelecter.TimeInterval == DateRangeInterval.当班)
                        TimeIntervalPropertyChanged(dateSelecter, new DependencyPropertyChangedEventArgs());
                    else
                        dateSelecter.TimeInterval = DateRangeInterval.当班;
                }

            }
        }

        /// <summary>
        /// 格式化当前设置的开始时间
        /// </summary>
        public string FormatStartTime
        {
            get { return CommonLib.Helper.DateTimeHelper.FormatToDateTime(StartDateTime); }
        }
        /// <summary>
        /// 格式化当前设置的结束时间
        /// </summary>
        public string FormatEndTime
        {
            get { return CommonLib.Helper.DateTimeHelper.FormatToDateTime(EndDateTime); }
        }
        /// <summary>
        /// Source of CurrentClassesStartDate and CurrentClassesEndDate for every computed range.
        /// Its change callback is TimeIntervalPropertyChanged, so assigning a schedule recomputes
        /// the current interval, and clearing it forces fixed mode.
        /// </summary>
        public Schedual Schedual
        {
            get { return (Schedual)GetValue(SchedualProperty); }
            set { SetValue(SchedualProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Schedual.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SchedualProperty =
            DependencyProperty.Register("Schedual", typeof(Schedual), typeof(DateSelecter), new PropertyMetadata(null, TimeIntervalPropertyChanged));

        /// <summary>
        /// Set to false for every computed interval and to true for 自定义. It is not read within this
        /// class and is exposed for consumers to bind to.
        /// </summary>
        public bool CanUserEditTime
        {
            get { return (bool)GetValue(CanUserEditTimeProperty); }
            set { SetValue(CanUserEditTimeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CanUserEditTime.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CanUserEditTimeProperty =
            DependencyProperty.Register("CanUserEditTime", typeof(bool), typeof(DateSelecter), new PropertyMetadata(false));

        public DateRangeInterval TimeInterval
        {
            get { return (DateRangeInterval)GetValue(TimeIntervalProperty); }
            set { SetValue(TimeIntervalProperty, value); }
        }

        // Using a DependencyProperty as the backing store for TimeInterval.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TimeIntervalProperty =
            DependencyProperty.Register("TimeInterval", typeof(DateRangeInterval), typeof(DateSelecter), new PropertyMetadata(DateRangeInterval.自定义, TimeIntervalPropertyChanged));

        /// <summary>
        /// Shared callback for TimeInterval and Schedual. It ignores its event args and reads the
        /// current property values, which is why the IsFixedInterval callback can call it with
        /// empty args. In non-fixed mode, each case sets only the start, and the end is always the
        /// current shift end, set after the switch.
        /// </summary>
        private static void TimeIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var d2 = d as DateSelecter;
            if (d2 != null)
            {
                if (d2.Schedual == null)
                {
                    // Re-enters IsFixedIntervalPropertyChanged, which sets TimeInterval to 当天 and
                    // may re-enter this method before returning; the check below then sees true
                    // and skips the computation.
                    d2.IsFixedInterval = true;
                }
                if (!d2.IsFixedInterval)
                {
                    d2.CanUserEditTime = false;
                    switch (d2.TimeInterval)
                    {
                        case DateRangeInterval.当班:
                            d2.StartDateTime = d2.Schedual.CurrentClassesStartDate;
                            break;
                        case DateRangeInterval.当天:
                        case DateRangeInterval.近1天:
                            // Both give a 24-hour window ending at the shift end; an end at 08:00
                            // yields a start at 08:00 the previous day.
                            d2.StartDateTime = d2.Schedual.CurrentClassesEndDate.AddDays(-1);
                            break;
                        case DateRangeInterval.本周:
                        case DateRangeInterval.本月:
                        case DateRangeInterval.本年:
                            // 本周, 本月 and 本年 start at the shift end's time on the Monday, the
                            // first of the month or the first of the year of 当天's start.
                            var dayStart = d2.Schedual.CurrentClassesEndDate.AddDays(-1);
                            // 本周 subtracts the days since Monday: (DayOfWeek + 6) % 7 maps Monday
                            // (1) to 0 and Sunday (0) to 6, so a Wednesday (3) goes back 2 days.
                            // 本月 with Day 15 adds -14 to reach the 1st. 本年 with DayOfYear 40 adds
                            // -39 to reach the year's first day. The time of day is kept in all
                            // three cases.
                            d2.StartDateTime = dayStart.AddDays(d2.TimeInterval == DateRangeInterval.本周 ? -(((int)dayStart.DayOfWeek + 6) % 7)
                                : d2.TimeInterval == DateRangeInterval.本月 ? 1 - dayStart.Day : 1 - dayStart.DayOfYear);
                            break;
                        case DateRangeInterval.近3天:
                            d2.StartDateTime = d2.Schedual.CurrentClassesEndDate.AddDays(-3);
                            break;
                        case DateRangeInterval.近1周:
                            d2.StartDateTime = d2.Schedual.CurrentClassesEndDate.AddDays(-7);
                            break;
                        case DateRangeInterval.近1月:
                            // AddMonths clamps to the target month's last day, so an end on day 31
                            // gives a start on day 30 when the previous month has 30 days.
                            d2.StartDateTime = d2.Schedual.CurrentClassesEndDate.AddMonths(-1);
                            break;
                        case DateRangeInterval.近3月:
                            d2.StartDateTime = d2.Schedual.CurrentClassesEndDate.AddMonths(-3);
                            break;
                        case DateRangeInterval.半年:
                            d2.StartDateTime = d2.Schedual.CurrentClassesEndDate.AddMonths(-6);
                            break;
                        case DateRangeInterval.近1年:
                            d2.StartDateTime = d2.Schedual.CurrentClassesEndDate.AddYears(-1);
                            break;
                        // No start is computed: the user-entered StartDateTime stays and editing
                        // is enabled, but the end is still reset to the shift end below.
                        case DateRangeInterval.自定义:
                            d2.CanUserEditTime = true;
                            break;
                    }
                    d2.EndDateTime = d2.Schedual.CurrentClassesEndDate;
                }
            }
        }
    }
}
