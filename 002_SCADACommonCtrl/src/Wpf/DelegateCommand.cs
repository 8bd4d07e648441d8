/*
 * A command for buttons and grid columns: it runs an action, asks a predicate whether it can run,
 * and carries how its button shows (title, tooltip, icon, style, kind, display model).
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.Wpf
{
    public class DelegateCommand : ObservableObject, ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
            : this(o => execute(), canExecute == null ? (Func<object, bool>)null : o => canExecute()) { }

        public string Title { get; set; }
        public object ToolTip { get; set; }
        public object Icon { get; set; }
        public ControlStyle ButtonStyle { get; set; }
        public ButtonKind ButtonKind { get; set; }
        public DisplayModel DisplayModel { get; set; }
        public object CommandParameter { get; set; }

        /// <summary>Re-queried whenever WPF re-checks its commands.</summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter) => execute?.Invoke(parameter);
    }

    /// <summary>Files dropped on a control.</summary>
    public class FileDragEventArgs : EventArgs
    {
        public string FileName { get; set; }
        public List<string> FileNames { get; set; }
    }
}
