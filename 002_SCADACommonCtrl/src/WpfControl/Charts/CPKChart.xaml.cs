/*
 * Builds a process-capability chart with frequency columns and a dashed curve on a second Y axis.
 * The constructor binds each series' Values to this control's own properties and sets the chart's
 * DataContext to the control, so the XAML bindings for SeriesCollection and Labels resolve. It
 * then computes the chart points from the measurements and config and fills the values and labels.
 * All of this must run after InitializeComponent creates Chart.
 */
using LiveCharts;
using LiveCharts.Wpf;
using SCADA.CommonLib.CommonModel.SPC;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace SCADA.CommonCtrl.WpfControl.Charts
{
    /// <summary>
    /// CPKChart.xaml 的交互逻辑
    /// </summary>
    public partial class CPKChart : UserControl, INotifyPropertyChanged
    {
        private SeriesCollection _SeriesCollection;
        private ColumnSeries SeriesA { get; set; }
        private LineSeries LineSeries { get; set; }
        //数据
        private ChartValues<double> _ColumnAValues = new ChartValues<double>();
        private ChartValues<double> _LineValues = new ChartValues<double>();
        private List<string> _Labels;
        //标题
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(CPKChart), new PropertyMetadata(""));
        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public CPKChart(IEnumerable<double> source, SPCConfig config) 
        {
            this.InitializeComponent();
            //设置图表属性
            //初始化序列集合
            SeriesA = new ColumnSeries()
            {
                Fill = new LinearGradientBrush(
                    new GradientStopCollection()
                    {
                        new GradientStop(Color.FromArgb(255, 169, 110, 242), 0), 
                        new GradientStop(Color.FromArgb(255, 125, 36, 236), 1), 
                    },
                    new System.Windows.Point(0.5, 0),//这是渐变的起始坐标  
                    new System.Windows.Point(0.5, 1)),
            };
            // The binding's Source is this control rather than the DataContext, so the columns
            // follow whatever list ColumnAValues holds, even if it is replaced later.
            SeriesA.SetBinding(Series.ValuesProperty, new Binding("ColumnAValues") { Source = this });
            // ScalesYAt = 1 places the curve on AxisY2, the second Y axis, giving it a scale
            // separate from the columns. LineSmoothness 0 draws straight segments between points.
            // A single dash value of 3 makes dash and gap each 3 stroke widths long, which is 6 px
            // at thickness 2.
            LineSeries = new LineSeries()
            {
                ScalesYAt = 1,
                   //圆滑度
                   LineSmoothness = 0,
                   StrokeThickness = 2,
                   StrokeDashArray = new System.Windows.Media.DoubleCollection(new List<double>() {  3 }),
                   Fill = System.Windows.Media.Brushes.Transparent
               };
            LineSeries.SetBinding(Series.ValuesProperty, new Binding("LineValues") { Source = this });
            // Nothing listens yet when this is assigned; the chart picks up the collection once
            // DataContext is set below.
            SeriesCollection = new SeriesCollection {
                SeriesA,
                LineSeries
            };
            //预绑定
            Chart.DataContext = this;
            
            var spcModel = new SPCSimpleInfo(source, config);
            // Both lists are cleared and refilled in place, so the setters raise nothing and the
            // series see the change through the lists' own collection events.
            ColumnAValues.Clear();
            // Both series draw from the same chart points, so the columns and the curve have equal
            // length and line up bar by bar.
            ColumnAValues.AddRange(spcModel.ChartPoints.Select(t => (double)t.Frequence));
            LineValues.Clear();
            LineValues.AddRange(spcModel.ChartPoints.Select(t => (double)t.NormDists));
            // Each point gets one label with one decimal place, so 12.34 becomes "12.3".
            Labels = spcModel.ChartPoints.Select(t => t.Label.ToString("F1")).ToList();
        }
        /// <summary>
        /// SeriesCollection
        /// </summary>
        public SeriesCollection SeriesCollection
        {
            get { return _SeriesCollection; }
            set
            {
                // Only references are compared, so assigning the same instance again raises no
                // notification.
                if (value != _SeriesCollection)
                {
                    _SeriesCollection = value;
                    OnPropertyChanged("SeriesCollection");
                }
            }
        }
        /// <summary>
        /// 数据一
        /// </summary>
        public ChartValues<double> ColumnAValues
        {
            get { return _ColumnAValues; }
            set
            {
                if (value != _ColumnAValues)
                {
                    _ColumnAValues = value;
                    OnPropertyChanged("ColumnAValues");
                }
            }
        }
        /// <summary>
        /// 折线数据
        /// </summary>
        public ChartValues<double> LineValues
        {
            get { return _LineValues; }
            set
            {
                if (value != _LineValues)
                {
                    _LineValues = value;
                    OnPropertyChanged("LineValues");
                }
            }
        }
        /// <summary>
        /// 标签
        /// </summary>
        public List<string> Labels
        {
            get { return _Labels; }
            set
            {
                if (value != _Labels)
                {
                    _Labels = value;
                    OnPropertyChanged("Labels");
                }
            }
        }
        /// <summary>
        /// 属性接口
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string info)
        {
            // With no subscribers the event is null, and the change goes unannounced.
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
