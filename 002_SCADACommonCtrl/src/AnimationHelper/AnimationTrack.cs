/*
 * Wraps one WPF animation of a target element, built on the first Start from TrackType: a Margin
 * animation towards EndPoint for Move, or a From-to-To double animation for Rotate and Opacity.
 * Two register objects can drive it, and when either raises CustomerEventTrigger while
 * EnableTigger is true, Start or Stop runs on the target's dispatcher. Stop removes the running
 * animation and snaps the animated property to its end value. Both Stop and natural completion go
 * through OnStop, which uses IsRuning so that Stoped is raised once per run. Dispose only unhooks
 * the register events and leaves the element as it is.
 */
using SCADA.CommonLib;
using System;

using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SCADA.CommonCtrl.AnimationHelper
{
    /// <summary>
    /// 轨迹
    /// </summary>
    public enum TrackType
    {
        /// <summary>
        /// Move animates only the left and top of the target's Margin, and ends with right and
        /// bottom at 0.
        /// </summary>
        Move,//移动Margin
        /// <summary>
        /// Rotate turns a RotateTransform about the element's centre, and Opacity animates
        /// UIElement.Opacity; both use From and To.
        /// </summary>
        Rotate,//旋转
        Opacity,//透明度
    }

    /// <summary>
    /// 动画轨迹
    /// </summary>
    public class AnimationTrack : ObservableObject, IDisposable
    {
        #region 属性
        /// <summary>
        /// 目标
        /// </summary>
        public FrameworkElement Target { get; set; }
        /// <summary>
        /// 图像序号
        /// </summary>
        public int NextFragment { get; set; } = -1;
        /// <summary>
        /// 图像序号
        /// </summary>
        public int PerFragment { get; set; } = -1;
        /// <summary>
        /// 轨迹类型
        /// </summary>
        public TrackType TrackType { get; set; }

        /// <summary>
        /// 图层
        /// </summary>
        public int AnimationIndex { get; set; }
        /// <summary>
        /// 动画名
        /// </summary>
        public string AnimationName { get; set; }
        /// <summary>
        /// 起点
        /// </summary>
        public Point StartPoint { get; set; }
        /// <summary>
        /// 终点
        /// </summary>
        public Point EndPoint { get; set; }
        /// <summary>
        /// 起始值
        /// </summary>
        public Double From { get; set; }
        /// <summary>
        /// 终止值
        /// </summary>
        public Double To { get; set; }
        /// <summary>
        /// 时长
        /// </summary>
        private Duration _duration;
        /// <summary>
        /// 动画
        /// </summary>
        private AnimationTimeline _annotation;
        /// <summary>
        /// 是否在运行中
        /// </summary>
        public Boolean IsRuning { get; set; }
        /// <summary>
        /// 停止事件
        /// </summary>
        public event EventHandler<EventArgs> Stoped;
        /// <summary>
        /// 是否模拟寄存器
        /// </summary>
        public bool IsSimulated { get; set; }
        /// <summary>
        /// 触发动画的寄存器
        /// </summary>
        private Drive.RegInfo _TriggerReg;
        /// <summary>
        /// 触发动画的寄存器
        /// </summary>
        public Drive.RegInfo TriggerReg
        {
            get => _TriggerReg;
            set
            {
                // The old register is unhooked before the new one is hooked, so a replaced
                // register can no longer start this track. Assigning the same register again
                // changes nothing, so the handler is never attached twice.
                if (value != _TriggerReg)
                {
                    if (_TriggerReg != null)
                    {
                        _TriggerReg.CustomerEventTrigger -= _TriggerReg_CustomerEventTrigger;
                    }
                    _TriggerReg = value;
                    if (_TriggerReg != null)
                    {
                        _TriggerReg.CustomerEventTrigger += _TriggerReg_CustomerEventTrigger;
                    }
                    OnPropertyChanged(nameof(TriggerReg));
                }
            }
        }

        /// <summary>
        /// 停止动画的寄存器
        /// </summary>
        private Drive.RegInfo _StopReg;
        /// <summary>
        /// 停止动画的寄存器
        /// </summary>
        public Drive.RegInfo StopReg
        {
            get => _StopReg;
            set
            {
                // Follows the same swap rule as TriggerReg, but the hooked handler stops the
                // track.
                if (value != _StopReg)
                {
                    if (_StopReg != null)
                    {
                        _StopReg.CustomerEventTrigger -= _StopReg_CustomerEventTrigger;
                    }
                    _StopReg = value;
                    if (_StopReg != null)
                    {
                        _StopReg.CustomerEventTrigger += _StopReg_CustomerEventTrigger;
                    }
                    OnPropertyChanged(nameof(StopReg));
                }
            }
        }

        /// <summary>
        /// Start touches WPF objects, so it runs through the Target's dispatcher, and Invoke blocks
        /// the raising thread until Start returns. Target must be set before the register fires, or
        /// dereferencing it here throws.
        /// </summary>
        private void _TriggerReg_CustomerEventTrigger(object sender, Drive.RegCustomerEventTriggerEventArgs e)
        {
            if (EnableTigger)
            {
                Target.Dispatcher.Invoke(Start);
            }
        }

        /// <summary>
        /// EnableTigger gates stopping as well as starting, so with it off neither register has any
        /// effect.
        /// </summary>
        private void _StopReg_CustomerEventTrigger(object sender, Drive.RegCustomerEventTriggerEventArgs e)
        {
            if (EnableTigger)
            {
                Target.Dispatcher.Invoke(Stop);
            }
        }
        /// <summary>
        /// 是否响应触发
        /// </summary>
        private bool _EnableTigger;
        /// <summary>
        /// 是否响应触发
        /// </summary>
        public bool EnableTigger
        {
            get => _EnableTigger;
            set
            {
                if (value != _EnableTigger)
                {
                    _EnableTigger = value;
                    OnPropertyChanged(nameof(EnableTigger));
                }
            }
        }
        #endregion
        #region 构造函数
        /// <summary>
        /// 
        /// </summary>
        /// <param name="trackType"></param>
        /// <param name="timeSpan">毫秒</param>
        public AnimationTrack(TrackType trackType, int timeSpan)
        {
            TrackType = trackType;
            // timeSpan is in milliseconds, so 1500 gives a Duration of 1.5 s. The value is kept
            // here because Stop zeroes the animation's own Duration.
            _duration = TimeSpan.FromMilliseconds(timeSpan);
        }
        #endregion
        #region 方法
        /// <summary>
        /// 启动动画
        /// </summary>
        public void Start()
        {
            Trace.Write(AnimationName + " 开始");
            // The animation is built once and reused. Changing TrackType, EndPoint, From or To
            // after the first Start does not rebuild it.
            if (_annotation == null)
            {
                switch (TrackType)
                {
                    case TrackType.Move:
                        // No From is given, so the margin moves from its current value. For
                        // example, EndPoint (120, 40) ends at Margin 120,40,0,0.
                        _annotation = new ThicknessAnimation(new Thickness(EndPoint.X, EndPoint.Y, 0, 0), _duration);
                        break;
                    case TrackType.Rotate:
                    case TrackType.Opacity:
                        _annotation = new DoubleAnimation(From, To, _duration);
                        break;
                    default:
                        break;
                }
            }
            // With no Target, Start does nothing and IsRuning stays false.
            if (_annotation != null && Target != null)
            {
                // Restores the duration that Stop set to zero on the shared animation.
                _annotation.Duration = _duration;
                // Removing the handler before adding it keeps exactly one Completed handler on the
                // reused animation, however many times Start runs.
                _annotation.Completed -= _annotation_Completed;
                _annotation.Completed += _annotation_Completed;
                switch (TrackType)
                {
                    case TrackType.Move:
                        Target.BeginAnimation(FrameworkElement.MarginProperty, _annotation);
                        break;
                    case TrackType.Rotate:
                        // Each Rotate start replaces RenderTransform with a new group that holds a
                        // single RotateTransform, dropping any transform set earlier. Stop depends
                        // on this layout when it reads Children[0].
                        TransformGroup rotateTrans = new TransformGroup();
                        Target.RenderTransform = rotateTrans;
                        RotateTransform rotate = new RotateTransform();
                        // The centre comes from the laid-out size, so an 80x40 element turns about
                        // (40, 20). Before layout, ActualWidth and ActualHeight are 0 and the
                        // pivot is the top-left corner.
                        rotate.CenterX = Target.ActualWidth / 2;
                        rotate.CenterY = Target.ActualHeight / 2;//相对中心点的坐标
                        rotateTrans.Children.Add(rotate);
                        rotate.BeginAnimation(RotateTransform.AngleProperty, _annotation);
                        break;
                    case TrackType.Opacity:
                        Target.BeginAnimation(UIElement.OpacityProperty, _annotation);
                        break;
                    default:
                        break;
                }
                IsRuning = true;
            }
        }

        /// <summary>
        /// Raised when the animation reaches its end by itself.
        /// </summary>
        private void _annotation_Completed(object sender, EventArgs e)
        {
            OnStop();
        }

        private void OnStop()
        {
            // The flag makes Stoped fire at most once per Start, whether the run ends by
            // completion or by Stop.
            if (IsRuning)
            {
                IsRuning = false;
                Stoped?.Invoke(this, EventArgs.Empty);
                Trace.Write(AnimationName + " 停止");
            }
        }

        /// <summary>
        /// 停止动画
        /// </summary>
        public void Stop()
        {
            // Before the first Start there is no animation, so Stop does nothing; after that
            // Target must be non-null.
            if (_annotation != null)
            {
                // The next Start restores the configured duration.
                _annotation.Duration = TimeSpan.FromMilliseconds(0);
                switch (TrackType)
                {
                    case TrackType.Move:
                        // Passing null removes the animation, so the local value set next takes
                        // effect instead of being overridden by the animation's held value.
                        Target.BeginAnimation(FrameworkElement.MarginProperty, null);
                        Target.Margin = new Thickness(EndPoint.X, EndPoint.Y, 0, 0);
                        break;
                    case TrackType.Rotate:
                        // The cast fails if RenderTransform was replaced after Start. The
                        // exception is swallowed, and the angle is left as it is.
                        try
                        {
                            TransformGroup rotateTrans = (TransformGroup)Target.RenderTransform;
                            (rotateTrans.Children[0] as RotateTransform).BeginAnimation(RotateTransform.AngleProperty, null);
                            (rotateTrans.Children[0] as RotateTransform).Angle = To;
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    case TrackType.Opacity:
                        Target.BeginAnimation(UIElement.OpacityProperty, null);
                        // Snaps opacity to To, as if the animation had finished.
                        Target.Opacity = To;
                        break;
                    default:
                        break;
                }
                // Stoped is raised only if the run was still marked as running.
                OnStop();
            }
        }
        /// <summary>
        /// 手动资源释放
        /// </summary>
        public void Dispose()
        {
            // Only the event handlers are removed, and the register references stay set. Assigning
            // TriggerReg or StopReg afterwards hooks the new register again.
            if (TriggerReg != null)
            {
                TriggerReg.CustomerEventTrigger -= _TriggerReg_CustomerEventTrigger;
            }
            if (StopReg != null)
            {
                StopReg.CustomerEventTrigger -= _StopReg_CustomerEventTrigger;
            }
        }
        #endregion
    }
}
