/*
 * The concrete icon buttons: a plain one, a toolbar one, and two that ask for a file to open or
 * save and raise Click with the chosen path (no Click when the dialog is cancelled).
 */
using System;
using System.Windows;

namespace SCADA.CommonCtrl.WpfControl
{
    public class IconButton : BaseIconButton { }

    public class ToolBarButton : BaseIconButton { }

    public class OpenFileButton : BaseIconButton
    {
        public class OpenFileButtonMouseEventArgs : EventArgs
        {
            public string OpenFileName { get; set; }
        }

        public string Filter { get; set; } = "所有文件|*.*";

        public new event EventHandler<OpenFileButtonMouseEventArgs> Click;

        protected override void OnClick()
        {
            base.OnClick();
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = Filter };
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
                Click?.Invoke(this, new OpenFileButtonMouseEventArgs { OpenFileName = dialog.FileName });
        }
    }

    public class SaveFileButton : BaseIconButton
    {
        public class SaveFileButtonBouseEventArgs : EventArgs
        {
            public string SaveFileName { get; set; }
        }

        public string Filter { get; set; } = "CSV|*.csv|所有文件|*.*";
        public string FileName { get; set; }

        public new event EventHandler<SaveFileButtonBouseEventArgs> Click;

        protected override void OnClick()
        {
            base.OnClick();
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = Filter, FileName = FileName ?? "" };
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
                Click?.Invoke(this, new SaveFileButtonBouseEventArgs { SaveFileName = dialog.FileName });
        }
    }
}
