/*
 * Turns the per-unit choices held by the view model into a Quartz-style cron expression and
 * previews when it will fire. The generate button reads the second, minute, hour and weekday
 * models and writes the expression to the text box. The preview button parses whatever the text
 * box holds, so hand edits are honoured, and lists the next twenty run times. SetCronStr lets a
 * host preload an expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// Interaction logic for CronConfigView.xaml
    /// </summary>
    public partial class CronConfigView : UserControl
    {
        public string CronStr { get; private set; }
        /// <summary>
        /// The view binds to this instance, so the unit models that GetCronString reads reflect the
        /// user's current selections.
        /// </summary>
        CronConfigViewModel cronConfigViewModel = new CronConfigViewModel();
        public CronConfigView()
        {
            InitializeComponent();
            this.DataContext = cronConfigViewModel;
        }
        private string GetCronString()
        {
            string cron = "";
            var modelList = new List<BaseTimeItemConfigModel>() {
                this.cronConfigViewModel.SecondModel,
                this.cronConfigViewModel.MinuteModel,
                this.cronConfigViewModel.HourModel,
                this.cronConfigViewModel.WeekModel
            };
            // Fields are seconds, minutes, hours, day-of-month, month and weekday; day-of-month is
            // fixed to "?" and month to "*". For example, every unit set to Every gives "* * * ? *
            // *".
            string format = "{0} {1} {2} ? * {3}";
            // One entry is added per model in seconds, minutes, hours, weekday order, matching the
            // placeholders of the format.
            List<string> strList = new List<string>();
            foreach (var model in modelList)
            {
                if (model == null)
                {
                    strList.Add("*");
                    continue;
                };
                switch (model.ExcuteKind)
                {
                    case TimeExcuteKind.Every:
                        strList.Add("*");
                        break;
                    case TimeExcuteKind.Period:
                        strList.Add($"{model.CronRangeModel.Val1}-{model.CronRangeModel.Val2}");
                        break;
                    case TimeExcuteKind.Range:
                        strList.Add($"{model.CronRangeModel.Val1}/{model.CronRangeModel.Val2}");
                        break;
                    case TimeExcuteKind.Limit:
                        if (model is WeekModel)
                        {
                            // Weekday positions are shifted by one, so ticking the first and third
                            // boxes gives "1,3".
                            strList.Add(string.Join(",", model.MulUnitSelector.IsSelected.Select((t, index) => new { Val = t, Index = index }).Where(t => t.Val).Select(t => t.Index + 1)));
                        }
                        else
                        {
                            // Positions are used as-is, so ticking the first and third boxes gives
                            // "0,2".
                            strList.Add(string.Join(",", model.MulUnitSelector.IsSelected.Select((t, index) => new { Val = t, Index = index }).Where(t => t.Val).Select(t => t.Index)));
                        }
                        break;
                }
            }
            cron = string.Format(format, strList.ToArray());
            return cron;
        }

        private void IconButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The preview uses the text box rather than the generated string, so an expression
                // typed by hand is also previewed.
                this.CronStr = this.Txt_Cron.Text;
                var nextTime = QuartzHelper.GetNextExcuteTime(CronStr, 20);
                this.Rich_ExcutePlan.Document.Blocks.Clear();
                foreach (var time in nextTime)
                {
                    Rich_ExcutePlan.Document.Blocks.Add(new Paragraph(new Run()
                    {
                        Text = time.ToLocalTime().ToString("yyyy/MM/dd dddd tt hh:mm:ss")
                    })
                    { LineHeight=1.5});
                }

            }
            catch (Exception ex)
            {
                // A parse or scheduling failure is reported in a message box rather than left to
                // propagate.
                MessageBox.Show(ex.ToString());
            }
        }

        private void Btn_Gen_Click(object sender, RoutedEventArgs e)
        {
            this.CronStr = this.GetCronString();
            this.Txt_Cron.Text = this.CronStr;
        }
        /// <summary>
        /// Fills a unit's panel with one check box per value, each bound to its place in
        /// MulUnitSelector.IsSelected (weekdays captioned 1-7, as GetCronString writes them). The
        /// tabs share one template, so the boxes are made again for each unit the panel shows.
        /// </summary>
        private void UnitValues_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var panel = (Panel)sender;
            panel.Children.Clear();
            if (!(e.NewValue is BaseTimeItemConfigModel model))
                return;
            for (int i = 0; i < model.MulUnitSelector.IsSelected.Count; i++)
            {
                var box = new CheckBox { Content = model is WeekModel ? i + 1 : i, Width = 44, Margin = new Thickness(2) };
                box.SetBinding(CheckBox.IsCheckedProperty, new Binding($"MulUnitSelector.IsSelected[{i}]"));
                panel.Children.Add(box);
            }
        }
        public void SetCronStr(string cronString)
        {
            this.CronStr = cronString;
            this.Txt_Cron.Text = cronString;
        }
    }
}
