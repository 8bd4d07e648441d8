/*
 * Fills an averages chart, a ranges chart and a normal-distribution chart from one XRModel. It
 * then splits the Y axis span into equal-width groups and records, for each group, how many raw
 * data values fall in it and the normal-distribution value at its upper edge. The two XRChart
 * controls get their type and model before their Refresh calls, because Refresh reads both.
 */
using SCADA.CommonLib.CommonModel.SPC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SCADA.CommonCtrl.WpfControl.Charts
{
    /// <summary>
    /// SPCChart.xaml 的交互逻辑
    /// </summary>
    public partial class SPCChart : BaseUserControl
    {
        XRModel XrModel {
            get;
            set;
        }

        CPKChart chart { get; set; }
        public SPCChart()
        {
            InitializeComponent();
        }

        List<CpkLineGroupItem> firstJumpGroupList = new List<CpkLineGroupItem>();

        public void Refresh(XRModel model)
        {
            this.DataContext = model;
            XrModel = model;
            XChart.ChartType = XRType.XType;
            XChart.XRModel = model;
            RChart.ChartType= XRType.RType;
            RChart.XRModel = model;
            chart = new CPKChart(model.Data, new SCADA.CommonLib.CommonModel.SPC.SPCConfig() { 
                 HiLimit=model.XRCPK.HiLimit,
                  LowLimit=model.XRCPK.LowLimit
                
            });
            chart.Title = model.ProjectName + "正态分布图";
            Chart_CPK.Content = chart;
            int groupCount = 20;
            // Twenty equal widths across the axis; with a minimum of 10 and a maximum of 12, each
            // group is 0.1 wide.
            double groupDistance = (model.YAxisMaxVal - model.YAxisMinVal) / groupCount;
            // Cleared so that a repeated Refresh does not add groups to those from the previous
            // call.
            firstJumpGroupList.Clear();
            // i runs from -2 to 20, giving 23 groups, so the first groups lie below the axis
            // minimum; with the numbers above, i = -2 spans 9.7 to 9.8.
            for (int i = -2; i <= groupCount; i++)
            {
                firstJumpGroupList.Add(new CpkLineGroupItem() { 
                      GroupName= model.YAxisMinVal+ groupDistance * i,
                      GroupStartVale = model.YAxisMinVal + groupDistance * (i-1),
                      GroupEndValue = model.YAxisMinVal + groupDistance * i
                });
            }

            XChart.Refresh();
            RChart.Refresh();
          
                foreach (CpkLineGroupItem item in firstJumpGroupList)
                {
                    item.Frequence = XrModel.Data.Count(t => item.IsGroupValue(t));
                    // The distribution value is taken at GroupName, which equals the group's end
                    // value.
                    item.NORMDIST = XrModel.XRCPK.GetNormDist(Convert.ToDouble(item.GroupName));
                }
        }
    }
}
