/*
 * Lets a register view edit its register. A double-click, the public RegEdit call or the edit
 * button of the derived CustomerRegEdit opens a dialog on the outermost BaseUctFrm; the dialog
 * edits the value, checks the optional MaxValue and MinValue bounds and writes through
 * RegInfo.WriteReg. A right-click menu writes fixed or stepped values directly, and its 设置 entry
 * edits a copy of the register's RegAnnotation that is copied back on confirmation. The register
 * is the DataContext RegInfo, replaced by WriteBackReg when that is set, except in 设置 and the
 * menu's read-only check.
 */
using SCADA.CommonCtrl.SCADAUI.RegView;
using SCADA.CommonCtrl.WpfControl;
using SCADA.CommonCtrl.WpfHelper;
using SCADA.CommonLib;
using SCADA.DataDictionary;
using SCADA.Drive;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SCADA.CommonCtrl.SCADAUI
{
    /// <summary>
    /// 支持写入寄存器的控件
    /// </summary>
	public class BaseRegEditView : BaseRegView
    {
        #region 属性
        /// <summary>
        /// When true, OnRegEdting returns at once, so double-click, RegEdit and the edit button
        /// open nothing; the right-click menu is governed separately by the register's
        /// Comment.IsReadOnly.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
          DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(BaseRegEditView), new PropertyMetadata(false));

        /// <summary>
        /// Optional upper bound, null meaning none. When set it appears as a read-only row and in
        /// the dialog title, and a numeric value above it is refused before writing; the
        /// context-menu steps do not check it.
        /// </summary>
        public double? MaxValue
        {
            get { return (double?)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double?), typeof(BaseRegEditView), new PropertyMetadata(null));

        /// <summary>
        /// Optional lower bound, null meaning none; used like MaxValue for the dialog row, the
        /// title and the pre-write check.
        /// </summary>
        public double? MinValue
        {
            get { return (double?)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public static readonly DependencyProperty MinValueProperty =
          DependencyProperty.Register("MinValue", typeof(double?), typeof(BaseRegEditView), new PropertyMetadata(null));

        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }

        public static readonly DependencyProperty StringFormatProperty =
         DependencyProperty.Register("StringFormat", typeof(string), typeof(BaseRegEditView), new PropertyMetadata(null));

        public Visibility TitleVisibility
        {
            get { return (Visibility)GetValue(TitleVisibilityProperty); }
            set { SetValue(TitleVisibilityProperty, value); }
        }

        public static readonly DependencyProperty TitleVisibilityProperty =
            DependencyProperty.Register("TitleVisibility", typeof(Visibility), typeof(BaseRegEditView), new PropertyMetadata(Visibility.Visible));


        public bool ShowEditButton
        {
            get { return (bool)GetValue(ShowEditButtonProperty); }
            set { SetValue(ShowEditButtonProperty, value); }
        }

        public static readonly DependencyProperty ShowEditButtonProperty =
            DependencyProperty.Register("ShowEditButton", typeof(Boolean), typeof(BaseRegEditView), new PropertyMetadata(true));

        #endregion

        #region 事件
        /// <summary>
        /// Raised only after a write from the edit dialog succeeds; writes from the context menu do
        /// not raise it.
        /// </summary>
        public event EventHandler<EventArgs> RegEditCompleted;
        #endregion

        #region 方法

        /// <summary>
        /// Opens the edit dialog for the register; the dialog's confirm callback does the range
        /// check and the write, and returns whether the value was written.
        /// </summary>
        protected void OnRegEdting()
        {
            if (IsReadOnly)
            {
                return;
            }


            // Climbs from the nearest BaseUctFrm to each enclosing one in turn, so dialogForUctFrm
            // ends as the outermost; with no BaseUctFrm above this control nothing is shown.
            var parentUctFrm = VisualHelper.GetParentObject<BaseUctFrm>(this);

            BaseUctFrm dialogForUctFrm = parentUctFrm;
            while (parentUctFrm != null)
            {
                var temp = parentUctFrm;
                dialogForUctFrm = temp;
                parentUctFrm = VisualHelper.GetParentObject<BaseUctFrm>(temp);
            }
            if (dialogForUctFrm != null)
            {

                RegInfo reg = this.DataContext as RegInfo;
                if (reg != null)
                {
                    // WriteBackReg, when set, replaces the displayed register both as the source
                    // of the shown value and as the write target.
                    if (this.WriteBackReg != null)
                    {
                        reg = WriteBackReg;
                    }
                    AutoViewProperty autoViewProperty = null;
                    var autoViewPropertys = new List<AutoViewProperty>();
                    // String registers get one text row; every other view type gets a numeric row
                    // plus the optional bound rows.
                    if (reg.Comment.ViewType == RegViewType.String)
                    {
                        // The unit suffix is cut off by length only, e.g. Reading "AB12mm" with
                        // Unit "mm" shows "AB12"; a null reading shows an empty string.
                        autoViewProperty = new AutoViewProperty<string>() { DisplayName = this.Title ?? reg.Comment.Annotation, Value = reg.Reading == null ? "" : reg.Reading.Substring(0, reg.Reading.Length - reg.Comment.Unit.Length) };
                        autoViewPropertys.Add(autoViewProperty);
                    }
                    else
                    {
                        // A null ScaleValue is shown as 0.
                        autoViewProperty = new AutoViewProperty<double>() { DisplayName = this.Title ?? reg.Comment.Annotation, Value = reg.ScaleValue == null ? 0 : (double)reg.ScaleValue };
                        // A non-empty data dictionary turns the row into a choice list that shows
                        // each entry's Value and stores its Key as the edited value.
                        if (reg.Comment.DataDictionary != null && reg.Comment.DataDictionary.Count > 0)
                        {
                            autoViewProperty.StringType = StringType.Option;
                            autoViewProperty.OptionItemsSource = reg.Comment.DataDictionary.ToDictionary(t => t.Key, t => t.Value);
                            autoViewProperty.DisplayMemberPath = "Value";
                            autoViewProperty.SelectedValuePath = "Key";
                        }
                        autoViewPropertys.Add(autoViewProperty);

                        // The bound rows are read-only and only for reference; the actual check
                        // happens in the confirm callback.
                        AutoViewProperty autoViewProperty_Max = MaxValue != null ? new AutoViewProperty<double>() { DisplayName = "最大值", Value = MaxValue.Value, IsReadOnly = true } : null;
                        AutoViewProperty autoViewProperty_Min = MinValue != null ? new AutoViewProperty<double>() { DisplayName = "最小值", Value = MinValue.Value, IsReadOnly = true } : null;
                        if (autoViewProperty_Max != null)
                        {
                            autoViewPropertys.Add(autoViewProperty_Max);
                        }
                        if (autoViewProperty_Min != null)
                        {
                            autoViewPropertys.Add(autoViewProperty_Min);
                        }
                    }
                    // Title example: RegName "D100", annotation "Speed" and MaxValue 100 give the
                    // localized Btn_Edit text followed by " D100 (Speed) , 最大:100".
                    string TabText = LanguageHelper.GetStringByKey("Btn_Edit") + " " + reg.RegName + " " + (reg.Comment.Annotation == null ? "" : "(" + reg.Comment.Annotation + ")") + " ";
                    if (MaxValue != null)
                    {
                        TabText += $", 最大:{MaxValue}";
                    }
                    if (MinValue != null)
                    {
                        TabText += $", 最小:{MinValue}";
                    }
                    // The callback returns true only when WriteReg succeeds. On failure it shows a
                    // warning owned by the enclosing Window, or by the main window when there is
                    // none, and returns false.
                    dialogForUctFrm.ShowChildWindow(new AutoView(autoViewPropertys, 1, Orientation.Horizontal) { MaxTitleWidth = (int)TitleWidth }, TabText, () =>
                    {
                        if (reg.Comment.ViewType == RegViewType.String)
                        {
                            if (reg.WriteReg(autoViewProperty.Value.ToString()))
                            {
                                RegEditCompleted?.Invoke(this, new EventArgs());
                                return true;
                            }
                            else
                            {
                                // Dispatcher.Invoke runs the message box synchronously on this
                                // control's UI thread.
                                Dispatcher.Invoke(() =>
                                {
                                    MessageBox.Show(VisualHelper.GetParentObject<Window>(this) ?? Application.Current.MainWindow, "数据写入失败,请确认通信后再试", "警告", MessageBoxButton.OK, MessageBoxImage.Hand);
                                });
                                return false;
                            }
                        }
                        else
                        {
                            double writValue;
                            bool checkOK = true;
                            // Only a double value is range-checked; any other value goes straight
                            // to WriteReg. With MaxValue 100, entering 150 shows the maximum
                            // message and returns false without writing.
                            if (autoViewProperty.Value is double)
                            {
                                writValue = (double)autoViewProperty.Value;
                                // Invoke is synchronous, so checkOK is final when it is read
                                // below; both bounds are tested, so both messages can appear.
                                Dispatcher.Invoke(() =>
                                {
                                    if (MaxValue != null && writValue > MaxValue)
                                    {
                                        MessageBox.Show(Application.Current.MainWindow, $"写入值不能超过最大值:{MaxValue}");
                                        checkOK = false;
                                    }
                                    if (MinValue != null && writValue < MinValue)
                                    {
                                        MessageBox.Show(Application.Current.MainWindow, $"写入值不能小于最小值:{MinValue}");
                                        checkOK = false;
                                    }
                                });
                                if (checkOK == false)
                                    return false;
                            }

                            // The value reaches WriteReg as its ToString text, formatted in the
                            // current culture.
                            if (reg.WriteReg(autoViewProperty.Value.ToString()))
                            {
                                RegEditCompleted?.Invoke(this, new EventArgs());
                                return true;
                            }
                            else
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    MessageBox.Show(VisualHelper.GetParentObject<Window>(this) ?? Application.Current.MainWindow, "数据写入失败,请确认通信后再试", "警告", MessageBoxButton.OK, MessageBoxImage.Hand);
                                });
                                return false;
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Public entry to the same dialog a double-click opens; IsReadOnly still applies.
        /// </summary>
        public void RegEdit()
        {
            OnRegEdting();
        }
        #endregion

        #region 事件

        /// <summary>
        /// Opens the editor only when the left button is down during the double-click.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                OnRegEdting();
            }
        }
        #endregion

        #region 菜单操作
        /// <summary>
        /// Edits display settings through a copy of the comment, so the live RegAnnotation changes
        /// only when the dialog confirms. Unlike OnRegEdting, this uses the nearest BaseUctFrm and
        /// the DataContext register, ignoring WriteBackReg.
        /// </summary>
        private void MI_SetUp_Click(object sender, RoutedEventArgs e)
        {
            var parentUctFrm = VisualHelper.GetParentObject<BaseUctFrm>(this);

            var tmpRegInfo = this.DataContext;
            var reg = tmpRegInfo as RegInfo;
            if (reg != null)
            {
                var comment = new RegAnnotation()
                {
                    Scale = reg.Comment.Scale,
                    Offset = reg.Comment.Offset,
                    ViewType = reg.Comment.ViewType,
                    OutputLog = reg.Comment.OutputLog,
                    ByteSequence = reg.Comment.ByteSequence,
                    StringSquence = reg.Comment.StringSquence,
                    StringEncoding = reg.Comment.StringEncoding,
                    StringFormat = reg.Comment.StringFormat
                };

                // The offered fields follow the current view type: scale, offset and byte order
                // for numeric registers; string order, encoding and format for strings. ViewType
                // and OutputLog are offered in both cases.
                var autoViewPropertyNames = new List<string>();
                autoViewPropertyNames.Add(nameof(comment.ViewType));
                if (comment.ViewType != RegViewType.String)
                {
                    autoViewPropertyNames.Add(nameof(comment.Scale));
                    autoViewPropertyNames.Add(nameof(comment.Offset));
                    autoViewPropertyNames.Add(nameof(comment.ByteSequence));

                }
                else
                {
                    autoViewPropertyNames.Add(nameof(comment.StringSquence));
                    autoViewPropertyNames.Add(nameof(comment.StringEncoding));
                    autoViewPropertyNames.Add(nameof(comment.StringFormat));
                }
                autoViewPropertyNames.Add(nameof(comment.OutputLog));


                // The title says the change is lost after a restart. The callback copies all eight
                // fields back, including the ones hidden in the dialog, which keep their copied
                // values.
                parentUctFrm.ShowChildWindow(new AutoView(comment, autoViewPropertyNames, 1, Orientation.Horizontal, Orientation.Horizontal) { MaxTitleWidth = (int)TitleWidth }, true, true, $"修改【{reg.RegName}】的配置,重启后失效", () =>
                  {
                      reg.Comment.Scale = comment.Scale;
                      reg.Comment.Offset = comment.Offset;
                      reg.Comment.ViewType = comment.ViewType;
                      reg.Comment.OutputLog = comment.OutputLog;
                      reg.Comment.ByteSequence = comment.ByteSequence;
                      reg.Comment.StringSquence = comment.StringSquence;
                      reg.Comment.StringEncoding = comment.StringEncoding;
                      reg.Comment.StringFormat = comment.StringFormat;
                  }
                );
            }
        }
        #endregion

        #region 写寄存器
        /// <summary>
        /// Context-menu items, created once in the constructor; every item except MI_SetUp writes
        /// directly through WriteReg.
        /// </summary>
        private MenuItem MI_SetUp;
        private MenuItem MI_Clear;
        private MenuItem MI_AddOne;
        private MenuItem MI_AddTen;
        private MenuItem MI_DiffOne;
        private MenuItem MI_DiffTen;
        private MenuItem MI_SetBit;

        /// <summary>
        /// Builds the right-click menu in this order: settings, clear, +1, +10, −1, −10, set bit.
        /// </summary>
        public BaseRegEditView()
        {
            MI_SetUp = new MenuItem { Header = "设置" };
            MI_SetUp.Click += MI_SetUp_Click;
            MI_Clear = new MenuItem { Header = "清零" };
            MI_Clear.Click += MI_Clear_Click;
            MI_AddOne = new MenuItem { Header = "加1" };
            MI_AddOne.Click += MI_AddOne_Click;
            MI_AddTen = new MenuItem { Header = "加10" };
            MI_AddTen.Click += MI_AddTen_Click;
            MI_DiffOne = new MenuItem { Header = "减1" };
            MI_DiffOne.Click += MI_DiffOne_Click;
            MI_DiffTen = new MenuItem { Header = "减10" };
            MI_DiffTen.Click += MI_DiffTen_Click;
            MI_SetBit = new MenuItem { Header = "置位" };
            MI_SetBit.Click += MI_SetBit_Click;
            ContextMenu = new ContextMenu { Items = { MI_SetUp, MI_Clear, MI_AddOne, MI_AddTen, MI_DiffOne, MI_DiffTen, MI_SetBit } };
        }



        /// <summary>
        /// Marking the event handled when the register's Comment.IsReadOnly is true keeps WPF from
        /// opening the menu, so read-only registers lose every entry, including 设置.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            var r = DataContext as RegInfo;
            if (r != null)
            {
                e.Handled = r.Comment.IsReadOnly;
            }
            base.OnContextMenuOpening(e);

        }
        /// <summary>
        /// 减10
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MI_DiffTen_Click(object sender, RoutedEventArgs e)
        {
            var r = DataContext as RegInfo;
            if (r != null)
            {
                // Steps from the scaled value, e.g. ScaleValue 25 writes "15"; writing through
                // WriteReg means WriteBackReg applies.
                WriteReg($"{(r.ScaleValue - 10)}");
            }
        }
        /// <summary>
        /// 减1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MI_DiffOne_Click(object sender, RoutedEventArgs e)
        {
            var r = DataContext as RegInfo;
            if (r != null)
            {
                // ScaleValue 25 writes "24".
                WriteReg($"{(r.ScaleValue - 1)}");
            }
        }

        /// <summary>
        /// 加10
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MI_AddTen_Click(object sender, RoutedEventArgs e)
        {
            var r = DataContext as RegInfo;
            if (r != null)
            {
                // ScaleValue 25 writes "35".
                WriteReg($"{(r.ScaleValue + 10)}");
            }
        }

        /// <summary>
        /// 加1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MI_AddOne_Click(object sender, RoutedEventArgs e)
        {
            var r = DataContext as RegInfo;
            if (r != null)
            {
                // ScaleValue 25 writes "26".
                WriteReg($"{(r.ScaleValue + 1)}");
            }
        }


        /// <summary>
        /// 置位
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MI_SetBit_Click(object sender, RoutedEventArgs e)
        {
            // Writes "1" whatever the current value; WriteReg does the register lookup.
            WriteReg($"1");
        }
        /// <summary>
        /// 清零
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MI_Clear_Click(object sender, RoutedEventArgs e)
        {
            // Writes "0" through the same path as the other menu items.
            WriteReg($"0");
        }


        /// <summary>
        /// Shared write path for the menu items: it takes the DataContext register, swaps in
        /// WriteBackReg when set, and returns WriteReg's result. Without a RegInfo context nothing
        /// is written and true is returned.
        /// </summary>
        private bool WriteReg(string value)
        {
            var r = DataContext as RegInfo;
            if (r != null)
            {
                if (this.WriteBackReg != null)
                {
                    r = WriteBackReg;
                }
                return r.WriteReg(value);
            }
            return true;
        }

        #endregion
    }

    /// <summary>
    /// 支持写入寄存器的控件
    /// </summary>
    public class CustomerRegEdit : BaseRegEditView
    {
        /// <summary>
        /// The template part PART_EditBtn, looked up each time the template is applied.
        /// </summary>
        private ToolBarButton editButton;

        /// <summary>
        /// Points the default style key at this type so its own theme style and template are used.
        /// </summary>
        static CustomerRegEdit()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomerRegEdit), new FrameworkPropertyMetadata(typeof(CustomerRegEdit)));
        }


        /// <summary>
        /// The template must contain a ToolBarButton named PART_EditBtn; its click opens the same
        /// edit dialog as a double-click.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //按钮点击事件
            editButton = (ToolBarButton)this.Template.FindName("PART_EditBtn", this);
            editButton.Click += this.EditButton_Click;
            VisualStateManager.GoToState(this, "", true);
        }




        /// <summary>
        /// 修改参数值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            OnRegEdting();
        }

    }
}
