/*
 * Builds a tree control whose whole look comes from templates made in code: a search box above a
 * scrolling item area, and for each MyTreeModel a row with a checkbox, a toggle button, an icon
 * and a name. Typed search text flows into FilterString, and its change callback hands the text to
 * each top-level model. Clicking a row sets CurrentNode, which moves the IsFocused flag from one
 * model to another, and then raises ItemClicked or runs the model's double-click command. The
 * context menu sets the expansion or check state on every top-level model and its children, and an
 * extension method counts an item's TreeViewItem ancestors to give its depth.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using SCADA.CommonCtrl.Converter;
using System.Collections.Generic;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// Tree视图
    /// </summary>
    public class MyTreeView : TreeView
    {
        /// <summary>
        /// Holds the one model treated as current: the setter clears IsFocused on the old model and
        /// sets it on the new one, so at most one model this control tracks has IsFocused true.
        /// Assigning the same model again does nothing, and null is allowed on either side.
        /// </summary>
        public MyTreeModel CurrentNode
        {
            get { return _CurrentNodeModel; }
            set {
                if (value != _CurrentNodeModel)
                {
                    if (_CurrentNodeModel != null)
                        _CurrentNodeModel.IsFocused = false;
                    _CurrentNodeModel = value;
                    if (_CurrentNodeModel != null)
                        _CurrentNodeModel.IsFocused = true;
                }
            }
        }
        MyTreeModel _CurrentNodeModel;
        /// <summary>
        /// Raised after a single click on a row's toggle button, once CurrentNode already points at
        /// the clicked model.
        /// </summary>
        public event EventHandler<MyTreeViewItemClickEventArgs> ItemClicked;
        public MyTreeView()
        {
            // Each of the four menu entries applies one state to the whole tree: expand, collapse,
            // check or uncheck.
            var contexMenu = new ContextMenu();
            var menuItem1 = new MenuItem()
            {
                Header = "全部展开",
                Icon = new Path()
                {
                    Margin = new System.Windows.Thickness(2),
                    Fill = this.Foreground,
                    Opacity=0.7,
                    Stretch = Stretch.Fill, Width = 16, Height = 16
                }
            };
            var menuItem2 = new MenuItem()
            {
                Header = "全部折叠",
                Icon = new Viewbox()
                {
                    Child =new Path()
                    {
                        Margin = new System.Windows.Thickness(2),
                        Fill = this.Foreground,
                        Opacity = 0.7,
                        Stretch = Stretch.Fill,
                    },
                    Width = 16,
                    Height = 16
                }
                
            };
            var menuItem3 = new MenuItem()
            {
                Header = "全部选中",
                Icon = new Path()
                {
                    Margin = new System.Windows.Thickness(2),
                    Fill = this.Foreground,
                    Opacity = 0.7,
                    Stretch = Stretch.Fill, Width = 16, Height = 16
                },
                
            };
            var menuItem4 = new MenuItem()
            {
                Header = "全部取消",
                Icon = new Path()
                {
                    Margin = new System.Windows.Thickness(2),
                    Fill = this.Foreground,
                    Opacity = 0.7,
                    Stretch = Stretch.Fill, Width = 16, Height = 16
                },
                
            };
            menuItem1.Click += MenuItem1_Click;
            menuItem2.Click += MenuItem2_Click;
            menuItem3.Click += MenuItem3_Click;
            menuItem4.Click += MenuItem4_Click;
            contexMenu.Items.Add(menuItem1);
            contexMenu.Items.Add(menuItem2);
            contexMenu.Items.Add(menuItem3);
            contexMenu.Items.Add(menuItem4);
            this.ContextMenu = contexMenu;
            // The control template is a grid. The search box has no row set, so it sits in row 0,
            // and the border holding the items is placed in row 1.
            FrameworkElementFactory mainGrid = new FrameworkElementFactory(typeof(Grid), "mainGrid");

            FrameworkElementFactory g2RowDefinition = new FrameworkElementFactory(typeof(RowDefinition));
            g2RowDefinition.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Star));
            FrameworkElementFactory g2RowDefinition2 = new FrameworkElementFactory(typeof(RowDefinition));
            g2RowDefinition2.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Auto));
            mainGrid.AppendChild(g2RowDefinition);
            mainGrid.AppendChild(g2RowDefinition2);

            // The search box updates FilterString in two ways: the TextChanged handler copies the
            // text, and a two-way binding to the templated parent's FilterString does the same.
            // Because the property only calls its change callback when the value actually changes,
            // the second write of the same text does not filter again.
            FrameworkElementFactory searchText = new FrameworkElementFactory(typeof(SmartTextBox), "searchText");
            searchText.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(TextBox_TextChanged));
            searchText.SetBinding(TextBox.TextProperty, new Binding("FilterString")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent),
                Mode = BindingMode.TwoWay,
            });
            mainGrid.AppendChild(searchText);

            // Each generated TreeViewItem takes its IsExpanded from the model's IsExpanded,
            // two-way, so expanding by hand writes back to the model and setting the model expands
            // the row.
            var itemStyle = new System.Windows.Style()
            {
                TargetType = typeof(TreeViewItem)
            };
            itemStyle.Setters.Add(new Setter()
            {
                Property = TreeViewItem.IsExpandedProperty,
                Value = new Binding("IsExpanded")
                {
                    Mode = BindingMode.TwoWay
                }
            });
            // A container whose model sets Visibility to Collapsed hides its whole subtree too,
            // since the child items are drawn inside that container.
            itemStyle.Setters.Add(new Setter()
            {
                Property = TreeViewItem.VisibilityProperty,
                Value = new Binding("Visibility")
                {
                    Mode = BindingMode.TwoWay,
                }
            });
            this.ItemContainerStyle = itemStyle;
            // Children supplies the nested items, so the same template is reused at every depth.
            var template = new HierarchicalDataTemplate()
            { DataType = typeof(MyTreeModel), ItemsSource = new Binding("Children") };
            #region 构建item样式模板
            // The outer panel also binds to the model's Visibility, so a hidden model leaves no
            // content behind even inside its container.
            var template11 = new FrameworkElementFactory(typeof(StackPanel)) { Name = "staTree" };
            template11.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            template11.SetBinding(StackPanel.VisibilityProperty, new Binding("Visibility"));
            template11.SetValue(StackPanel.MarginProperty, new Thickness(0, 0, 0, 0));

            var template1 = new FrameworkElementFactory(typeof(StackPanel));
            template1.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            
            // The toggle button is the clickable part of each row. Its checked state mirrors
            // IsFocused, which is how the current node is shown.
            FrameworkElementFactory template2 = new FrameworkElementFactory(typeof(ToggleButton));
            template2.SetBinding(ToggleButton.IsEnabledProperty, new Binding("IsEnable"));
            template2.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsFocused"));
            Style style = new Style() { TargetType = typeof(ToggleButton) };
            // The transparent background and border remove the button look. The trigger further
            // down can still paint the background, because a template trigger setter wins over a
            // style setter.
            style.Setters.Add(new Setter() { Property = ToggleButton.BackgroundProperty, Value = Brushes.Transparent });
            style.Setters.Add(new Setter() { Property = ToggleButton.BorderBrushProperty, Value = Brushes.Transparent });
            template2.SetValue(ToggleButton.StyleProperty, style);
            // ButtonBase runs ClickCommand on every click, alongside the Click handler below.
            template2.SetBinding(ToggleButton.CommandProperty, new Binding("ClickCommand"));
            // Finds the model through the button's DataContext, makes it current and passes it as
            // the parameter to its DoubleClickCommand if one is set.
            template2.AddHandler(Control.MouseDoubleClickEvent, new MouseButtonEventHandler((s, e) =>
             {
                 CurrentNode = (s as Control).DataContext == null ? null : ((s as Control).DataContext as MyTreeModel);
                 CurrentNode.DoubleClickCommand?.Execute(CurrentNode);
             }));
            // Makes the clicked row's model current before raising ItemClicked, so handlers see
            // the clicked model both in the event args and in CurrentNode.
            template2.AddHandler(Button.ClickEvent, new RoutedEventHandler((s,e)=>
            {
                CurrentNode = (s as Control).DataContext == null ? null : ((s as Control).DataContext as MyTreeModel);
                if (CurrentNode != null)
                    CurrentNode.IsFocused = true;
                ItemClicked?.Invoke(this, new MyTreeViewItemClickEventArgs() { ClickedItem = CurrentNode });
            }));
            template2.Name = "contentBlock";

            FrameworkElementFactory template3 = new FrameworkElementFactory(typeof(StackPanel));
            template3.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            //text
            FrameworkElementFactory imageTemplate = new FrameworkElementFactory(typeof(ContentControl));
            // The icon is shown as content, so the model may supply any visual or object that a
            // ContentControl can present.
            imageTemplate.SetBinding(ContentControl.ContentProperty, new Binding("Icon"));
            imageTemplate.SetValue(ContentControl.MarginProperty, new Thickness(5, 2, 5, 2));
            FrameworkElementFactory template3_1 = new FrameworkElementFactory(typeof(TextBlock));
            template3_1.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            template3.AppendChild(imageTemplate);
            template3.AppendChild(template3_1);
            template2.AppendChild(template3);
            // The checkbox sits to the left of the button. It binds two-way by default to the
            // model's IsChecked and is hidden when CanChecked is false.
            var tvTemplate = new FrameworkElementFactory(typeof(CheckBox));
            tvTemplate.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChecked"));
            tvTemplate.SetBinding(CheckBox.IsEnabledProperty, new Binding("IsEnable"));
            tvTemplate.SetBinding(CheckBox.VisibilityProperty, new Binding("CanChecked")
            {
                Converter =new BoolToVisibilityConverter()
            });
            tvTemplate.SetValue(CheckBox.VerticalAlignmentProperty, VerticalAlignment.Center);
            template1.AppendChild(tvTemplate);
            template1.AppendChild(template2);
            template11.AppendChild(template1);
            //item赋值模板
            template.VisualTree = template11;
            
            #endregion
            #region 构建数据模板
            // The border takes its brush, thickness, background and padding from the tree control
            // itself, so values set on MyTreeView style the item area.
            FrameworkElementFactory borderTemplate = new FrameworkElementFactory(typeof(Border), "border");
            borderTemplate.SetBinding(Border.BorderBrushProperty,
                new Binding("BorderBrush") { RelativeSource =new RelativeSource( RelativeSourceMode.TemplatedParent)});
            borderTemplate.SetBinding(Border.BorderThicknessProperty,
                new Binding("BorderThickness") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            borderTemplate.SetBinding(Border.BackgroundProperty,
                new Binding("Background") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            borderTemplate.SetBinding(Border.PaddingProperty,
                new Binding("Padding") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            borderTemplate.SetValue(Grid.RowProperty, 1);
            mainGrid.AppendChild(borderTemplate);
            // The ItemsPresenter inside the ScrollViewer is where the TreeView places its
            // generated items, so it must stay inside the template.
            var viewTemplate = new FrameworkElementFactory(typeof(ScrollViewer), "Bd");
            var childTemplate = new FrameworkElementFactory(typeof(ItemsPresenter), "_tv_scrollviewer_");

            viewTemplate.AppendChild(childTemplate);
            borderTemplate.AppendChild(viewTemplate);
            // A checked model gets a silver background on its toggle button, found by the template
            // name "contentBlock".
            DataTrigger trigger = new DataTrigger()
            {
                Binding = new Binding("IsChecked"),
                Value = true
            };
            trigger.Setters.Add(new Setter()
            {
                TargetName = "contentBlock",
                Property = BackgroundProperty,
                Value = Brushes.Silver
            });
            var coretrigger = new DataTrigger()
            {
                Binding = new Binding("IsFocused"),
                Value = true
            };

            template.Triggers.Add(trigger);
            this.ItemTemplate = template;
            #endregion
            // Replacing the whole template means the standard TreeView look is gone, and only the
            // parts built above are shown.
            var tempTrigger = new ControlTemplate() { TargetType = typeof(MyTreeView) };
            tempTrigger.VisualTree = mainGrid;
            this.Template = tempTrigger;
            // A fully transparent brush under the system highlight key, scoped to this control,
            // stops the default highlight colour from showing on items that use that key.
            this.Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush
            {
                Color = Colors.Green,
                Opacity=0,
            });
        }

        /// <summary>
        /// Copies the typed text into FilterString. A sender of any other type is ignored.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var view = sender as SmartTextBox;
            if (view != null)
            {
                FilterString = view.Text;
            }
        }

        /// <summary>
        /// The filter text, default empty. Every change reaches SetFilter through
        /// FilterStringPropertyChanged, whether it comes from code, a binding or the search box.
        /// </summary>
        public string FilterString
        {
            get { return (string)GetValue(FilterStringProperty); }
            set { SetValue(FilterStringProperty, value); }
        }

        // Using a DependencyProperty as the backing store for FilterString.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FilterStringProperty =
            DependencyProperty.Register("FilterString", typeof(string), typeof(MyTreeView),
            new PropertyMetadata("", new PropertyChangedCallback(FilterStringPropertyChanged)));

        /// <summary>
        /// Calls SetFilter with the new value. Resetting the same value never gets here, because
        /// the property system only calls back on a real change.
        /// </summary>
        private static void FilterStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = (MyTreeView)d;
            tree.SetFilter((string)e.NewValue);
        }

        private void MenuItem1_Click(object sender, RoutedEventArgs e)
        {
             ChildExpaned(true);
        }

        private void MenuItem2_Click(object sender, RoutedEventArgs e)
        {
             ChildExpaned(false);
        }

        private void MenuItem3_Click(object sender, RoutedEventArgs e)
        {
            ChildCheck(true);
        }

        private void MenuItem4_Click(object sender, RoutedEventArgs e)
        {
            ChildCheck(false);
        }

        /// <summary>
        /// Sets IsExpanded on each top-level model and asks it to apply the same value to its
        /// children.
        /// </summary>
        void ChildExpaned(bool IsExpaned)
        {
            // The exact runtime type must be List<MyTreeModel>. Any other collection, even one
            // holding MyTreeModel items, leaves the tree unchanged.
            if (this.ItemsSource != null && this.ItemsSource.GetType()==typeof(List<MyTreeModel>))
            {
                (this.ItemsSource as List<MyTreeModel>).ForEach((t) => 
                {
                    t.IsExpanded = IsExpaned;
                    t.SetChildrenExpanded(IsExpaned);
                });
            }
        }

        /// <summary>
        /// Works like ChildExpaned with the same exact-type check, but sets IsChecked and calls
        /// SetChildrenChecked on each top-level model.
        /// </summary>
        void ChildCheck(bool IsCheck)
        {
            if (this.ItemsSource != null && this.ItemsSource.GetType() == typeof(List<MyTreeModel>))
            {
                (this.ItemsSource as List<MyTreeModel>).ForEach((t) =>
                {
                    t.IsChecked = IsCheck;
                    t.SetChildrenChecked(IsCheck);
                });
            }
        }

        /// <summary>
        /// 设置过滤名称
        /// </summary>
        /// <param name="filterStr"></param>
        public void SetFilter(string filterStr)
        {
            // Here any IList<MyTreeModel> source is accepted. Only the top-level models receive
            // the text, and a null or other source is skipped without error.
            var list = this.ItemsSource as IList<MyTreeModel>;
            if (list!=null)
            {
                foreach (MyTreeModel model in list)
                {
                    model.FilterString = filterStr;
                }
            }
        }
    }

    /// <summary>
    /// Carries the model that was current when ItemClicked was raised. It is null if the clicked
    /// button had no MyTreeModel context.
    /// </summary>
    public class MyTreeViewItemClickEventArgs : EventArgs
    {
        public MyTreeModel ClickedItem{get;set;}
    }

    /// <summary>
    /// MyTreeView扩展对象
    /// </summary>
    public static class TreeViewItemExt
    {
        /// <summary>
        /// 返回TreeViewItem当前层级
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static int GetDepth(this TreeViewItem item)
        {
            // Counts how many TreeViewItem containers enclose this one in the visual tree. A
            // top-level item returns 0, and an item under a parent that is itself under a
            // top-level item returns 2.
            TreeViewItem parent;
            int depth = 0;
            // Each pass climbs from the last found item to the next TreeViewItem above it, and the
            // loop ends when none is left.
            while ((parent = item.GetAncestor<TreeViewItem>()) != null)
            {
                item = parent;
                depth++;
            }
            return depth;
        }
    }
    internal static class VisualTreeEx
    {
        /// <summary>
        /// Walks up the visual parents and returns the nearest one of type T, or null when the root
        /// is reached. The starting object is never returned, because the first step moves to its
        /// parent before any test.
        /// </summary>
        public static T GetAncestor<T>(this DependencyObject source) where T : DependencyObject
        {
            do { source = VisualTreeHelper.GetParent(source); }
            while (source != null && !(source is T));
            return source as T;
        }
    }
}
