/*
 * Shows a G-code editor next to a canvas that plots the tool path and animates a tool marker along
 * it. A loaded file fills the editor, and its text then passes through GCodeParser and
 * TrajectoryGenerator to become a point list. That list is drawn as one polyline and can be
 * exported as CSV. The four axis-limit properties set the canvas size and the offsets that every
 * world-to-canvas conversion shares. A timer steps a shared index through the point list to move
 * the marker, and Play and Pause start and stop it.
 */
using ICSharpCode.AvalonEdit;
using SCADA.CommonCtrl.Editor;
using SCADA.CommonCtrl.WpfControl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SCADA.CommonCtrl.SCADAUI.CNC
{
    /// <summary>
    /// GCodeView.xaml 的交互逻辑
    /// </summary>
    public partial class GCodeView : System.Windows.Controls.UserControl
    {
        //--------------------依赖属性--------------------
        public int MaxX
        {
            get { return (int)GetValue(MaxXProperty); }
            set { SetValue(MaxXProperty, value); }
        }

        public int MaxY
        {
            get { return (int)GetValue(MaxYProperty); }
            set { SetValue(MaxYProperty, value); }
        }

        public int MinX
        {
            get { return (int)GetValue(MinXProperty); }
            set { SetValue(MinXProperty, value); }
        }
        public int MinY
        {
            get { return (int)GetValue(MinYProperty); }
            set { SetValue(MinYProperty, value); }
        }

        /// <summary>
        /// Defaults of -500 to 500 on both axes give a 1000 by 1000 canvas with the origin in the
        /// middle. Changing any of the four limits re-runs the axis layout through the shared
        /// callback.
        /// </summary>
        public static readonly DependencyProperty MaxXProperty =
                DependencyProperty.Register("MaxX", typeof(int),
                typeof(GCodeView), new PropertyMetadata(500, AxisPropertyChangedCallBack));

        public static readonly DependencyProperty MaxYProperty =
                DependencyProperty.Register("MaxY", typeof(int),
                typeof(GCodeView), new PropertyMetadata(500, AxisPropertyChangedCallBack));

        public static readonly DependencyProperty MinXProperty =
                DependencyProperty.Register("MinX", typeof(int),
                typeof(GCodeView), new PropertyMetadata(-500, AxisPropertyChangedCallBack));

        public static readonly DependencyProperty MinYProperty =
                DependencyProperty.Register("MinY", typeof(int),
                typeof(GCodeView), new PropertyMetadata(-500, AxisPropertyChangedCallBack));

        //--------------------静态函数--------------------
        private static void AxisPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GCodeView enumSettingUI = d as GCodeView;
            if (enumSettingUI != null)
            {
                enumSettingUI.UpdateCoordinateAxis();
            }
        }

        //--------------------变量组--------------------
        #region 变量组
        readonly GCodeParser _gCodeParser = new GCodeParser();
        /// <summary>
        /// Null until the first successful generation, then replaced by each later one.
        /// </summary>
        private List<TrajectoryPoint> _trajectoryPoints;
        /// <summary>
        /// Index of the point the tool marker sits on. The timer advances it one step per tick, and
        /// Play rewinds it to zero once it reaches the last point.
        /// </summary>
        private int _currentPointIndex;
        readonly TrajectoryGenerator _trajectoryGenerator = new TrajectoryGenerator();
        /// <summary>
        /// Set by UpdateCoordinateAxis: _offsetX is -MinX and _offsetY is -MaxY. They convert world
        /// coordinates to canvas pixels and back.
        /// </summary>
        private double _offsetX;
        private double _offsetY;
        private readonly DispatcherTimer _animationTimer = new DispatcherTimer();
        private double _scale = 1.0;
        #endregion 
        public GCodeView()
        {
            InitializeComponent();
            Btn_LoadFile.Click += LoadFile_Click;
            btnExport.Click += BtnExport_Click;
            GCodeHighlightingHelper.ApplyGCodeHighlighting(txtGCodeEditor);
            InitAnimationTimer();
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Default property values raise no change callback, so this call lays out the axes for
            // the initial limits. It also applies changes made while canvasTrajectory was still
            // null.
            UpdateCoordinateAxis();
        }
        /// <summary>
        /// 初始化动画定时器
        /// </summary>
        private void InitAnimationTimer()
        {
            _animationTimer.Interval = TimeSpan.FromMilliseconds(50);
            _animationTimer.Tick += AnimationTimer_Tick;
        }


        /// <summary>
        /// Sizes the canvas to the axis ranges and draws both axes through the world origin. With
        /// the defaults, the X axis runs along canvas y = 500 and the Y axis along canvas x = 500.
        /// </summary>
        private void UpdateCoordinateAxis()
        {
            if (canvasTrajectory==null)
            {
                return;
            }
            canvasTrajectory.Height = MaxY - MinY;
            canvasTrajectory.Width = MaxX - MinX;
            axisX.X1 = 0;
            axisX.Y1 = MaxY;
            axisX.X2 = canvasTrajectory.Width;
            axisX.Y2 = MaxY;
            axisY.X1 = -1 * MinX;
            axisY.Y1 = 0;
            axisY.X2 = -1 * MinX;
            axisY.Y2 = canvasTrajectory.Height;
            // World (x, y) maps to canvas (x - MinX, MaxY - y) because canvas Y grows downward.
            // With the defaults, world (100, 200) lands at canvas (600, 300).
            _offsetX = -1 * MinX;
            _offsetY = -1 * MaxY;
        }

        private void canvasTrajectory_MouseMove(object sender, MouseEventArgs e)
        {
            if (canvasTrajectory is null)return;
            // 鼠标距离画布左侧的数值=鼠标的x坐标
            // 鼠标距离画布顶部的数值=鼠标的Y坐标
            Point pointer = e.GetPosition(canvasTrajectory);
            // Inverts the drawing mapping: with the default limits, canvas (600, 300) reads back
            // as X 100, Y 200.
            LoctionTip.Content = string.Format("X: {0:F3}  Y: {1:F3}", pointer.X - _offsetX, -1 * (pointer.Y + _offsetY));
        }
        /// <summary>
        /// 生成轨迹
        /// </summary>
        private void PathGenerate()
        {
            // Each stage stops with a warning when it yields nothing. Blank text or no parsed
            // commands leave the previous trajectory in place, but an empty generator result has
            // already replaced _trajectoryPoints.
            if (string.IsNullOrWhiteSpace(txtGCodeEditor.Text))
            {
                MessageBox.Show("请输入或加载G代码文本！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            try
            {
                var commands = _gCodeParser.Parse(txtGCodeEditor.Text);
                if (commands.Count == 0)
                {
                    MessageBox.Show("未解析到有效G代码运动指令！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                _trajectoryPoints = _trajectoryGenerator.Generate(commands);
                if (_trajectoryPoints.Count == 0)
                {
                    MessageBox.Show("未生成有效轨迹点！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // The polyline is redrawn first, then the marker moves to the new path's first
                // point and Play is enabled.
                DrawTrajectoryLine();
                _currentPointIndex = 0;
                UpdateToolPosition();

                btnPlay.IsEnabled = true;
                btnPause.IsEnabled = false;
                txtStatus.Text = $"轨迹生成完成！共{_trajectoryPoints.Count}个插值点，{commands.Count}条G代码指令";
            }
            catch (Exception ex)
            {
                // Parser or generator exceptions are shown in a dialog and the status bar instead
                // of reaching the caller.
                MessageBox.Show("生成轨迹失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                txtStatus.Text = "生成失败：" + ex.Message;
            }
        }
        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            if (_trajectoryPoints == null || _trajectoryPoints.Count == 0)
            {
                MessageBox.Show("请先生成轨迹！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // When the marker is already on the last point, playback rewinds to the start instead
            // of ending at once.
            if (_currentPointIndex >= _trajectoryPoints.Count - 1)
                _currentPointIndex = 0;
            // The slider divides the 50 ms base interval. A value of 2 gives 25 ms per point, so
            // the 50 steps of a 51-point line take about 1.25 s.
            _animationTimer.Interval = TimeSpan.FromMilliseconds(50/ sliderSpeed.Value);
            _animationTimer.Start();
            btnPlay.IsEnabled = false;
            btnPause.IsEnabled = true;
            txtStatus.Text = $"动画播放中：速度{sliderSpeed.Value}倍 (x={sliderSpeed.Value}) | 进度：{_currentPointIndex}/{_trajectoryPoints.Count}";
        }

        private void BtnPause_Click(object sender, RoutedEventArgs e)
        {
            // Stopping the timer keeps _currentPointIndex, so the next Play resumes from the same
            // point.
            _animationTimer.Stop();
            btnPlay.IsEnabled = true;
            btnPause.IsEnabled = false;
            txtStatus.Text = $"动画已暂停 | 当前进度：{_currentPointIndex}/{_trajectoryPoints.Count}进度：{_currentPointIndex}/{_trajectoryPoints.Count} | 当前坐标：X={_trajectoryPoints[_currentPointIndex].X:F2} Y={_trajectoryPoints[_currentPointIndex].Y:F2} Z={_trajectoryPoints[_currentPointIndex].Z:F2}";
        }
        /// <summary>
        /// Writes one CSV row per interpolated point, each tagged with its source line number and
        /// code. A single linear move therefore gives 51 rows and an arc 151. Any existing file at
        /// the chosen path is overwritten.
        /// </summary>
        private void BtnExport_Click(object sender, SaveFileButton.SaveFileButtonBouseEventArgs e)
        {
            if (_trajectoryPoints == null || _trajectoryPoints.Count == 0)
            {
                MessageBox.Show("请先生成轨迹！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            try
            {
                using (StreamWriter sw = new StreamWriter(e.SaveFileName, false, Encoding.UTF8))
                {
                    // 写入表头
                    sw.WriteLine("行号,G代码,X坐标(mm),Y坐标(mm),Z坐标(mm)");
                    // 写入轨迹数据（按执行顺序导出）
                    foreach (var point in _trajectoryPoints)
                    {
                        sw.WriteLine($"{point.CommandLine},{point.GCode},{point.X:F3},{point.Y:F3},{point.Z:F3}");
                    }
                }
                txtStatus.Text = $"轨迹数据已导出：{e.SaveFileName}（共{_trajectoryPoints.Count}行）";
                MessageBox.Show($"导出成功！\n文件路径：{e.SaveFileName}", "成功", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("导出失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                txtStatus.Text = "导出失败：" + ex.Message;
            }
        }
        /// <summary>
        /// Uses the same mapping as UpdateToolPosition, so the marker and the drawn line stay
        /// aligned.
        /// </summary>
        private void DrawTrajectoryLine()
        {
            PointCollection points = new PointCollection();
            foreach (var point in _trajectoryPoints)
            {
                double screenX = point.X * _scale + _offsetX;
                double screenY = -(point.Y * _scale + _offsetY);
                points.Add(new Point(screenX, screenY));
            }
            polylineTrajectory.Points = points;
        }
        private void UpdateToolPosition()
        {
            // Out-of-range indexes are ignored instead of throwing. This also covers calls made
            // before any trajectory exists, such as those from UpdateLabelInfo.
            if (_trajectoryPoints == null || _trajectoryPoints.Count == 0 || _currentPointIndex >= _trajectoryPoints.Count)
                return;
            var currentPoint = _trajectoryPoints[_currentPointIndex];
            // Canvas 坐标系：Y向下为正，因此需要对 Y 取反
            double canvasX = currentPoint.X * _scale + _offsetX;
            double canvasY = -(currentPoint.Y * _scale + _offsetY);

            Canvas.SetLeft(ellipseTool, canvasX);
            Canvas.SetTop(ellipseTool, canvasY);
        }
        private void AnimationTimer_Tick(object sender, EventArgs e)
        {
            // At the last index the timer stops and the buttons return to their idle state before
            // any further step.
            if (_currentPointIndex >= _trajectoryPoints.Count - 1)
            {
                _animationTimer.Stop();
                btnPlay.IsEnabled = true;
                btnPause.IsEnabled = false;
                txtStatus.Text = $"动画播放完成！共{_trajectoryPoints.Count}个插值点";
                return;
            }
            // Advances one point per tick, so the speed depends on the timer interval and on how
            // densely the generator interpolated.
            _currentPointIndex++;
            UpdateToolPosition();
            txtStatus.Text = $"动画播放中：速度{sliderSpeed.Value}倍 (x={sliderSpeed.Value}) | 进度：{_currentPointIndex}/{_trajectoryPoints.Count} | 当前坐标：X={_trajectoryPoints[_currentPointIndex].X:F2} Y={_trajectoryPoints[_currentPointIndex].Y:F2} Z={_trajectoryPoints[_currentPointIndex].Z:F2}";
        }
        private void LoadFile_Click(object sender, OpenFileButton.OpenFileButtonMouseEventArgs e)
        {
            try
            {
                // The file is read as UTF-8 and the trajectory is generated at once. A read
                // failure leaves the editor text unchanged.
                txtGCodeEditor.Text = File.ReadAllText(e.OpenFileName, Encoding.UTF8);
                txtStatus.Text = $"已加载：{e.OpenFileName}（共{txtGCodeEditor.LineCount}行）";
                PathGenerate();
            }
            catch (Exception ex)
            {
                MessageBox.Show("加载文件失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                txtStatus.Text = "加载失败：" + ex.Message;
            }
        }

        private void Viewbox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateLabelInfo();
        }

        /// <summary>
        /// Keeps the label and marker a constant size on screen while the Viewbox scales the
        /// canvas. A 500-pixel Viewbox over the default 1000-wide canvas gives scaleX 0.5. The font
        /// then becomes 24 and the marker 12 canvas units, which show as 12 and 6 pixels.
        /// </summary>
        private void UpdateLabelInfo()
        {
            Size originalSize = canvasTrajectory.RenderSize; 

            // Before the canvas is measured its render size is zero and would divide by zero, so
            // nothing happens until it has a size.
            if (originalSize.Width > 0 && originalSize.Height > 0)
            {
                double scaleX = GViewBox.ActualWidth / originalSize.Width;
                double scaleY = GViewBox.ActualHeight / originalSize.Height;

                Lbl_Axis.FontSize = 12/ scaleX;
                ellipseTool.Width = 6/ scaleX;
                // Centres the marker on the canvas origin. UpdateToolPosition then moves it to the
                // current point when a trajectory exists.
                Canvas.SetLeft(ellipseTool, -ellipseTool.Width/2);
                Canvas.SetTop(ellipseTool, -ellipseTool.Width/2);
                UpdateToolPosition();
            }
        }

        private void canvasTrajectory_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateLabelInfo();
        }
    }
}
