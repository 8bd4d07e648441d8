/*
 * Configures a combo-box column whose cells take their item list and display path from the column
 * itself, in both display and edit mode, with list virtualization turned on. The constructor
 * builds one style for the displayed cell and a copy of it for the editor. Only the editor copy
 * binds IsEditable, so text can be typed only while a cell is being edited.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace SCADA.CommonCtrl.WpfControl
{
    public class MyDataGridComboBoxColumn : DataGridComboBoxColumn
    {
        /// <summary>
        /// Defaults to true, and affects only the editing combo box, never the displayed one.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(bool),
                typeof(MyDataGridComboBoxColumn), new PropertyMetadata(true));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string),
                typeof(MyDataGridComboBoxColumn), new PropertyMetadata(null));

        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public MyDataGridComboBoxColumn()
        {
            // Columns are not part of the visual tree, so each setter binding names the column as
            // its Source explicitly. Later changes to the column's ItemsSource or
            // DisplayMemberPath then flow into every cell.
            var style = new Style()
            {
                TargetType = typeof(ComboBox)
            };
            style.Setters.Add(new Setter()
            {
                Property = ItemsControl.ItemsSourceProperty,
                Value = new Binding("ItemsSource")
                {
                    Source = this
                }
            });
            style.Setters.Add(new Setter()
            {
                Property = ItemsControl.DisplayMemberPathProperty,
                Value = new Binding("DisplayMemberPath")
                {
                    Source = this
                }
            });
            style.Setters.Add(new Setter()
            {
                Property = Selector.SelectedValuePathProperty,
                Value = new Binding("SelectedValuePath")
                {
                    Source = this
                }
            });
            // Item containers in the drop-down are reused while it scrolls instead of being
            // recreated.
            style.Setters.Add(new Setter()
            {
                Property = VirtualizingPanel.VirtualizationModeProperty,
                Value = VirtualizationMode.Recycling
            });
            style.Setters.Add(new Setter()
            {
                Property = VirtualizingPanel.IsVirtualizingProperty,
                Value = true
            });
            style.Setters.Add(new Setter()
            {
                Property = VirtualizingPanel.IsContainerVirtualizableProperty,
                Value = true
            });

            var styleEdit = new Style()
            {
                TargetType = typeof(ComboBox)
            };

            // Both styles share the same setter instances, so the editor starts with exactly the
            // display settings.
            foreach (var v in style.Setters)
            {
                styleEdit.Setters.Add(v);
            }

            styleEdit.Setters.Add(new Setter()
            {
                Property = ComboBox.IsEditableProperty,
                Value = new Binding("IsEditable")
                {
                    Source = this
                }
            });
            // These are assigned in the constructor, so a style set on ElementStyle or
            // EditingElementStyle in markup replaces them and drops the bindings above.
            EditingElementStyle = styleEdit;
            ElementStyle = style;
        }
    }
}
