/*
 * Custom window that looks up its template by its own type. It wires the standard close, maximise,
 * minimise, restore and system-menu routed commands to WPF's SystemCommands helpers, and exposes
 * two DelegateCommand properties for a template to bind to. Resize-related commands are enabled
 * according to ResizeMode, and each instance takes its icon from the application's main window.
 */
using SCADA.CommonCtrl.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SCADA.CommonCtrl.WpfWindow
{
    public class WrapWindow : Window
    {
        public static readonly DependencyProperty CanPopupProperty =
            DependencyProperty.Register("CanPopup", typeof(bool), typeof(WrapWindow), new PropertyMetadata(true));
        public bool CanPopup
        {
            get { return (bool)GetValue(CanPopupProperty); }
            set { SetValue(CanPopupProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty TopmostCommandProperty
            = System.Windows.DependencyProperty.Register("TopmostCommand", typeof(DelegateCommand), typeof(WrapWindow), new System.Windows.PropertyMetadata(null));
        public DelegateCommand TopmostCommand
        {
            get => (DelegateCommand)GetValue(TopmostCommandProperty);
            set => SetValue(TopmostCommandProperty, value);
        }

        public static readonly System.Windows.DependencyProperty PopupCommandProperty
            = System.Windows.DependencyProperty.Register("PopupCommand", typeof(DelegateCommand), typeof(WrapWindow), new System.Windows.PropertyMetadata(null));
        public DelegateCommand PopupCommand
        {
            get => (DelegateCommand)GetValue(PopupCommandProperty);
            set => SetValue(PopupCommandProperty, value);
        }

        static WrapWindow()
        {
            // Overriding the default style key makes WPF apply the theme style keyed by WrapWindow
            // instead of the plain Window style, so template buttons can raise these commands.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WrapWindow), new FrameworkPropertyMetadata(typeof(WrapWindow)));
        }

        public WrapWindow()
        {
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, CloseWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, MaximizeWindow, CanResizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, MinimizeWindow, CanMinimizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, RestoreWindow, CanResizeWindow));
            CommandBindings.Add(new CommandBinding(SystemCommands.ShowSystemMenuCommand, ShowSystemMenu));

            TopmostCommand = new DelegateCommand(() =>
            {
                // Each execution flips Topmost, so the same command both pins and unpins the
                // window.
                Topmost = !Topmost;
            }, () => true);

            PopupCommand = new DelegateCommand(() =>
            {
                PopupWindow();
            }, () => true);

            // Application.Current and its MainWindow must be non-null when the window is
            // constructed, otherwise this line throws.
            Icon = Application.Current.MainWindow.Icon;
        }

        private void CanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            // Maximise and restore are enabled only in the CanResize or CanResizeWithGrip modes,
            // so CanMinimize alone enables just minimise.
            e.CanExecute = ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip;
        }

        private void CanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ResizeMode != ResizeMode.NoResize;
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e) {
            Close();
            // Clearing Content after closing releases the window's reference to its content
            // element.
            Content = null;
        }

        private void MaximizeWindow(object sender, ExecutedRoutedEventArgs e) { SystemCommands.MaximizeWindow(this); }

        private void MinimizeWindow(object sender, ExecutedRoutedEventArgs e) { SystemCommands.MinimizeWindow(this); }

        private void RestoreWindow(object sender, ExecutedRoutedEventArgs e) { SystemCommands.RestoreWindow(this); }

        private void ShowSystemMenu(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource is FrameworkElement element)
            {
                // The menu is anchored below the element that raised the command. When maximised,
                // the point is (0, element height), for example (0, 30) for a caption 30 units
                // high. Otherwise the window's Left and Top plus the border are added, and the
                // point is then mapped from element to window coordinates.
                Point point = WindowState == WindowState.Maximized ? new Point(0.0, element.ActualHeight) : new Point(Left + BorderThickness.Left, element.ActualHeight + Top + BorderThickness.Top);
                point = element.TransformToAncestor(this).Transform(point);
                SystemCommands.ShowSystemMenu(this, point);
            }
        }

        private void PopupWindow()
        {
        }

    }
}
