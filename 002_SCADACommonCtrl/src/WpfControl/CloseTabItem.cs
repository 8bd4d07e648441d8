/*
 * A tab whose template supplies a close button, a pop-out button and a header context menu; each
 * of these ends in Close, which only raises Closing with a ChildCloseModel and leaves the actual
 * removal of tabs to whoever handles that event. Selecting and unselecting the tab activates and
 * deactivates a hosted BaseUctFrm. The pop-out path detaches that form, asks the owner to remove
 * this tab, and shows the form in its own WrapWindow, closing the form when that window closes.
 * OnApplyTemplate must run against a template that has all three named parts before any of these
 * buttons work.
 */
using SCADA.CommonLib;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.WpfControl
{
  /// <summary>
  /// 可关闭标签页
  /// </summary>
  public class CloseTabItem : TabItem
  {
    /// <summary>
    /// CloseMode tells the handler which tabs to close relative to sender: this one, all, those
    /// left or right of it, or all but it.
    /// </summary>
    public delegate void CloseingHandler(object sender, ChildCloseModel CloseMode);

    private Button closeButton;
    private ContextMenu headerMenu;
    private Button popupButton;

    public static readonly DependencyProperty IsValueChangedProperty =
        DependencyProperty.Register("IsValueChanged", typeof(bool), typeof(CloseTabItem), new PropertyMetadata(false));

    public static readonly DependencyProperty CanClosedProperty =
        DependencyProperty.Register("CanClosed", typeof(bool), typeof(CloseTabItem), new PropertyMetadata(true));

    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register("Icon", typeof(object), typeof(CloseTabItem), new PropertyMetadata(null));

    public static readonly DependencyProperty ContextMenuIconProperty =
        DependencyProperty.Register("ContextMenuIcon", typeof(object), typeof(CloseTabItem), new PropertyMetadata(null));

    public static readonly DependencyProperty AccessTypeProperty =
        DependencyProperty.Register("AccessType", typeof(AccessTypes), typeof(CloseTabItem), new PropertyMetadata(AccessTypes.删除));

    /// <summary>
    /// Looks up the default style keyed by this type, so the theme style supplies the template with
    /// the named parts used in OnApplyTemplate.
    /// </summary>
    static CloseTabItem()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(CloseTabItem), new FrameworkPropertyMetadata(typeof(CloseTabItem)));
    }

    /// <summary>
    /// Close raises only this event; with no subscriber nothing is closed.
    /// </summary>
    public event CloseingHandler Closing;
    public bool IsValueChanged
    {
      get { return (bool)GetValue(IsValueChangedProperty); }
      set { SetValue(IsValueChangedProperty, value); }
    }

    public string FilePath { get; set; }

    /// <summary>
    /// Each part is cast straight away, so a template without CloseButton, PopupButton or
    /// HeaderMenu makes the handler hookup throw.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      closeButton = (Button)Template.FindName("CloseButton", this);
      closeButton.Click += new RoutedEventHandler(CloseButton_Click);


      popupButton = (Button)Template.FindName("PopupButton", this);
      popupButton.Click += new RoutedEventHandler(PopupButton_Click);

      headerMenu = (ContextMenu)Template.FindName("HeaderMenu", this);
      // Every item in HeaderMenu is cast to MenuItem, so the menu must hold nothing else, such as
      // a Separator.
      foreach (MenuItem item in headerMenu.Items)
      {
        item.Click += new RoutedEventHandler(Menuitem_Click);
      }

    }

    /// <summary>
    /// Moves the hosted form out of this tab into its own window. If the tab's Content is not a
    /// BaseUctFrm, nothing happens.
    /// </summary>
    private void PopupButton_Click(object sender, RoutedEventArgs e)
    {
      var uc = this.Content as BaseUctFrm;
      if (uc == null)
        return;
      // The form is cleared from its ContentPresenter and from this tab first, because a WPF
      // element can have only one parent and the WrapWindow could not host it otherwise.
      var c = uc.Parent;
      c?.SetValue(ContentPresenter.ContentProperty, null);
      Content = null;
      // Asks the owner to remove this tab, now empty, before the form is shown elsewhere.
      Close(ChildCloseModel.CloseMe);
      var w = new WpfWindow.WrapWindow
      {
        FontSize = 14,
        Content = uc,
        Title = uc.Title,
      };

      //监控子窗口关闭
      w.Closed += (s, e1) =>
        {
          // When the window closes, the form is detached again and its own Close is called, so
          // closing the window also closes the form.
          var cuc = w.Content as BaseUctFrm;
          if (cuc != null)
          {
            var p = cuc.Parent;
            p?.SetValue(ContentPresenter.ContentProperty, null);
            cuc.Content = null;
            cuc.Close();
          }
        };

      w.Show();
    }

    private void Menuitem_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The menu command is chosen by exact header text; a header matching none of the four does
        // nothing, and an exception thrown by a Closing handler is caught and printed to debug
        // output.
        if (((MenuItem)sender).Header.ToString().CompareTo("关闭所有窗口") == 0)
        {
          Close(ChildCloseModel.CloseAll);
        }
        else if (((MenuItem)sender).Header.ToString().CompareTo("关闭左侧窗口") == 0)
        {
          Close(ChildCloseModel.CloseLeft);
        }
        else if (((MenuItem)sender).Header.ToString().CompareTo("关闭右侧窗口") == 0)
        {
          Close(ChildCloseModel.CloseRight);
        }
        else if (((MenuItem)sender).Header.ToString().CompareTo("关闭其他窗口") == 0)
        {
          Close(ChildCloseModel.CLoseAllButMe);
        }
      }
      catch (Exception ex)
      {
        Debug.Print(ex.Message);
      }
    }

    /// <summary>
    /// 关闭按钮
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      // Same as Close(), since CloseMe is the default mode.
      Close(ChildCloseModel.CloseMe);
    }
    protected override void OnSelected(RoutedEventArgs e)
    {
      base.OnSelected(e);
      // Tells the hosted form it became the visible page, so it can resume its own work.
      if (this.Content is BaseUctFrm)
      {
        ((BaseUctFrm)this.Content).Activit();
      }

    }
    protected override void OnUnselected(RoutedEventArgs e)
    {
      base.OnUnselected(e);
      // Counterpart of OnSelected: the hosted form is told it is no longer visible.
      var c = this.Content as BaseUctFrm;
      if (c != null)
      {
        c.UnActivite();
      }
    }
    #region 依赖属性
    public bool CanClosed
    {
      get { return (bool)GetValue(CanClosedProperty); }
      set { SetValue(CanClosedProperty, value); }
    }
    public object Icon
    {
      get { return GetValue(IconProperty); }
      set { SetValue(IconProperty, value); }
    }
    public object ContextMenuIcon
    {
      get { return GetValue(ContextMenuIconProperty); }
      set { SetValue(ContextMenuIconProperty, value); }
    }

    #endregion

    #region 非依赖属性
    /// <summary>
    /// 关闭前
    /// 返回true表示保存成功，false表示保存失败，阻止关闭页面
    /// </summary>
    public Func<bool> OnSave { get; set; }

    protected void OnClosing(CancelEventArgs e)
    {
    }

    /// <summary>
    /// Only forwards the mode to Closing subscribers; CanClosed and OnSave are not checked here.
    /// </summary>
    public void Close(ChildCloseModel CloseModel = ChildCloseModel.CloseMe)
    {
      Closing?.Invoke(this, CloseModel);
    }
    public AccessTypes AccessType
    {
      get { return (AccessTypes)GetValue(AccessTypeProperty); }
      set { SetValue(AccessTypeProperty, value); }
    }

    #endregion
  }
}
