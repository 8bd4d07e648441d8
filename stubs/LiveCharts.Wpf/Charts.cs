// Stand-in for LiveCharts and LiveCharts.Wpf (one assembly here, named LiveCharts.Wpf): the chart,
// series, axis, section and visual-element types with the members 002_SCADACommonCtrl sets. They
// hold the values and settings; nothing is plotted.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts
{
    public interface IChartValues : System.Collections.IList { }

    public class ChartValues<T> : ObservableCollection<T>, IChartValues
    {
        public void AddRange(IEnumerable<T> values)
        {
            foreach (var v in values)
                Add(v);
        }
    }

    public class SeriesCollection : ObservableCollection<Wpf.Series> { }
}

namespace LiveCharts.Wpf
{
    public abstract class Series : FrameworkElement
    {
        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register("Values", typeof(IChartValues), typeof(Series));
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(Series));
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(Series));
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(Series), new PropertyMetadata(0d));
        public static readonly DependencyProperty StrokeDashArrayProperty =
            DependencyProperty.Register("StrokeDashArray", typeof(DoubleCollection), typeof(Series));
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(Series));
        public static readonly DependencyProperty ScalesYAtProperty =
            DependencyProperty.Register("ScalesYAt", typeof(int), typeof(Series), new PropertyMetadata(0));

        public IChartValues Values { get => (IChartValues)GetValue(ValuesProperty); set => SetValue(ValuesProperty, value); }
        public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
        public DoubleCollection StrokeDashArray { get => (DoubleCollection)GetValue(StrokeDashArrayProperty); set => SetValue(StrokeDashArrayProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public int ScalesYAt { get => (int)GetValue(ScalesYAtProperty); set => SetValue(ScalesYAtProperty, value); }
    }

    public class ColumnSeries : Series { }

    public class LineSeries : Series
    {
        public static readonly DependencyProperty LineSmoothnessProperty =
            DependencyProperty.Register("LineSmoothness", typeof(double), typeof(LineSeries), new PropertyMetadata(0.7));
        public static readonly DependencyProperty PointGeometrySizeProperty =
            DependencyProperty.Register("PointGeometrySize", typeof(double), typeof(LineSeries), new PropertyMetadata(8d));

        public double LineSmoothness { get => (double)GetValue(LineSmoothnessProperty); set => SetValue(LineSmoothnessProperty, value); }
        public double PointGeometrySize { get => (double)GetValue(PointGeometrySizeProperty); set => SetValue(PointGeometrySizeProperty, value); }
    }

    public class AxesCollection : ObservableCollection<Axis> { }

    public class SectionsCollection : ObservableCollection<AxisSection> { }

    public class VisualElementsCollection : ObservableCollection<VisualElement> { }

    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty LabelsProperty =
            DependencyProperty.Register("Labels", typeof(IList<string>), typeof(Axis));
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(Axis));

        public IList<string> Labels { get => (IList<string>)GetValue(LabelsProperty); set => SetValue(LabelsProperty, value); }
        public double MaxValue { get => (double)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
        public double MinValue { get => (double)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        /// <summary>
        /// Sections is a plain property here, whereas LiveCharts makes it a dependency property, so
        /// it cannot be the target of a binding or style.
        /// </summary>
        public SectionsCollection Sections { get; set; } = new SectionsCollection();
    }

    public class AxisSection : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(AxisSection), new PropertyMetadata(0d));
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(AxisSection));
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(AxisSection), new PropertyMetadata(0d));

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    }

    /// <summary>An element placed on the chart at data point (X, Y).</summary>
    public class VisualElement : FrameworkElement
    {
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(VisualElement), new PropertyMetadata(0d));
        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(VisualElement), new PropertyMetadata(0d));

        public double X { get => (double)GetValue(XProperty); set => SetValue(XProperty, value); }
        public double Y { get => (double)GetValue(YProperty); set => SetValue(YProperty, value); }
        public UIElement UIElement { get; set; }
    }

    public class CartesianChart : Control
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register("Series", typeof(SeriesCollection), typeof(CartesianChart));

        public SeriesCollection Series { get => (SeriesCollection)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
        /// <summary>
        /// AxisX, AxisY and VisualElements are plain properties here, while LiveCharts registers
        /// them as dependency properties. Bindings or styles that target them therefore do not work
        /// with this stub.
        /// </summary>
        public AxesCollection AxisX { get; set; } = new AxesCollection();
        public AxesCollection AxisY { get; set; } = new AxesCollection();
        public VisualElementsCollection VisualElements { get; set; } = new VisualElementsCollection();
    }
}
