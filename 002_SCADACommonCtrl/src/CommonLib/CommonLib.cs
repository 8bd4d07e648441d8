/*
 * Members of SCADA.CommonLib (a library that was never shipped) that 002 calls: the base
 * view-model, the enums and attributes its controls read, the application interface and the
 * database connection settings.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SCADA.CommonLib
{
    /// <summary>View-model base: 001's BaseNotifyPropertyChanged with the caller's name as default.</summary>
    public class ObservableObject : BaseNotifyPropertyChanged
    {
        protected new void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => base.OnPropertyChanged(propertyName);
    }

    public enum ControlStyle { Default, Normal, Light, Primary, Accent, Info, Success, Warning, Warn, Error }

    public enum StringType { Option, OptionText, FilePath }

    public enum TestResult { Ok = 1, Ng = 2 }

    public enum DatabaseType { Sqlite, MSSqlServer, MySql, Oracle, MSAccess }

    public enum AccessTypes { 查看, 添加, 修改, 删除 }

    /// <summary>Icons with a fixed name in NormalIcon.</summary>
    public enum NormalIconType { 启动, 组织, 回收, 清理, 重置, 设置 }

    [Flags]
    public enum FileType
    {
        None = 0,
        /// <summary>.xls</summary>
        Excel97WorkBook = 1,
        /// <summary>.xlsx</summary>
        ExcelWorkBook = 2,
        /// <summary>.csv</summary>
        SpreadSheet = 4,
    }

    public enum DateRangeInterval { 自定义, 当班, 当天, 近1天, 近3天, 本周, 近1周, 本月, 近1月, 近3月, 半年, 本年, 近1年 }

    /// <summary>Shift schedule: the current shift's start and end.</summary>
    public class Schedual
    {
        public DateTime CurrentClassesStartDate { get; set; }
        public DateTime CurrentClassesEndDate { get; set; }
    }

    /// <summary>The display text of an enum member.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDisplayAttribute : Attribute
    {
        public EnumDisplayAttribute(string display) { Display = display; }
        public string Display { get; }
    }

    /// <summary>How a property shows in an AutoView form or a SmartGrid column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AutoViewPropertyAttribute : Attribute
    {
        public AutoViewPropertyAttribute() { }
        public AutoViewPropertyAttribute(string displayName) { DisplayName = displayName; }

        public string DisplayName { get; set; }
        public string LanguageSourceKey { get; set; }
        public int DisplayIndex { get; set; }
        public string Icon { get; set; }
        public string ToolTip { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsPassWord { get; set; }
        public StringType StringType { get; set; }
        /// <summary>Path of the options list on the bound object.</summary>
        public string OptionItemsSource { get; set; }
        public string DisplayMemberPath { get; set; }
        public string SelectedValuePath { get; set; }
        public string VisibilityBinding { get; set; }
        public string IsEnableBinding { get; set; }
        public string CommandBindingPath { get; set; }
        public string StringFormat { get; set; }
        public Visibility Visibility { get; set; } = Visibility.Visible;
    }

    /// <summary>The database table a model maps to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>The column a property maps to.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A query-model property whose type is a child table shown in a tab under the main grid.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ChildTableAttribute : Attribute
    {
        public string TitleBindingPath { get; set; }
        public string TitleStringFormat { get; set; }
        public string Icon { get; set; }
    }

    /// <summary>The menu entry a screen is shown under.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UctMenuAttribute : Attribute
    {
        public UctMenuAttribute(string menuName) { MenuName = menuName; }
        public string MenuName { get; }
    }

    /// <summary>A saved parameter shown in an AutoView form.</summary>
    public class AutoSaveParameterItem : ObservableObject
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public string ToolTip { get; set; }
    }

    /// <summary>The application hosting the controls.</summary>
    public interface IApp
    {
        void ShowToast(object message, ControlStyle style, int time);
        string ProductId { get; }
        string UidVersion { get; }
    }

    /// <summary>Connection settings of one database.</summary>
    public class DataBaseConfig
    {
        public string ResourceName { get; set; }
        public DatabaseType DBType { get; set; }
        public string FilePath { get; set; }
        public string DatabaseServer { get; set; }
        public string DataBaseName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool NeedReset { get; set; }
    }
}
