/*
 * Panel that ToastItem finds or creates to stack toasts; its static constructor selects its own
 * default style.
 */
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.WpfControl
{
  public class ToastPanel : StackPanel
  {
    static ToastPanel()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ToastPanel), new FrameworkPropertyMetadata(typeof(ToastPanel)));
    }
    public ToastPanel() : base()
    {

    }
  }
}
