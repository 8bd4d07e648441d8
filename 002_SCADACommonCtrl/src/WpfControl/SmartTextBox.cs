/*
 * A text box with a watermark, a clear command and an operate command (the "..." of an extended
 * editor), each with its parameter. WorkModel says how the box is used.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// ClearText and Operate run their command only when it is non-null and CanExecute returns true
    /// for the stored parameter. Otherwise nothing happens, with no error.
    /// </summary>
    public class SmartTextBox : TextBox
    {
        /// <summary>
        /// WaterMark starts as an empty string and CanClear as false. WorkModel, ClearCommand and
        /// OperateCommand are registered without metadata, so each starts at its type's default.
        /// </summary>
        public static readonly DependencyProperty WaterMarkProperty =
            DependencyProperty.Register("WaterMark", typeof(string), typeof(SmartTextBox), new PropertyMetadata(""));
        public static readonly DependencyProperty CanClearProperty =
            DependencyProperty.Register("CanClear", typeof(bool), typeof(SmartTextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty WorkModelProperty =
            DependencyProperty.Register("WorkModel", typeof(TextBoxModel), typeof(SmartTextBox));
        public static readonly DependencyProperty ClearCommandProperty =
            DependencyProperty.Register("ClearCommand", typeof(ICommand), typeof(SmartTextBox));
        public static readonly DependencyProperty OperateCommandProperty =
            DependencyProperty.Register("OperateCommand", typeof(ICommand), typeof(SmartTextBox));

        public string WaterMark { get => (string)GetValue(WaterMarkProperty); set => SetValue(WaterMarkProperty, value); }
        public bool CanClear { get => (bool)GetValue(CanClearProperty); set => SetValue(CanClearProperty, value); }
        public TextBoxModel WorkModel { get => (TextBoxModel)GetValue(WorkModelProperty); set => SetValue(WorkModelProperty, value); }
        public ICommand ClearCommand { get => (ICommand)GetValue(ClearCommandProperty); set => SetValue(ClearCommandProperty, value); }
        /// <summary>
        /// The two command parameters are plain CLR properties, not dependency properties. They
        /// cannot be the target of a XAML binding, and changes to them are not announced.
        /// </summary>
        public object ClearCommandParameter { get; set; }
        public ICommand OperateCommand { get => (ICommand)GetValue(OperateCommandProperty); set => SetValue(OperateCommandProperty, value); }
        public object OperateCommandParameter { get; set; }
        /// <summary>Values offered while typing (the distinct values of the filtered column).</summary>
        public IEnumerable<object> SpareItems { get; set; }

        /// <summary>Empties the box, then runs ClearCommand.</summary>
        public void ClearText()
        {
            // The text is emptied before the command runs, so the command already sees an empty
            // Text. The text is cleared even when the command cannot execute.
            Clear();
            if (ClearCommand?.CanExecute(ClearCommandParameter) == true)
                ClearCommand.Execute(ClearCommandParameter);
        }

        /// <summary>
        /// Unlike ClearText, this leaves the text as it is and only runs OperateCommand.
        /// </summary>
        public void Operate()
        {
            if (OperateCommand?.CanExecute(OperateCommandParameter) == true)
                OperateCommand.Execute(OperateCommandParameter);
        }
    }
}
