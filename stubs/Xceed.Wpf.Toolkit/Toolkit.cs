// Stand-in for Extended.Wpf.Toolkit (Xceed.Wpf.Toolkit): DateTimePicker, CheckComboBox and Zoombox,
// with the members 002_SCADACommonCtrl calls. They hold the value, the selection and the scale, and
// their templates (Themes/Generic.xaml) are the smallest that show and edit them: a text box for
// the value, a drop-down of check boxes, the content scaled in a scroll viewer. No calendar or
// spinner, no panning by mouse.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.Primitives;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Zoombox")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// DateTimeFormat lists the names this stub accepts for Format; the stub's own code never reads
    /// Format or FormatString.
    /// </summary>
    public enum DateTimeFormat { FullDateTime, LongDate, LongTime, MonthDay, RFC1123, ShortDate, ShortTime, SortableDateTime, UniversalSortableDateTime, YearMonth, Custom }

    public class DateTimePicker : Control
    {
        static DateTimePicker() { DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePicker), new FrameworkPropertyMetadata(typeof(DateTimePicker))); }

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

    /// <summary>Each item stands in a CheckBox that is checked while the item is in SelectedItems.</summary>
    public class CheckComboBox : ItemsControl
    {
        static CheckComboBox() { DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckComboBox), new FrameworkPropertyMetadata(typeof(CheckComboBox))); }

        public CheckComboBox()
        {
            var items = new ObservableCollection<object>();
            items.CollectionChanged += (s, e) =>
            {
                foreach (var o in (IEnumerable)e.NewItems ?? new object[0])
                {
                    if (ItemContainerGenerator.ContainerFromItem(o) is CheckBox box) box.IsChecked = true;
                    ItemSelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(o, true));
                }
                foreach (var o in (IEnumerable)e.OldItems ?? new object[0])
                {
                    if (ItemContainerGenerator.ContainerFromItem(o) is CheckBox box) box.IsChecked = false;
                    ItemSelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(o, false));
                }
            };
            SelectedItems = items;
        }

        protected override DependencyObject GetContainerForItemOverride() => new CheckBox();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is CheckBox;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var box = (CheckBox)element;
            box.IsChecked = SelectedItems.Contains(item);
            box.Checked += (s, e) => { if (!SelectedItems.Contains(item)) SelectedItems.Add(item); };
            box.Unchecked += (s, e) => SelectedItems.Remove(item);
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
        static Zoombox() { DefaultStyleKeyProperty.OverrideMetadata(typeof(Zoombox), new FrameworkPropertyMetadata(typeof(Zoombox))); }

        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(Zoombox), new PropertyMetadata(1d));

        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }

        /// <summary>Scrolls the template's viewport (PART_Viewport) to the middle of the scaled content.</summary>
        public void CenterContent()
        {
            // Before the template is applied, or when it has no ScrollViewer named PART_Viewport,
            // this stub does nothing.
            if (Template?.FindName("PART_Viewport", this) is ScrollViewer viewport)
            {
                viewport.ScrollToHorizontalOffset(viewport.ScrollableWidth / 2);
                viewport.ScrollToVerticalOffset(viewport.ScrollableHeight / 2);
            }
        }
    }

    /// <summary>The Zoombox's viewport: a ScrollViewer that leaves the mouse wheel to the Zoombox's handlers.</summary>
    public class ZoomboxViewport : ScrollViewer
    {
        /// <summary>
        /// ScrollViewer itself scrolls on the wheel and marks the event handled; this empty
        /// override leaves it unhandled, so it keeps bubbling up to the Zoombox.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e) { }
    }
}
