/*
 * Supplies event-argument types for grid cell edits, row deletion and current-item changes, plus a
 * grid column that shows its bound value as text and edits it in a date-time picker. Both elements
 * of the column bind to the column's one Binding, so display and editing read and write the same
 * source path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SCADA.CommonCtrl.WpfHelper;

namespace SCADA.CommonCtrl.WpfControl
{
    #region 表格
    /// <summary>
    /// 数据表格编辑单元格提交更改事件参数
    /// </summary>
    public class DataGridCellEditEndingEventArgsEx : DataGridCellEditEndingEventArgs
    {
        /// <summary>
        /// 获取或设置编辑单元格修改的数据值
        /// </summary>
        public object Value { get; set; }
        public string HeaderName { get; set; }
        public string BindingPath { get; set; }
        /// <summary>
        /// The constructor only passes its arguments to the base class; Value, HeaderName and
        /// BindingPath stay unset until whoever raises the event fills them in.
        /// </summary>
        public DataGridCellEditEndingEventArgsEx(DataGridColumn column, DataGridRow row, FrameworkElement editingElement,
          DataGridEditAction editAction) : base(column, row, editingElement, editAction)
        {
        }
    }
    /// <summary>
    /// 数据表格行删除事件参数
    /// </summary>
    public class DataGridRowDeletedEventArgsEx : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// 获取或者设置要删除的行实体
        /// </summary>
        public object DeletedItem { get; set; }
        /// <summary>
        /// 获取或设置要删除的行列表(当多选要删除时)
        /// </summary>
        public IList DeletedItems { get; set; }
    }

    /// <summary>
    /// Carries the grid's new current item; unlike the deletion arguments it derives straight from
    /// EventArgs, so handlers have no Cancel flag.
    /// </summary>
    public class DataGridCurrentItemChanged : EventArgs
    {
        public object CurrentItem { get; set; }
    }
    #endregion

    #region 表格列
    /// <summary>
    /// 数据表格日期编辑控件列
    /// </summary>
    public class DataGridDatePickColumn : DataGridBoundColumn
    {
        /// <summary>
        /// 重写生成编辑可视化元素的方法
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Custom format makes the picker render its value with FormatString, which is taken
            // from the binding's StringFormat below.
            Xceed.Wpf.Toolkit.DateTimePicker edit = new Xceed.Wpf.Toolkit.DateTimePicker()
            {
                Format = Xceed.Wpf.Toolkit.DateTimeFormat.Custom,
            };
            // Binding is the column's own binding, shared with GenerateElement, so a value picked
            // here is written to the same source that the display TextBlock reads.
            edit.SetBinding(Xceed.Wpf.Toolkit.DateTimePicker.ValueProperty, Binding);
            // A binding without StringFormat gives the picker a null format string.
            edit.FormatString = Binding.StringFormat;
            return edit;
        }
        /// <summary>
        /// 重写生成呈现元素的方法
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // Display mode uses a plain TextBlock; a StringFormat on the binding also formats this
            // text, e.g. yyyy-MM-dd shows only the date.
            TextBlock text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, Binding);
            return text;
        }
    }
    #endregion
}
