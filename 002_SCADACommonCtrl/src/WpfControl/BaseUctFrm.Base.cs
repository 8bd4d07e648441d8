/*
 * Base of the screens: a toolbar, a busy overlay (AnimationConfig), add and query actions, and
 * child windows shown over the screen in the template part PART_DiaglogGrid (or over the content
 * when the template has none).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>The busy overlay: Content shows while IsShown.</summary>
    public class AnimationConfig : ObservableObject
    {
        private bool isShown;
        private string msgContent;
        public object Content { get; set; } = new ProgressBar { IsIndeterminate = true, Width = 200, Height = 8 };
        /// <summary>The message shown under the busy indicator.</summary>
        public string MsgContent { get => msgContent; set { msgContent = value; OnPropertyChanged(); } }
        public bool IsShown { get => isShown; private set { isShown = value; OnPropertyChanged(); } }
        public void Show() => IsShown = true;
        public void Hide() => IsShown = false;
    }

    public class BaseUctFrm : BaseUserControl
    {
        public static readonly DependencyProperty ToolBarProperty =
            DependencyProperty.Register("ToolBar", typeof(FrameworkElement), typeof(BaseUctFrm));
        public static readonly DependencyProperty IsAdminProperty =
            DependencyProperty.Register("IsAdmin", typeof(bool), typeof(BaseUctFrm), new PropertyMetadata(false));
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(BaseUctFrm), new PropertyMetadata(false));

        /// <summary>The default template (Themes/Generic.xaml) holds the toolbar, the content, PART_DiaglogGrid and the overlay.</summary>
        static BaseUctFrm() { DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseUctFrm), new FrameworkPropertyMetadata(typeof(BaseUctFrm))); }

        public BaseUctFrm() { ToolBar = new StackPanel { Orientation = Orientation.Horizontal }; }

        public FrameworkElement ToolBar { get => (FrameworkElement)GetValue(ToolBarProperty); set => SetValue(ToolBarProperty, value); }
        /// <summary>True while the screen is the selected tab.</summary>
        public bool IsActive { get; private set; }
        public bool IsAdmin { get => (bool)GetValue(IsAdminProperty); set => SetValue(IsAdminProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public AnimationConfig AnimationConfig { get; } = new AnimationConfig();

        /// <summary>Run by the add button; the parameter is the button's CommandParameter.</summary>
        public virtual Action<object> OnAdd { get; set; }

        protected virtual void Query() { }

        /// <summary>Its tab was selected.</summary>
        public virtual void Activit() => IsActive = true;

        /// <summary>Its tab was left.</summary>
        public virtual void UnActivite() => IsActive = false;

        /// <summary>Its tab is closing: hide the busy overlay and any child windows.</summary>
        public virtual void Close()
        {
            IsActive = false;
            AnimationConfig.Hide();
            (Template?.FindName("PART_DiaglogGrid", this) as Panel)?.Children.Clear();
        }

        /// <summary>Shows content in a child window over this screen; callBack runs on OK and closes the window when it returns true.</summary>
        public void ShowChildWindow(object content, string caption, Func<bool> callBack = null)
            => Show(content, true, true, caption, callBack);

        /// <summary>As above, with the title bar and buttons chosen; callBack runs on OK and the window closes.</summary>
        public void ShowChildWindow(object content, bool showTitle, bool showButton, string caption, Action callBack)
            => Show(content, showTitle, showButton, caption, callBack == null ? (Func<bool>)null : () => { callBack(); return true; });

        private void Show(object content, bool showTitle, bool showButton, string caption, Func<bool> callBack)
        {
            var host = Template?.FindName("PART_DiaglogGrid", this) as Panel;
            var window = new ChildWindow();
            if (host != null)
            {
                host.Children.Add(window);
            }
            else
            {
                // No overlay part: lay the window over the current content.
                var grid = new Grid();
                var old = Content;
                Content = null;
                grid.Children.Add(old as UIElement ?? new ContentControl { Content = old });
                grid.Children.Add(window);
                Content = grid;
            }
            window.ShowDialog(content, showTitle, showButton, caption, callBack);
        }
    }
}
