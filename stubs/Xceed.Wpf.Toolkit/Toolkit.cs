// Stand-in for Extended.Wpf.Toolkit (Xceed.Wpf.Toolkit): DateTimePicker, CheckComboBox and Zoombox,
// with the members 002_SCADACommonCtrl calls. They hold the value, the selection and the scale;
// their templates (drop-downs, calendars, pan and zoom) are not rebuilt.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.Primitives;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Zoombox")]

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat { FullDateTime, LongDate, LongTime, MonthDay, RFC1123, ShortDate, ShortTime, SortableDateTime, UniversalSortableDateTime, YearMonth, Custom }

    public class DateTimePicker : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(DateTimeFormat), typeof(DateTimePicker), new PropertyMetadata(DateTimeFormat.FullDateTime));
        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register("FormatString", typeof(string), typeof(DateTimePicker));

        public DateTime? Value { get => (DateTime?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public DateTimeFormat Format { get => (DateTimeFormat)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public string FormatString { get => (string)GetValue(FormatStringProperty); set => SetValue(FormatStringProperty, value); }
    }

    public class CheckComboBox : ItemsControl
    {
        public CheckComboBox()
        {
            var items = new ObservableCollection<object>();
            items.CollectionChanged += (s, e) =>
            {
                foreach (var o in (IEnumerable)e.NewItems ?? new object[0])
                    ItemSelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(o, true));
                foreach (var o in (IEnumerable)e.OldItems ?? new object[0])
                    ItemSelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(o, false));
            };
            SelectedItems = items;
        }

        public IList SelectedItems { get; }

        public event ItemSelectionChangedEventHandler ItemSelectionChanged;

        public void SelectAll()
        {
            foreach (var item in Items)
                if (!SelectedItems.Contains(item))
                    SelectedItems.Add(item);
        }
    }
}

namespace Xceed.Wpf.Toolkit.Primitives
{
    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public ItemSelectionChangedEventArgs(object item, bool isSelected) { Item = item; IsSelected = isSelected; }
        public object Item { get; }
        public bool IsSelected { get; }
    }
}

namespace Xceed.Wpf.Toolkit.Zoombox
{
    public class Zoombox : ContentControl
    {
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(Zoombox), new PropertyMetadata(1d));

        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }

        /// <summary>The real control pans the content to the middle of its viewport; here there is no viewport.</summary>
        public void CenterContent() { }
    }
}
