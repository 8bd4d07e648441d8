/*
 * Dialog shell whose OK button drops keyboard focus, then runs the optional OnDataCheck hook and
 * closes with a true result only when the hook is absent or returns true; Cancel closes with
 * false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Speech.Synthesis;
using System.Timers;
using System.Windows.Interop;
using System.ComponentModel.DataAnnotations;
using SCADA.CommonCtrl.WpfControl;

namespace SCADA.CommonCtrl.WpfWindow
{
    /// <summary>
    /// FrmInputForm.xaml 的交互逻辑
    /// </summary>
    public partial class FrmInputForm : Window
    {
        public FrmInputForm()
        {
            InitializeComponent();
        }

        public FrmInputForm(AutoView view):this()
        {
            view.Margin = new Thickness(10);
            Ctrl_View.Content = view;
            Title = view.Title;
        }

        /// <summary>
        /// 参数验证
        /// </summary>
        public Func<bool> OnDataCheck { get; set; }

        #region 控件事件

        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            //确保焦点已经失去，否则部分控件未获取值
            FocusManager.SetFocusedElement(this, null);
            // A null hook accepts the input, and a hook returning false keeps the dialog open for
            // correction.
            if (OnDataCheck == null || OnDataCheck())
                try
                {
                    // Setting DialogResult works only on a window opened with ShowDialog; if the
                    // window was opened with Show it throws, and the catch closes the window
                    // instead.
                    DialogResult = true;
                }
                catch (Exception)
                {
                    this.Close();
                }
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        #endregion
    }
}
