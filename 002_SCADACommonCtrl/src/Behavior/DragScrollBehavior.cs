/*
 * Lets the user pan a ScrollViewer by holding the left mouse button and dragging over the attached
 * element. A press that does not land on a ScrollBar starts a 100 ms wait. If the button is still
 * held after the wait, the press point is stored, the cursor becomes a hand and dragging turns on.
 * Each move while dragging shifts the scroll offsets by the distance between the press point and
 * the current pointer. Releasing any button turns dragging off.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using SCADA.CommonCtrl.WpfHelper;
using Microsoft.Xaml.Behaviors;

namespace SCADA.CommonCtrl.Behavior
{
    /// <summary>
    /// 拖动事件触发
    /// </summary>
    public class DragScrollBehavior : Behavior<FrameworkElement>
    {
        #region 拖动
        /// <summary>
        /// 起始点
        /// </summary>
        private Point _clickPoint = new Point(0, 0);
        /// <summary>
        /// 是否拖动
        /// </summary>
        private bool IsDragging;
        /// <summary>
        /// Preview events are used so the behavior sees mouse input before child controls handle
        /// it.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseDown += new MouseButtonEventHandler(AssociatedObject_MouseDown);
            this.AssociatedObject.PreviewMouseUp += new MouseButtonEventHandler(AssociatedObject_MouseUp);
            this.AssociatedObject.PreviewMouseMove += new MouseEventHandler(AssociatedObject_MouseMove);
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && IsDragging)
            {
                var currentPoint = e.MouseDevice.GetPosition(sender as IInputElement);
                // The shift is the press point minus the current point. Moving the pointer 30 px
                // right gives shiftX = -30, which lowers HorizontalOffset, so the content follows
                // the pointer.
                var shiftX = _clickPoint.X - currentPoint.X;
                var shiftY = _clickPoint.Y - currentPoint.Y;

                ScrollViewer scrollViewer = null;
                // For an ItemsControl the ScrollViewer is searched among its descendants; for any
                // other element it is searched among its ancestors. One must exist on that path,
                // because the result is used without a null check.
                var itc = (sender as ItemsControl);
                if (itc != null)
                {
                    scrollViewer = itc.GetChildObject<ScrollViewer>(null);
                }
                else
                {
                    scrollViewer = (sender as FrameworkElement).GetParentObject<ScrollViewer>();
                }
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + shiftX);
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + shiftY);
            }
        }

        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Resets on any button release, whether or not a drag was started.
            AssociatedObject.Cursor = Cursors.Arrow;
            IsDragging = false;
        }

        private void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the first press of a click starts the check, so the second press of a double
            // click (ClickCount 2) does not.
            if (e.ClickCount == 1)//鼠标单击启动或关闭拖动
            {
                //防止和子元素操作冲突，比如scrollbar
                Point pointToWindow = Mouse.GetPosition(AssociatedObject);
                // The hit test finds the innermost element under the pointer, and a press anywhere
                // inside a ScrollBar leaves the scroll bar to work on its own.
                FrameworkElement obj = AssociatedObject.InputHitTest(pointToWindow) as FrameworkElement;
                var scrollbar = obj.GetParentObject<ScrollBar>();
                if (scrollbar != null)
                {
                    return;
                }
                // The 100 ms wait runs on a pool thread, then the button state is read back on the
                // UI thread, so a quick click never enters drag mode.
                Task.Run(async () =>
                {
                    await Task.Delay(100);
                    var time = System.DateTime.Now;
                    Dispatcher.Invoke(new System.Action(() =>
                    {
                        if (Mouse.LeftButton == MouseButtonState.Pressed)
                        {
                            // The position comes from the original press event, relative to the
                            // sender, so it is the press point and not the position after the
                            // wait.
                            _clickPoint = e.GetPosition(sender as IInputElement);
                            AssociatedObject.Cursor = Cursors.Hand;
                            IsDragging = true;
                        }
                    }));
                });
            }
        }

        /// <summary>
        /// Unsubscribing with newly created delegates works because delegate equality compares
        /// target and method.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.PreviewMouseDown -= new MouseButtonEventHandler(AssociatedObject_MouseDown);
            this.AssociatedObject.PreviewMouseUp -= new MouseButtonEventHandler(AssociatedObject_MouseUp);
            this.AssociatedObject.PreviewMouseMove -= new MouseEventHandler(AssociatedObject_MouseMove);
        }
        #endregion
    }
}
