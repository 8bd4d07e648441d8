/*
 * Builds the in-cell editor for a text grid column: when a cell enters edit mode, a single-line,
 * wrapping SmartTextBox is created and wired to the row, while display mode keeps the standard
 * text block. Settings declared on the column (work mode, operate and clear commands, clear
 * permission) are carried into each new editor, either copied once or bound back to the column.
 * The row's data item is handed to the commands as their parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SCADA.CommonCtrl.WpfControl
{
    public class DataGridMultiLineTextBox : DataGridTextColumn
    {
        /// <summary>
        /// Defaults to Extended, and reaches the editor only when no OperateCommand is set at the
        /// moment the editor is built.
        /// </summary>
        public static readonly DependencyProperty WorkModelProperty =
            DependencyProperty.Register("WorkModel", typeof(TextBoxModel),
                typeof(DataGridMultiLineTextBox), new PropertyMetadata(TextBoxModel.Extended));

        public static readonly DependencyProperty OperateCommandProperty =
            DependencyProperty.Register("OperateCommand", typeof(ICommand),
                typeof(DataGridMultiLineTextBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ClearCommandProperty =
            DependencyProperty.Register("ClearCommand", typeof(ICommand),
                typeof(DataGridMultiLineTextBox), new PropertyMetadata(null));

        public static readonly DependencyProperty CanExtendEditProperty =
            DependencyProperty.Register("CanExtendEdit", typeof(bool),
                typeof(DataGridMultiLineTextBox), new PropertyMetadata(true));

        public static readonly DependencyProperty CanClearProperty =
            DependencyProperty.Register("CanClear", typeof(bool),
                typeof(DataGridMultiLineTextBox), new PropertyMetadata(true));

        /// <summary>
        /// The DataGrid calls this each time a cell begins editing, so every edit session gets a
        /// fresh editor configured from the column's current settings.
        /// </summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var smartTextBox = new SmartTextBox()
            {
                TextWrapping = TextWrapping.Wrap,
                MaxLines = 1,
                AutoWordSelection = true,
                WaterMark = ""
            };
            // This is copied once rather than bound, so changing CanClear later does not affect an
            // editor that already exists.
            smartTextBox.CanClear = this.CanClear;
            // Only a plain Binding is rebuilt for the editor; with any other binding type or none,
            // the editor gets no text binding and no commands. Only Path and Mode are carried
            // over, and the trigger is forced to PropertyChanged so each keystroke writes to the
            // source.
            if (Binding is Binding binding)
            {
                // 这样写是为了，限定编辑时才修改数据源，如果直接绑定，将会非编辑时更新数据源
                var bind = new Binding()
                {
                    Path = binding.Path,
                    Mode = binding.Mode,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                // The editor follows the cell, so a read-only cell still opens the editor but
                // blocks typing.
                smartTextBox.IsReadOnly = cell.IsReadOnly;
                smartTextBox.SetBinding(TextBox.TextProperty, bind);
                // The two modes are exclusive: with an operate command, the editor's WorkModel is
                // left unbound, and without one, no operate command is attached. The null test
                // runs at build time, but the chosen binding then tracks later changes on the
                // column.
                if (OperateCommand == null)
                {
                    smartTextBox.SetBinding(SmartTextBox.WorkModelProperty, new Binding("WorkModel")
                    {
                        Source = this
                    });
                }
                else
                {
                    smartTextBox.SetBinding(SmartTextBox.OperateCommandProperty, new Binding("OperateCommand")
                    {
                        Source = this
                    });
                    // The whole row object, not the cell text, is passed as the command parameter.
                    smartTextBox.OperateCommandParameter = dataItem;
                }
                if (ClearCommand != null)
                {
                    smartTextBox.SetBinding(SmartTextBox.ClearCommandProperty, new Binding("ClearCommand")
                    {
                        Source = this
                    });
                    smartTextBox.ClearCommandParameter = dataItem;
                }

            }
            return smartTextBox;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return base.GenerateElement(cell, dataItem);
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        public TextBoxModel WorkModel
        {
            get { return (TextBoxModel)GetValue(WorkModelProperty); }
            set { SetValue(WorkModelProperty, value); }
        }

        public ICommand OperateCommand
        {
            get { return (ICommand)GetValue(OperateCommandProperty); }
            set { SetValue(OperateCommandProperty, value); }
        }

        public ICommand ClearCommand
        {
            get { return (ICommand)GetValue(ClearCommandProperty); }
            set { SetValue(ClearCommandProperty, value); }
        }

        public bool CanExtendEdit
        {
            get => (bool)GetValue(CanExtendEditProperty);
            set => SetValue(CanExtendEditProperty, value);
        }

        public bool CanClear
        {
            get => (bool)GetValue(CanClearProperty);
            set => SetValue(CanClearProperty, value);
        }
    }
}
