/*
 * Base of the controls that edit data: it records whether the user changed a value, so a child
 * window can ask before discarding the change.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using log4net;
using System.Windows.Controls.Primitives;

namespace SCADA.CommonCtrl.WpfControl
{
    public class BaseUserControl : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(BaseUserControl));
        public static readonly DependencyProperty IsRequireProperty =
            DependencyProperty.Register("IsRequire", typeof(bool), typeof(BaseUserControl), new PropertyMetadata(false));
        public static readonly DependencyProperty TitleGroupProperty =
            DependencyProperty.Register("TitleGroup", typeof(string), typeof(BaseUserControl));

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        /// <summary>The value must be filled in (a title shows a red star).</summary>
        public bool IsRequire { get => (bool)GetValue(IsRequireProperty); set => SetValue(IsRequireProperty, value); }
        /// <summary>Radio titles in one group exclude each other.</summary>
        public string TitleGroup { get => (string)GetValue(TitleGroupProperty); set => SetValue(TitleGroupProperty, value); }
        public bool IsInDesignMode => DesignerProperties.GetIsInDesignMode(this);
        protected ILog Log { get; set; } = LogManager.GetLogger(typeof(BaseUserControl));

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public BaseUserControl()
        {
            // Any edit inside the control marks it changed.
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((s, e) => { if (IsLoaded) IsValueChanged = true; }));
            AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler((s, e) => { if (IsLoaded) IsValueChanged = true; }));
        }

        public bool IsValueChanged { get; set; }
    }
}
