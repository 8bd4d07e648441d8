/*
 * Code-behind for a strip of window-control buttons (previous, next, setup, minimize, full screen,
 * close) that fades in on hover. Each click is reported twice: through a plain CLR event for
 * direct subscribers, then through a bubbling routed event whose source is the button.
 * IsFullScreen decides whether the full-screen button reports FullScreen or UnFullScreen.
 */
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// FullScreenButtons.xaml 的交互逻辑
    /// </summary>
    public partial class FullScreenButtons : UserControl
    {
        public FullScreenButtons()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Plain events, invoked with the original click sender and args. They are separate from
        /// the routed events below, so a handler attached to one does not receive the other.
        /// </summary>
        public event RoutedEventHandler MinWindow;
        public event RoutedEventHandler ShowNext;
        public event RoutedEventHandler ShowPre;
        public event RoutedEventHandler Setup;
        public event RoutedEventHandler FullScreen;
        public event RoutedEventHandler UnFullScreen;
        public event RoutedEventHandler CloseCurrent;

        /// <summary>
        /// Bubbling routed events raised after the matching CLR event; an ancestor can handle them
        /// with AddHandler on these fields without holding a reference to this control.
        /// </summary>
        public static RoutedEvent ShowNextEvent = EventManager.RegisterRoutedEvent("ShowNext",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FullScreenButtons));
        public static RoutedEvent ShowPreEvent = EventManager.RegisterRoutedEvent("ShowPre",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FullScreenButtons));
        public static RoutedEvent SetupEvent = EventManager.RegisterRoutedEvent("Setup",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FullScreenButtons));
        public static RoutedEvent UnFullScreenEvent = EventManager.RegisterRoutedEvent("UnFullScreen",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FullScreenButtons));
        public static RoutedEvent MinWindowEvent = EventManager.RegisterRoutedEvent("MinWindow",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FullScreenButtons));
        public static RoutedEvent FullScreenEvent = EventManager.RegisterRoutedEvent("FullScreen",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FullScreenButtons));
        public static RoutedEvent CloseCurrentEvent = EventManager.RegisterRoutedEvent("CloseCurrent",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FullScreenButtons));
        /// <summary>
        /// Only read here: Button_Click never changes it, so the host must update it after handling
        /// FullScreen or UnFullScreen for the next click to pick the other event.
        /// </summary>
        public bool IsFullScreen
        {
            get { return (bool)GetValue(IsFullScreenProperty); }
            set { SetValue(IsFullScreenProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsFullScreen.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsFullScreenProperty =
            DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(FullScreenButtons), new PropertyMetadata(false));


        /// <summary>
        /// Opacity multiplies down the tree: the hovered grid at 1 inside this control at 0.5
        /// renders at 0.5. After the mouse leaves, 0.5 times 0 renders fully transparent, while the
        /// grid still receives mouse events.
        /// </summary>
        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((UIElement)sender).Opacity = 1;
            Opacity = 0.5;
        }

        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((UIElement)sender).Opacity = 0.5;
            Opacity = 0;
        }

        /// <summary>
        /// The sender is compared by reference with the buttons named in the XAML to choose which
        /// event pair to raise. The routed event is raised only after the CLR handlers have run.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var s = (Button)sender;
            RoutedEventArgs evt = null;
            if (s == btn_fullscreen)
            {
                if (IsFullScreen)
                {
                    UnFullScreen?.Invoke(sender, e);
                    evt = new RoutedEventArgs(UnFullScreenEvent, sender);
                }
                else
                {
                    FullScreen?.Invoke(sender, e);
                    evt = new RoutedEventArgs(FullScreenEvent, sender);
                }

            }
            else if (s == btn_next)
            {
                ShowNext?.Invoke(sender, e);
                evt = new RoutedEventArgs(ShowNextEvent, sender);
            }
            else if (s == btn_pre)
            {
                ShowPre?.Invoke(sender, e);
                evt = new RoutedEventArgs(ShowPreEvent, sender);
            }
            else if (s == btn_setup)
            {
                Setup?.Invoke(sender, e);
                evt = new RoutedEventArgs(SetupEvent, sender);
            }
            else if (s == btn_min)
            {
                MinWindow?.Invoke(sender, e);
                evt = new RoutedEventArgs(MinWindowEvent, sender);
            }
            else if (s == btn_close)
            {
                CloseCurrent?.Invoke(sender, e);
                evt = new RoutedEventArgs(CloseCurrentEvent, sender);
            }
            RaiseEvent(evt);
        }
    }
}
