/*
 * Shows one shared, non-modal notification window at a time. The static ShowMessage overloads
 * fetch or create the single instance, marshal onto its dispatcher, start optional speech, set
 * text or content, level and callback, restart a one-shot timer and show the window. The timer
 * firing or a mouse press leads to CloseThis, which closes the window, stops the timer and clears
 * the shared instance so the next call builds a fresh one, then runs the stored callback once. A
 * call made while the window is open reuses it and replaces its content, level, time and callback.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Speech.Synthesis;
using System.Timers;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Threading;

namespace SCADA.CommonCtrl.WpfWindow
{
    /// <summary>
    /// FrmShowMessage.xaml 的交互逻辑
    /// </summary>
    public partial class FrmShowMessage : Window
    {

        #region 控件属性
        private const int WS_EX_TRANSPARENT = 0x00000020;
        private const int GWL_EXSTYLE = (-20);

        [DllImport("user32", EntryPoint = "SetWindowLong")]
        private static extern uint SetWindowLong(IntPtr hwnd, int nIndex, uint dwNewLong);
        [DllImport("user32", EntryPoint = "GetWindowLong")]
        private static extern uint GetWindowLong(IntPtr hwnd, int nIndex);

        public static readonly DependencyProperty ShowTimeProperty =
            DependencyProperty.Register("ShowTime", typeof(int), typeof(FrmShowMessage), new PropertyMetadata(10000));

        /// <summary>
        /// 显示时间
        /// </summary>
        public int ShowTime
        {
            get { return (int)GetValue(ShowTimeProperty); }
            set { SetValue(ShowTimeProperty, value); }
        }
        #endregion

        /// <summary>
        /// 计时器
        /// </summary>
        private readonly System.Timers.Timer tm;

        /// <summary>
        /// 关闭时回调
        /// </summary>
        private Action CallBack { get; set; }

        /// <summary>
        /// 显示消息框,如果已经有在显示则内容和时间会覆盖
        /// </summary>
        /// <param name="message">消息类容</param>
        /// <param name="speakMessag">朗读内容</param>
        /// <param name="showTime">显示时间,为关闭则一直显示除非被替换</param>
        public static void ShowMessage(string message, string speakMessag, MessageLevel messageLevel, int showTime = 10000, Action callBackAction = null)
        {
            // The window is created on the calling thread, so it belongs to that thread's
            // dispatcher, and Invoke runs the setup there synchronously.
            FrmShowMessage frm = CreateFrmShowMessage();
            frm.Dispatcher.Invoke(() =>
            {
                frm.SpeakText(speakMessag);
                frm.MessageString = message;
                // showTime must be positive, because System.Timers.Timer rejects an Interval of
                // zero or less with an exception that surfaces from Invoke to the caller.
                frm.SetShowTime(showTime);
                frm.Level = messageLevel;
                // This overwrites the callback of a message still on screen, so the earlier
                // callback is never run.
                frm.CallBack = callBackAction;
                //不能用ShowDialog,因为模式窗体会卡死
                frm.Show();
            });
        }

        public static void ShowMessage(string message, bool speak, MessageLevel messageLevel, int showTime = 10000, Action callBackAction = null)
        {
            ShowMessage(message, speak ? message : null, messageLevel, showTime, callBackAction);
        }

        public static void ShowMessage(FrameworkElement content, MessageLevel messageLevel, int showTime = 10000, Action callBackAction = null)
        {
            FrmShowMessage frm = CreateFrmShowMessage();
            frm.Dispatcher.Invoke(() =>
            {
                // The element becomes the window's entire Content, and MessageString is left
                // unchanged.
                frm.Content = content;
                frm.SetShowTime(showTime);
                frm.Level = messageLevel;
                frm.CallBack = callBackAction;
                //不能用ShowDialog,因为模式窗体会卡死
                frm.Show();
            });
        }

        #region 私有辅助方法
        private static readonly DependencyProperty ShowMessageProperty =
            DependencyProperty.Register("MessageString", typeof(string), typeof(FrmShowMessage), new PropertyMetadata("", (d, e) => ((FrmShowMessage)d).Txt_Message.Text = (string)e.NewValue));
        /// <summary>
        /// 显示并显示的消息
        /// </summary>
        private string MessageString
        {
            get { return (string)GetValue(ShowMessageProperty); }
            set { SetValue(ShowMessageProperty, value); }
        }

        private static readonly DependencyProperty LevelProperty =
            DependencyProperty.Register("Level", typeof(MessageLevel), typeof(FrmShowMessage), new PropertyMetadata(MessageLevel.Info,
                (d, e) => ((FrmShowMessage)d).Bd_Message.Background = (MessageLevel)e.NewValue == MessageLevel.Error ? Brushes.Red : (MessageLevel)e.NewValue == MessageLevel.Warning ? Brushes.Orange : Brushes.DodgerBlue));
        private MessageLevel Level
        {
            get { return (MessageLevel)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        private static FrmShowMessage frmShowMessage;

        private static FrmShowMessage CreateFrmShowMessage()
        {
            // A closed WPF window cannot be shown again, so CloseThis nulls the field and a new
            // instance is built here.
            if (frmShowMessage == null)
            {
                frmShowMessage = new FrmShowMessage();
            }
            return frmShowMessage;
        }

        private FrmShowMessage()
        {
            InitializeComponent();
            tm = new System.Timers.Timer();
        }

        private void Tm_Elapsed(object sender, ElapsedEventArgs e)
        {
            CloseThis();
        }

        private void SetShowTime(int time)
        {
            // Assigning Interval on a running timer restarts its countdown, so a replacement
            // message gets its full time. With AutoReset false, the timer fires only once.
            tm.Interval = time;
            tm.Elapsed -= Tm_Elapsed;
            tm.Elapsed += Tm_Elapsed;
            tm.Enabled = true;
            tm.AutoReset = false;
        }

        /// <summary>
        /// 发音
        /// </summary>
        private string SpeakString { get; set; }

        /// <summary>
        /// 按Esc键关闭窗口
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape calls Close directly rather than CloseThis, so the callback is not run on
            // this path.
            if (e.Key == Key.Escape)
            {
                Close();
                tm.Enabled = false;
                frmShowMessage = null;
            }
        }

        private void SpeakText(string Text)
        {
            if (string.IsNullOrEmpty(Text)) return;
            // Speak blocks until speech ends, so it runs on a background task and leaves the UI
            // thread free. Each call uses its own synthesizer, which is disposed afterwards, and
            // any exception is swallowed.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    using (SpeechSynthesizer synth = new SpeechSynthesizer())
                    {
                        synth.SetOutputToDefaultAudioDevice();
                        synth.Volume = 100;
                        synth.Speak(Text);
                    }
                }
                catch (Exception)
                {
                }
            });
        }
        #endregion

        #region 控件事件

        private void this_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseThis();
        }

        private void CloseThis()
        {
            // Elapsed is raised on a thread-pool thread, so closing and clearing the shared field
            // are marshalled to the window's dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Close();
                tm.Enabled = false;
                frmShowMessage = null;
            }));
            // The callback runs in a separate dispatcher call after a 100 ms pause, once the
            // window has closed. When the mouse handler is the caller, this pause blocks the UI
            // thread.
            Thread.Sleep(100);
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The callback is copied and cleared before it is invoked, so it runs at most once
                // even if both a click and the timer reach CloseThis.
                var cb = CallBack;
                CallBack = null;
                cb?.Invoke();
            }));
        }

        private void this_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Change the extended window style to include WS_EX_TRANSPARENT
            uint extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            // This reads the current extended style and ORs in WS_EX_TRANSPARENT, keeping the
            // existing bits. It needs the native handle, which exists only once SourceInitialized
            // has been raised.
            SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | (uint)WS_EX_TRANSPARENT);
        }
        #endregion
    }
}
