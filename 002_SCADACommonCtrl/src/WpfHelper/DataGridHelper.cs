/*
 * Extension helpers for WPF grids and text boxes. GetCell finds a row container, then
 * GetDataGridCell searches the row's visual tree with GetVisualChild for the cells presenter and
 * picks the cell by column index. Both return null when the container has not been generated, as
 * can happen with virtualized rows. The two validation helpers give a TextBox a new style whose
 * trigger shows the first validation error as its tooltip. AddValidationRules also adds the given
 * rules to the TextBox's Text binding.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace SCADA.CommonCtrl.WpfHelper
{
    public static class DataGridHelper
    {
        public static DataGridCell GetCell(this DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            DataGridCell cell = null;
            // ContainerFromIndex returns null for rows that have no container, so a second lookup
            // follows.
            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null)
            {
                // Walks every item and keeps the container of the item whose IndexOf equals
                // rowIndex. With duplicate items, IndexOf gives the first position, so later
                // copies never match.
                foreach (var item in dataGrid.Items)
                {
                    DataGridRow r = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(item);
                    if (dataGrid.Items.IndexOf(item) == rowIndex)
                    {
                        row = r;
                        break;
                    }
                }
            }
            if (row != null)
            {
                // A row that is still null here leaves the result null.
                cell = row.GetDataGridCell(columnIndex);
            }

            return cell;
        }

        public static DataGridCell GetDataGridCell(this DataGridRow row, int columnIndex)
        {
            // The row's template must already be applied. Otherwise no presenter is found to ask
            // for cells.
            DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
            DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            if (cell == null)
            {
                // Fallback for when index lookup gives no container. It matches only items that
                // are cells themselves and whose container index equals columnIndex.
                foreach (object item in presenter.Items)
                {
                    if (item is DataGridCell c && presenter.ItemContainerGenerator.IndexFromContainer(c) == columnIndex)
                    {
                        cell = c;
                        break;
                    }
                }
            }
            return cell;
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first descendant of type T. It gives null
        /// for a null root or when nothing matches.
        /// </summary>
        private static T GetVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    // A matching child is returned before its own children are searched, so the
                    // outermost match wins.
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    else
                    {
                        T childItem = GetVisualChild<T>(child);
                        if (childItem != null) return childItem;
                    }
                }
            }
            return null;
        }
        public static void AddValidationRules(this DependencyObject obj, List<ValidationRule> rules)
        {
            // A null or empty rule list leaves the object and its style unchanged.
            if (rules == null || rules?.Count == 0)
                return;
            // Only TextBox targets are handled; any other object is ignored.
            TextBox txt = obj as TextBox;
            if (txt != null)
            {
                // Requires an existing binding on Text. The rules are added to that binding, so
                // they run when it validates.
                Binding be = BindingOperations.GetBinding(txt, TextBox.TextProperty);
                foreach (var item in rules)
                {
                    be.ValidationRules.Add(item);
                }
                // This style has no BasedOn, and assigning it replaces any Style already set on
                // the TextBox.
                Style style = new Style(typeof(TextBox));
                DataTrigger dataTrigger = new DataTrigger();
                Binding binding = new Binding("(Validation.HasError)");
                binding.RelativeSource = RelativeSource.Self;
                dataTrigger.Binding = binding;
                dataTrigger.Value = true;
                // Parenthesized paths address attached properties. Only the first error's
                // ErrorContent is shown.
                Binding binding2 = new Binding("(Validation.Errors)[0].ErrorContent");
                binding2.RelativeSource = RelativeSource.Self;
                Setter setter = new Setter();
                setter.Property = FrameworkElement.ToolTipProperty;
                setter.Value = binding2;
                dataTrigger.Setters.Add(setter);
                style.Triggers.Add(dataTrigger);
                txt.Style = style;
            }

        }
        /// <summary>
        /// Installs the same error tooltip style as AddValidationRules without touching any
        /// binding. Use it when the rules are already declared on the binding.
        /// </summary>
        public static void AddValidToolTip(this DependencyObject obj)
        {
            TextBox txt = obj as TextBox;
            if (txt != null)
            {
                Style style = new Style(typeof(TextBox));
                DataTrigger dataTrigger = new DataTrigger();
                Binding binding = new Binding("(Validation.HasError)");
                binding.RelativeSource = RelativeSource.Self;
                dataTrigger.Binding = binding;
                dataTrigger.Value = true;
                Binding binding2 = new Binding("(Validation.Errors)[0].ErrorContent");
                binding2.RelativeSource = RelativeSource.Self;
                Setter setter = new Setter();
                setter.Property = FrameworkElement.ToolTipProperty;
                setter.Value = binding2;
                dataTrigger.Setters.Add(setter);
                style.Triggers.Add(dataTrigger);
                txt.Style = style;
            }
        }

    }
}
