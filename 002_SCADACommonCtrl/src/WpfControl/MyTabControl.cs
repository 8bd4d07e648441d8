/*
 * A TabControl whose template adds a pop-up list of open tabs and left and right arrows that
 * scroll the header strip. Each time the list button is clicked, the list is rebuilt from the
 * current Items, one menu entry per CloseTabItem. Clicking an entry selects the first tab whose
 * string Header equals the entry's header and closes the pop-up. OnApplyTemplate must find every
 * named part, or the hookups throw.
 */
using MahApps.Metro.IconPacks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SCADA.CommonCtrl.WpfControl
{
  /// <summary>
  /// 显示标题的TabControl
  /// </summary>
  public class MyTabControl : TabControl
  {
    private Button popupButton;
    private Popup tableItemListPopup;
    private StackPanel tabItemListStackPanel;
    private PackIconMaterial leftPackMaterial;
    private PackIconMaterial rightPackMaterial;

    public static readonly DependencyProperty IsShowHederTextProperty =
           DependencyProperty.Register("IsShowHederText", typeof(bool), typeof(MyTabControl), new PropertyMetadata(true));

    static MyTabControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(MyTabControl), new FrameworkPropertyMetadata(typeof(MyTabControl)));
    }
    public MyTabControl() : base()
    {

    }
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // All five parts are used unchecked below, so the template must define each name.
      tabItemListStackPanel = (StackPanel)Template.FindName("TabItemListStackPanel", this);
      tableItemListPopup = (Popup)Template.FindName("TabItemListPopup", this);
      this.popupButton = (Button)Template.FindName("PopupButton", this);
      popupButton.Click += PopupButton_Click;

      leftPackMaterial = (PackIconMaterial)Template.FindName("PART_LeftIcon", this);
      rightPackMaterial = (PackIconMaterial)Template.FindName("PART_RightIcon", this);
      var sv = (ScrollViewer)Template.FindName("PART_Headsv", this);
      // A double click also raises two MouseLeftButtonDown events first, so it scrolls one line
      // twice before jumping to the end.
      leftPackMaterial.MouseDoubleClick += (s, e) =>
      {
        sv.ScrollToLeftEnd();
      };
      leftPackMaterial.MouseLeftButtonDown += (s, e) =>
      {
        sv.LineLeft();
      };

      rightPackMaterial.MouseDoubleClick += (s, e) =>
      {
        sv.ScrollToRightEnd();
      };
      rightPackMaterial.MouseLeftButtonDown += (s, e) =>
      {
        sv.LineRight();
      };
    }

    public bool IsShowHederText
    {
      get { return (bool)GetValue(IsShowHederTextProperty); }
      set { SetValue(IsShowHederTextProperty, value); }
    }

    private void PopupButton_Click(object sender, RoutedEventArgs e)
    {
      tableItemListPopup.IsOpen = true;
      // The old entries hold the tabs' ContextMenuIcon objects; clearing Icon releases each
      // element from its MenuItem so the new MenuItem built below can host the same element.
      foreach (var child in tabItemListStackPanel.Children)
      {
        if (child is MenuItem oldMenuItem)
        {
          oldMenuItem.Icon = null;
        }
      }
      tabItemListStackPanel.Children.Clear();
      foreach (var item in Items)
      {
        // Only CloseTabItem entries are listed; any other item in Items is skipped.
        var tabItem = item as CloseTabItem;
        if (tabItem != null)
        {
          var menuItem = new MenuItem()
          {
            Header = tabItem.Header,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Icon = tabItem.ContextMenuIcon
          };
          // The dimming is applied to the tab's own icon object, not a copy, so it shows wherever
          // that element is used.
          if (menuItem.Icon is UIElement element)
          {
            element.Opacity = 0.5;
          }
          tabItemListStackPanel.Children.Add(menuItem);
          menuItem.Click += MenuItem_Click;
        }
      }
    }

    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
      // Headers are cast to string, so tabs and entries must carry string headers for the match to
      // work.
      string header = (string)((MenuItem)sender).Header;
      CloseTabItem itemToFocus = null;
      foreach (var item in Items)
      {
        var tabItem = item as CloseTabItem;
        if (tabItem != null)
        {
          // With duplicate headers, the first matching tab is selected and the loop stops.
          if ((string)tabItem.Header == header)
          {
            itemToFocus = tabItem;
            tabItem.IsSelected = true;
            tableItemListPopup.IsOpen = false;
            break;
          }
        }
      }




    }
  }
}
