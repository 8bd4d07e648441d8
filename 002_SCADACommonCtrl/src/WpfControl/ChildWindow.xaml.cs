/*
 * Shows a content control as an in-place overlay with a title, an icon, confirm/cancel buttons and
 * a fade-in. ShowDialog sets the content and callbacks and starts the fade-in. OK runs validation
 * and the callback through OnOkClick. Cancel and the close button go through CancleSave, which
 * checks for unsaved edits. Every path ends in Hide: when its fade-out completes, the control
 * collapses, clears its content and callbacks, removes itself from its parent panel and fires
 * OKClose once. The reset button animates panned content back to its original position.
 */
#pragma warning disable CS1591

namespace SCADA.CommonCtrl.WpfControl
{
    using SCADA.CommonLib;
    using SCADA.CommonLib.Helper;
    using SCADA.CommonCtrl.WpfHelper;
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Input;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// ChildWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChildWindow : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Default is an empty string; DoubleAnimation_Completed also puts it back to empty on
        /// close.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ChildWindow), new PropertyMetadata(""));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(ChildWindow), new PropertyMetadata(null));

        /// <summary>
        /// Set true while OnOkClick is being awaited in Btn_OK_Click, and false again whatever the
        /// result.
        /// </summary>
        public static readonly DependencyProperty EnableLoadingIndicatorProperty =
            DependencyProperty.Register("EnableLoadingIndicator", typeof(bool), typeof(ChildWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowTitleProperty =
            DependencyProperty.Register("ShowTitle", typeof(bool), typeof(ChildWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowButtonProperty =
            DependencyProperty.Register("ShowButton", typeof(bool), typeof(ChildWindow), new PropertyMetadata(false));

        /// <summary>
        /// Template parts found in OnApplyTemplate; Reset_Click uses both, so the template must
        /// supply PART_Content and PART_Reset.
        /// </summary>
        private System.Windows.Controls.Grid grid;
        private System.Windows.Controls.Button ResetBtn;
        /// <summary>
        /// Runs on a thread-pool thread in OnOkClick; its result decides whether the window closes.
        /// Cleared when the close animation completes.
        /// </summary>
        System.Func<bool> CallBack { get; set; }

        #region 构造函数
        public ChildWindow()
        {
            this.InitializeComponent();
            // Makes bindings in the XAML resolve against this control's own Title, Icon, ShowTitle
            // and ShowButton properties.
            this.DataContext = this;
        }
        #endregion

        /// <summary>
        /// Invoked once, after a successful OK or otherwise when the close animation completes, and
        /// then cleared; the object overload of ShowDialog resets it to null.
        /// </summary>
        System.Action OKClose { get; set; }

        /// <summary>
        /// 应用模板后获取内容区域和重置按钮
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            grid = (System.Windows.Controls.Grid)this.Template.FindName("PART_Content", this);
            ResetBtn = (System.Windows.Controls.Button)this.Template.FindName("PART_Reset", this);
        }

        #region Title
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        #endregion

        #region Icon
        /// <summary>
        /// 图标对象
        /// </summary>
        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        #endregion

        #region 按钮点击事件

        #region Close_Click
        /// <summary>
        /// 关闭
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.CancleSave();
        }
        #endregion
        #region Btn_OK_Click
        private async void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // The indicator stays on for the whole awaited check, including any thread-pool
            // callback.
            this.EnableLoadingIndicator = true;
            var res = await this.OnOkClick();
            if (res)
            {
                this.OKClose?.Invoke();
                this.OKClose = null;
                // Clearing the change flag after a successful save means a later cancel on the
                // same content will not raise the discard prompt.
                if (this.Content is BaseUserControl control)
                {
                    control.IsValueChanged = false;
                }
                this.Close();
            }
            this.EnableLoadingIndicator = false;
        }
       
        public bool EnableLoadingIndicator
        {
            get { return (bool)GetValue(EnableLoadingIndicatorProperty); }
            set { SetValue(EnableLoadingIndicatorProperty, value); }
        }

        /// <summary>
        /// Resolves to false only when AutoView validation fails, or when the callback returns
        /// false; the window then stays open. With no callback, Hide starts here and the result is
        /// true.
        /// </summary>
        private async Task<bool> OnOkClick()
        {
            // Only an AutoView whose DataContext is an ObservableObject is validated through
            // CheckData; other content skips validation.
            if (this.Content is AutoView autoView && autoView.DataContext is ObservableObject)
            {
                if (autoView.CheckData())
                {
                    if (this.CallBack == null)
                    {
                        Hide();
                    }
                    else
                    {
                        // CallBack runs off the UI thread, so any UI work inside it must be
                        // marshalled back, as CancleSave does with Dispatcher.Invoke.
                        var task = Task.Factory.StartNew(CallBack);
                        await task;
                        return task.Result;
                    }
                }
                else
                {
                    var t1 = Task.Factory.StartNew(() => false);
                    await t1;
                    return t1.Result;
                }
            }
            else
            {
                if (this.CallBack == null)
                {
                    Hide();
                }
                else
                {
                    var task = Task.Factory.StartNew(CallBack);
                    await task;
                    return task.Result;
                }
            }
            var t = Task.Factory.StartNew(() => true);
            await t;
            return t.Result;
        }
        #endregion

        #endregion

        #region 打开窗口

        #region ShowDialog
        /// <summary>
        /// 打开子窗口
        /// </summary>
        /// <param name="content">内容对象</param>
        /// <param name="caption">标题</param>
        public void ShowDialog(object content, string caption, Func<bool> callBack = null)
        {
            this.ShowDialog(content, true, true, caption, callBack);
        }
        /// <summary>
        /// 打开子窗口
        /// </summary>
        /// <param name="content">内容对象</param>
        /// <param name="showTitle">是否显示标题</param>
        /// <param name="showBotton">是否显示下方的按钮</param>
        /// <param name="caption">标题</param>
        public void ShowDialog(object content, bool showTitle, bool showBotton, string caption, Func<bool> callBack)
        {
            // The content is set before the fade-in starts, so it is visible from the first frame
            // of the 200 ms opacity animation from 0 to 1.
            this.Content = content;
            this.Title = caption;
            DoubleAnimation myDoubleAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(200)));
            this.BeginAnimation(OpacityProperty, myDoubleAnimation);
            this.Visibility = Visibility.Visible;
            this.IsEnabled = true;
            this.CallBack = callBack;
            // Requires Application.Current.MainWindow to be set when the dialog opens.
            this.Icon = Application.Current.MainWindow.Icon;
            this.ShowTitle = showTitle;
            this.ShowButton = showBotton;
            // Clears any handler left from an earlier opening; the IChildWindowContent overload
            // assigns its own handler after this call.
            this.OKClose = null;
        }

        /// <summary>
        /// 打开可以调用自己的关闭,和通知父页面应用按钮的窗口
        /// </summary>
        /// <param name="content"></param>
        /// <param name="caption"></param>
        /// <param name="onClose"></param>
        public void ShowDialog(IChildWindowContent content, string caption, System.Action onClose = null)
        {
            // Hides the window's own title and buttons, so the content is expected to close itself
            // through CloseCallBack or OnOkClose.
            this.ShowDialog(content, false, false, caption, onClose);
        }

        /// <summary>
        /// 打开可以调用自己的关闭,和通知父页面应用按钮的窗口
        /// </summary>
        /// <param name="content">内部子控件</param>
        /// <param name="showTitle">显示标题</param>
        /// <param name="showBotton">显示按钮</param>
        /// <param name="caption">tittle</param>
        /// <param name="okCloseCallBack">当点击应用或确认之后的回调</param>
        public void ShowDialog(IChildWindowContent content, bool showTitle, bool showBotton, string caption, System.Action okCloseCallBack)
        {
            // This call resets OKClose to null, so the assignments below must come after it.
            this.ShowDialog((object)content, showTitle, showBotton, caption, (Func<bool>)null);
            if (content != null)
            {
                this.OKClose = okCloseCallBack;
                content.CloseCallBack = Close;
                // Lets the content trigger the same validation or callback path as the OK button
                // and then notify the owner.
                content.OnOkClose = async () => { if (await OnOkClick()) { OKClose?.Invoke(); OKClose = null; } };
            }
        }
        #endregion 

        #region OnPreviewKeyDown
        /// <summary>
        /// 按下Esc键时关闭窗口
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Escape hides the window directly, without the unsaved-changes prompt that Cancel
            // goes through.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
        #endregion

        private void ChildWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        #endregion

        #region 关闭窗口

        #region Close
        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void Close()
        {
            Hide();
        }
        #endregion

        #region Hide
        private void Hide()
        {
            // Disabling at once blocks further clicks and keys during the 200 ms fade-out; the
            // cleanup runs only in the completion handler.
            this.IsEnabled = false;
            DoubleAnimation myDoubleAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromMilliseconds(200)));
            myDoubleAnimation.Completed += DoubleAnimation_Completed;
            this.BeginAnimation(OpacityProperty, myDoubleAnimation);
        }
        #endregion

        #region DoubleAnimation_Completed
        /// <summary>
        /// 关闭动画完成时还原状态
        /// </summary>
        private void DoubleAnimation_Completed(object sender, EventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            // Gives IChildWindowContent a chance to release its own state before the content is
            // replaced.
            if (this.Content is IChildWindowContent ctrl)
            {
                ctrl.Close();
            }
            // Dropping the content and callbacks lets the closed dialog release the hosted
            // control.
            this.Content = "";
            this.Title = "";
            this.CallBack = null;
            //从Layoutroot移除组件，删除所有弹窗相关引用
            if (this.Parent is System.Windows.Controls.Panel panel)
            {
                panel.Children.Remove(this);
            }
            // OKClose fires once here and is then cleared, so reopening the window cannot fire a
            // stale handler.
            if (this.OKClose != null)
            {
                this.OKClose.Invoke();
                this.OKClose = null;
            }
        }
        #endregion

        #region Btn_Cancel_Click
        /// <summary>
        /// 取消保存
        /// </summary>
        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.CancleSave();
        }

        #region CancleSave

        /// <summary>
        /// 取消保存并判断当前详情信息是否改变
        /// </summary>
        private void CancleSave()
        {
            if (this.Content is BaseUserControl baseControl)
            {
                // Inside a BaseUctFrm the confirmation appears as another child window through the
                // form; otherwise a blocking MessageBox is used.
                var frm = VisualHelper.GetParentObject<BaseUctFrm>(this);
                if (frm != null)
                {
                    if (baseControl.IsValueChanged)
                    {
                        frm.ShowChildWindow("数据已经改变尚未保存,是否放弃", "警告", () =>
                        {
                            // The confirm callback may run off the UI thread, like the CallBack in
                            // OnOkClick, so the flag reset and Hide are marshalled to the
                            // dispatcher.
                            this.Dispatcher.Invoke(() =>
                            {
                                baseControl.IsValueChanged = false;
                                this.Hide();
                            });
                            return true;
                        });
                    }
                    else
                    {
                        this.Hide();
                    }
                }
                else
                {
                    // With no changes the window hides at once; otherwise it hides only after the
                    // user answers Yes.
                    if (!baseControl.IsValueChanged || MessageBox.Show("数据已经改变尚未保存,是否放弃", "警告", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        baseControl.IsValueChanged = false;
                        this.Hide();
                    }

                }

            }
            else
            {
                Hide();
            }
        }
        #endregion

        #endregion

        #endregion

        #region 缩放重置函数
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is animated when the content has never been moved or has already been reset.
            if (grid.RenderTransform == Transform.Identity) return;
            ResetBtn.IsEnabled = false;
            // The content's current transform must be a MatrixTransform; only its translation
            // offset feeds the path below.
            var matrix = (grid.RenderTransform as MatrixTransform).Value;
            grid.RenderTransformOrigin = new Point(0.5, 0.5);
            // A fresh identity MatrixTransform replaces the old one, so any scale is dropped at
            // once and only the pan is animated back.
            var matrixtransform = new MatrixTransform();
            grid.RenderTransform = matrixtransform;
            // The Storyboard finds its target by name, so the new transform is registered as
            // "matrix" and unregistered when the animation completes.
            RegisterName("matrix", matrixtransform);
            Path Data = new Path();
            // A straight line from the current offset to the origin; an offset of (120, -40) gives
            // "M 120,-40 L0,0", and the content slides back over 0.1 s.
            string path = string.Format(CultureInfo.InvariantCulture, "M {0},{1} L0,0", matrix.OffsetX, matrix.OffsetY);
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Geometry));
            Data.Data = (Geometry)converter.ConvertFrom(path);
            MatrixAnimationUsingPath matrixAnimation = new MatrixAnimationUsingPath();
            matrixAnimation.PathGeometry = Data.Data.GetFlattenedPathGeometry();
            matrixAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.1));

            Storyboard sb = new Storyboard();
            sb.Children.Add(matrixAnimation);
            Storyboard.SetTargetName(matrixAnimation, "matrix");
            Storyboard.SetTargetProperty(matrixAnimation,
              new PropertyPath(MatrixTransform.MatrixProperty));
            sb.Completed += (object o, EventArgs s) =>
              {
                  // At the end, the animated transform is swapped for Identity, so the check at
                  // the top of this method returns early next time.
                  grid.RenderTransform = Transform.Identity;
                  ResetBtn.IsEnabled = true;
                  this.UnregisterName("matrix");
              };
            sb.Begin(this);
        }
        #endregion

        #region ShowTitle
        /// <summary>
        /// 是否显示标题
        /// </summary>
        public bool ShowTitle
        {
            get { return (bool)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }
        #endregion

        #region ShowButton
        /// <summary>
        /// 是否显示下方的按钮
        /// </summary>
        public bool ShowButton
        {
            get { return (bool)GetValue(ShowButtonProperty); }
            set { SetValue(ShowButtonProperty, value); }
        }
        #endregion
    }
}

#pragma warning restore CS1591
