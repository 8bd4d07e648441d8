using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SCADA.CommonLib;
using SCADA.CommonLib.Helper;

namespace SCADA.CommonCtrl.WpfControl
{
    internal class AutoViewTitleCanCheck:BaseAutoViewTitle
    {
        CheckBox checkBox = new CheckBox();
        public AutoViewTitleCanCheck()
        {
            StackPanel s = new StackPanel() { Orientation = Orientation.Horizontal };
            TextBlock t = new TextBlock() { Text = "*", Foreground = System.Windows.Media.Brushes.Red };
            // The star reads ShowStar from this control because its DataContext is set to this;
            // ShowStar is bound to IsRequire on the inherited DataContext, so the data item drives
            // the star through that step.
            t.SetBinding(TextBlock.VisibilityProperty, new System.Windows.Data.Binding(nameof(ShowStar)) { Converter = new BooleanToVisibilityConverter() });
            t.DataContext = this;
            this.SetBinding(ShowStarProperty, new System.Windows.Data.Binding(nameof(IsRequire)));
            TextBlock text = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
            // Source = this ties Title and MaxTitleTextWidth to the control, whatever the
            // DataContext is; the StringFormat turns a non-string Title into its text.
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(Title)) { StringFormat = "{0}", Source = this });
            text.SetBinding(TextBlock.MaxWidthProperty, new System.Windows.Data.Binding(nameof(MaxTitleTextWidth)) { Source = this });
            text.Focusable = false;
            s.Children.Add(t);
            s.Children.Add(text);
            checkBox.Content = s;
            Content = checkBox;
            // The checked binding needs the attribute, so it is created when the DataContext
            // arrives rather than in the constructor.
            this.DataContextChanged += AutoViewTitleCanCheck_DataContextChanged;
        }

        private void AutoViewTitleCanCheck_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is AutoViewPropertyAttribute attribute)
            {
                // attribute.IsEnableBinding serves as a property path string, evaluated on the
                // object returned by GetValueByPath("Source") on the attribute. IsChecked binds
                // two-way by default, so ticking the box writes back through that path. Any other
                // DataContext type leaves the earlier binding in place.
                this.checkBox.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding(attribute.IsEnableBinding) { Source = e.NewValue?.GetValueByPath("Source") });
            }
        }
    }
    internal class AutoViewTitleRadio : BaseAutoViewTitle
    {
        RadioButton checkBox = new RadioButton();
        public AutoViewTitleRadio()
        {
            StackPanel s = new StackPanel() { Orientation = Orientation.Horizontal };
            TextBlock t = new TextBlock() { Text = "*", Foreground = System.Windows.Media.Brushes.Red };
            // Unlike the CheckBox variant, the star binds IsRequire directly from the inherited
            // DataContext, without passing through ShowStar.
            t.SetBinding(TextBlock.VisibilityProperty, new System.Windows.Data.Binding(nameof(IsRequire)) { Converter = new BooleanToVisibilityConverter() });
            TextBlock text = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(Title)) { StringFormat = "{0}", Source = this });
            text.SetBinding(TextBlock.MaxWidthProperty, new System.Windows.Data.Binding(nameof(MaxTitleTextWidth)) { Source = this });
            text.Focusable = false;
            s.Children.Add(t);
            s.Children.Add(text);
            // GroupName comes from TitleGroup on the DataContext, so titles whose items share a
            // TitleGroup value form one exclusive choice.
            checkBox.SetBinding(RadioButton.GroupNameProperty, new System.Windows.Data.Binding(nameof(TitleGroup)));
            checkBox.Content = s;
            Content = checkBox;
            this.DataContextChanged += AutoViewTitleCanCheck_DataContextChanged;
        }

        private void AutoViewTitleCanCheck_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is AutoViewPropertyAttribute attribute)
            {
                // Same rule as the CheckBox variant: the path comes from IsEnableBinding and the
                // source from the attribute's Source, and the binding is made only for
                // AutoViewPropertyAttribute contexts.
                this.checkBox.SetBinding(RadioButton.IsCheckedProperty, new System.Windows.Data.Binding(attribute.IsEnableBinding) { Source = e.NewValue?.GetValueByPath("Source") });
            }
        }
    }
    /// <summary>
    /// 主要是本列Title
    /// </summary>
    public class BaseAutoViewTitle : BaseUserControl
    {
        /// <summary>
        /// Defaults to false; AutoViewTitleCanCheck's star visibility reads it.
        /// </summary>
        public bool ShowStar { get => (bool)GetValue(ShowStarProperty); set => SetValue(ShowStarProperty, value); }
        public static readonly DependencyProperty ShowStarProperty =
            DependencyProperty.Register("ShowStar", typeof(bool), typeof(BaseAutoViewTitle), new PropertyMetadata(false));

        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
        /// <summary>
        /// IconTitle shows the stored object as ContentControl content and hides it while the value
        /// is null.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(BaseAutoViewTitle), new PropertyMetadata(default(object)));


        public int MaxTitleTextWidth
        {
            get => (int)GetValue(MaxTitleTextWidthProperty);
            set => SetValue(MaxTitleTextWidthProperty, value);
        }
        /// <summary>
        /// The default of 100 caps the title TextBlock width, and longer text wraps onto further
        /// lines.
        /// </summary>
        public static readonly DependencyProperty MaxTitleTextWidthProperty =
            DependencyProperty.Register("MaxTitleTextWidth", typeof(int), typeof(BaseAutoViewTitle), new PropertyMetadata(100));
    }

    public class IconTitle:BaseAutoViewTitle
    {
        public IconTitle()
        {
            StackPanel s = new StackPanel() { Orientation = Orientation.Horizontal };
            TextBlock t = new TextBlock() { Text = "*", Foreground = System.Windows.Media.Brushes.Red };
            // Binds IsRequire on the inherited DataContext, so the star appears when the data item
            // marks the field as required.
            t.SetBinding(TextBlock.VisibilityProperty, new System.Windows.Data.Binding(nameof(IsRequire)) { Converter = new BooleanToVisibilityConverter() });
            t.Margin = new Thickness(5, 0, 5, -4);
            t.VerticalAlignment = VerticalAlignment.Center;
            // FontSize is read once here, so the star keeps the control's construction-time size
            // plus 2 even if FontSize changes later.
            t.FontSize = FontSize +2;
            t.FontWeight = FontWeights.Bold;
            ContentControl ico = new ContentControl() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0), FontSize = 10 };
            // Resolves against ico's DataContext, which is set to this on the next line, so the
            // content is this control's Icon property.
            ico.SetBinding(ContentControl.ContentProperty,"Icon");
            ico.DataContext = this;
            var style = new Style(typeof(ContentControl));

            style.Setters.Add(new Setter()
            {
                Property = ContentControl.VisibilityProperty,
                Value = Visibility.Visible
            });

            // The trigger binding also resolves against ico's DataContext, this control; a null
            // Icon switches to Hidden, which keeps the icon's layout space, unlike Collapsed.
            var dataTrigger = new DataTrigger()
            {
                Binding = new Binding("Icon"),
                Value = null
            };
            dataTrigger.Setters.Add(new Setter()
            {
                Property = ContentControl.VisibilityProperty,
                Value = Visibility.Hidden
            });

            style.Triggers.Add(dataTrigger);

            ico.Style = style;
            ico.Focusable = false;
            // A resource reference rather than a one-time lookup, so the brush follows theme
            // changes.
            ico.SetResourceReference(Control.ForegroundProperty, "MahApps.Brushes.AccentBase");


            var info = new MahApps.Metro.IconPacks.PackIconMaterial();
            info.Background= System.Windows.Media.Brushes.White;
            // This resource reference replaces the White local value set just above.
            info.SetResourceReference(Control.BackgroundProperty, "MahApps.Brushes.ThemeBackground");
            info.Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.InformationOutline;
            info.Opacity = 0.7;
            info.Margin = new Thickness(4, 0, 2, 0);
            info.FontSize = 8;
            info.Height = 14;
            info.Width = 14;
            info.VerticalAlignment = VerticalAlignment.Center;
            info.IsEnabled = false; 
            var style2 = new Style(typeof(MahApps.Metro.IconPacks.PackIconMaterial));

            style2.Setters.Add(new Setter()
            {
                Property = MahApps.Metro.IconPacks.PackIconMaterial.VisibilityProperty,
                Value = Visibility.Visible
            });

            // The info icon gets no DataContext of its own, so ToolTip is read from the inherited
            // data item; when it is null the marker collapses and takes no space.
            var dataTrigger2 = new DataTrigger()
            {
                Binding = new Binding("ToolTip"),
                Value = null
            };
            dataTrigger2.Setters.Add(new Setter()
            {
                Property = MahApps.Metro.IconPacks.PackIconMaterial.VisibilityProperty,
                Value = Visibility.Collapsed
            });

            style2.Triggers.Add(dataTrigger2);

            info.Style = style2;

            TextBlock text = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, TextWrapping=  TextWrapping.Wrap };
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding( nameof(Title)) { StringFormat = "{0}" });
            text.SetBinding(TextBlock.MaxWidthProperty, new System.Windows.Data.Binding(nameof(MaxTitleTextWidth)) { Source = this });
            // Makes the Title binding read this control's own property; the MaxTitleTextWidth
            // binding already names its Source.
            text.DataContext = this;
            text.Focusable = false;
            // Panel order from left to right: icon, title, information marker, then the required
            // star.
            s.Children.Add(ico);
            s.Children.Add(text);
            s.Children.Add(info);

            s.Children.Add(t);
            s.HorizontalAlignment = HorizontalAlignment.Left;
            // The panel tooltip comes from the data item's ToolTip, so hovering shows the same
            // text a click displays.
            s.SetBinding(StackPanel.ToolTipProperty, new System.Windows.Data.Binding(nameof(ToolTip)));
            Content = s;
            this.SetResourceReference(Control.ForegroundProperty, "MahApps.Brushes.ThemeForeground");
            Content = s;
            this.Focusable = false;
            // A left click anywhere on the title raises this handler.
            this.MouseLeftButtonDown += IconTitle_MouseLeftButtonDown;


        }

        private void IconTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only AutoViewPropertyAttribute and AutoSaveParameterItem contexts are handled. The
            // box is owned by the main window and is skipped when the ToolTip is null or no main
            // window exists.
            if (this.DataContext is AutoViewPropertyAttribute attribute && attribute.ToolTip is not null && System.Windows.Application.Current?.MainWindow is not null)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, $"{(this.DataContext as AutoViewPropertyAttribute).ToolTip}", "提示");
            }
            else if (this.DataContext is AutoSaveParameterItem item && item.ToolTip is not null && System.Windows.Application.Current?.MainWindow is not null)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, $"{(this.DataContext as AutoSaveParameterItem).ToolTip}", "提示");
            }
        }
    }
}
