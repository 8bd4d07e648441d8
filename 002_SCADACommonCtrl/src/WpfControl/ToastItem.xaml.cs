/*
 * A transient notification that fades in, waits, then fades and slides up out of view before
 * removing itself. Show places it in a ToastPanel inside the given panel, creating one if none
 * exists, then starts a 100 ms fade-in whose completion runs the rest. With the default 2000 ms,
 * the item is removed about 100 + 2000 + 300 + 1000 = 3400 ms after Show. Removal only happens
 * when the item sits inside a ToastPanel.
 */
using SCADA.CommonCtrl.WpfHelper;
using SCADA.CommonLib;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SCADA.CommonCtrl.WpfControl
{
  /// <summary>
  /// UctToast.xaml 的交互逻辑
  /// </summary>
  public partial class ToastItem : UserControl
  {
    /// <summary>
    /// Display times in milliseconds, passed to Task.Delay.
    /// </summary>
    private const int LONG_DELAY = 3500;
    private const int SHORT_DELAY = 2000;
    /// <summary>
    /// Set by each Show call and read once the fade-in completes.
    /// </summary>
    private int showTime;

    public static readonly DependencyProperty ControlStyleProperty =
                  DependencyProperty.Register("ControlStyle", typeof(ControlStyle), typeof(ToastItem),
                      new PropertyMetadata(ControlStyle.Default, null));

    public static readonly DependencyProperty MessageProperty =
                  DependencyProperty.Register("Message", typeof(object), typeof(ToastItem), new PropertyMetadata(null));

    public ToastItem()
    {
      InitializeComponent();
      // Starts invisible for the fade-in; DataContext is the control itself so its XAML can bind
      // to Message and ControlStyle.
      this.Opacity = 0;
      this.DataContext = this;
    }
    public ControlStyle ControlStyle
    {
      get { return (ControlStyle)GetValue(ControlStyleProperty); }
      set { SetValue(ControlStyleProperty, value); }
    }
    public object Message
    {
      get { return GetValue(MessageProperty); }
      set { SetValue(MessageProperty, value); }
    }
    private async void ShowAnn_Completed(object sender, EventArgs e)
    {
      // Runs on the UI thread after the awaits, so the animations below can start without a
      // dispatcher call.
      await Task.Delay(showTime);
      var hideAni = new DoubleAnimation() { To = 0, Duration = TimeSpan.FromMilliseconds(500) };

      await Task.Delay(300);
      BeginAnimation(FrameworkElement.OpacityProperty, hideAni);
      // A top margin of minus the control's height slides it up by its own height while it fades.
      var removeAni = new ThicknessAnimation(new Thickness(0, this.ActualHeight * -1, 0, 0), TimeSpan.FromMilliseconds(1000))
      {
      };
      removeAni.Completed += RemoveAni_Completed;
      BeginAnimation(FrameworkElement.MarginProperty, removeAni);
    }

    private void hideAni_Completed(object sender, EventArgs e)
    {

    }

    private void RemoveAni_Completed(object sender, EventArgs e)
    {
      // Finds the enclosing ToastPanel; if there is none, the item stays in the tree, fully
      // transparent.
      var toastPanel = VisualHelper.GetParentObject<ToastPanel>(this);
      if (toastPanel != null)
      {
        toastPanel.Children.Remove(this);
      }
    }


    public void Show(int time = SHORT_DELAY)
    {
      // With no parent, the caller must already have placed the item in the visual tree for it to
      // appear and later be removed.
      Show(null, time);
    }
    public void ShowLongTime()
    {
      Show(LONG_DELAY);
    }
    public void ShowShortTime()
    {
      Show(SHORT_DELAY);
    }
    public void Show(Panel parent, int time = SHORT_DELAY)
    {
      if (parent != null)
      {
        // Reuses the first ToastPanel found under parent so that successive toasts stack in one
        // panel.
        var tp = VisualHelper.GetChildObjects<ToastPanel>(parent).FirstOrDefault();
        if (tp != null)
        {
          tp.Children.Add(this);
        }
        else
        {
          tp = new ToastPanel();
          parent.Children.Add(tp);
          tp.Children.Add(this);
        }

      }

      showTime = time;

      var ani = new DoubleAnimation(1, TimeSpan.FromMilliseconds(100));
      ani.Completed += ShowAnn_Completed;

      BeginAnimation(FrameworkElement.OpacityProperty, ani);
    }

    public void ShowLongTime(Panel parent)
    {
      Show(parent, LONG_DELAY);
    }
    public void ShowShortTime(Panel parent)
    {
      Show(parent, SHORT_DELAY);
    }
  }
}
