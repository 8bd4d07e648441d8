/*
 * Draws one series of per-day points from an XRModel, showing either averages or ranges depending
 * on ChartType, with horizontal lines and labels for the specification and control limits. The
 * caller sets XRModel, through the field or the constructor, and ChartType before calling Refresh,
 * which rebuilds everything. In ranges mode all limit lines and labels are collapsed, and the Y
 * axis is scaled to the data instead of the model's axis bounds.
 */
using SCADA.CommonLib.CommonModel.SPC;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.WpfControl.Charts
{
    /// <summary>
    /// XRChart.xaml 的交互逻辑
    /// </summary>
    public partial class XRChart : UserControl
    {
        /// <summary>
        /// Registered with a default of XType, so a chart with no type set draws averages.
        /// </summary>
        public static readonly DependencyProperty ChartTypeProperty =
          DependencyProperty.Register("ChartType", typeof(XRType), typeof(XRChart),
            new PropertyMetadata(XRType.XType));

        public XRModel XRModel;
        public XRType ChartType
        {
            get { return (XRType)GetValue(ChartTypeProperty); }
            set { SetValue(ChartTypeProperty, value); }
        }
        public XRChart()
        {
            InitializeComponent();
        }


        public XRChart(XRModel xRModel)
        {
            InitializeComponent();
            this.XRModel = xRModel;
        }
        public void Refresh()
        {
            // Invoke runs the body synchronously on the control's UI thread, so Refresh can be
            // called from other threads.
            this.Dispatcher.Invoke(() =>
            {
                // The series object is created once and then cleared on later calls, so each
                // Refresh shows only the current DayCPKList.
                if (Line_AVG.Values == null)
                {
                    Line_AVG.Values = new LiveCharts.ChartValues<double>();
                }
                else
                {
                    Line_AVG.Values.Clear();
                }
                if (XRModel != null)
                {


                    // Sections and their Ele labels take the same five values: the specification
                    // limits come from XRCPK, and the control limits come from the model itself.
                    Section_USL.Value = XRModel.XRCPK.CpuLimit;
                    Section_LSL.Value = XRModel.XRCPK.CplLimit;
                    Section_CL.Value = XRModel.XRCPK.CenterLimit;
                    Section_UCL.Value = XRModel.UCL;
                    Section_LCL.Value = XRModel.LCL;


                    Ele_USL.Y = XRModel.XRCPK.CpuLimit;
                    Ele_LSL.Y = XRModel.XRCPK.CplLimit;
                    Ele_CL.Y = XRModel.XRCPK.CenterLimit;
                    Ele_UCL.Y = XRModel.UCL;
                    Ele_LCL.Y = XRModel.LCL;

                    int j = 1;
                    foreach (var item in XRModel.DayCPKList)
                    {
                        if (ChartType == XRType.XType)
                        {
                            Line_AVG.Values.Add(item.Avg);
                        }
                        else
                        {
                            Line_AVG.Values.Add(item.Range);
                        }
                        j++;
                    }
                }
                if (ChartType == XRType.XType)
                {
                    Section_USL.Visibility = Visibility.Visible;
                    Section_LSL.Visibility = Visibility.Visible;
                    Section_UCL.Visibility = Visibility.Visible;
                    Section_LCL.Visibility = Visibility.Visible;
                    Section_CL.Visibility = Visibility.Visible;

                    Ele_CL.Visibility = Visibility.Visible;
                    Ele_LCL.Visibility = Visibility.Visible;
                    Ele_LSL.Visibility = Visibility.Visible;
                    Ele_UCL.Visibility = Visibility.Visible;
                    Ele_USL.Visibility = Visibility.Visible;
                    AxisY.MaxValue = XRModel?.YAxisMaxVal ?? double.NaN;
                    AxisY.MinValue = XRModel?.YAxisMinVal ?? double.NaN;

                }
                else
                {
                    Section_USL.Visibility = Visibility.Collapsed;
                    Section_LSL.Visibility = Visibility.Collapsed;
                    Section_UCL.Visibility = Visibility.Collapsed;
                    Section_LCL.Visibility = Visibility.Collapsed;
                    Section_CL.Visibility = Visibility.Collapsed;

                    Ele_CL.Visibility = Visibility.Collapsed;
                    Ele_LCL.Visibility = Visibility.Collapsed;
                    Ele_LSL.Visibility = Visibility.Collapsed;
                    Ele_UCL.Visibility = Visibility.Collapsed;
                    Ele_USL.Visibility = Visibility.Collapsed;

                    // The axis runs from 0 to 10% above the largest range; for example, a maximum
                    // range of 0.5 gives an axis maximum of 0.55. With no model or no days the
                    // maximum is left to the chart.
                    AxisY.MaxValue = XRModel?.DayCPKList.Any() == true ? XRModel.DayCPKList.Max(t => t.Range) * 1.1 : double.NaN;
                    AxisY.MinValue = 0;
                }
            });
           


        }
    }
}
