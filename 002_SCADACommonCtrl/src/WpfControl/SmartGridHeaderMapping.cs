/*
 * Turns a record type's public properties into a dictionary of grid column settings, keyed by each
 * property's ColumnAttribute name. CreateMapping walks the properties once and takes the caption
 * from AutoViewPropertyAttribute first, then DisplayNameAttribute, then DescriptionAttribute.
 * After that it sets the data type for enum columns and applies ReadOnlyAttribute. The cell style,
 * commands and option list are never filled in here, so callers set them on the returned entries.
 */
using SCADA.CommonLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace SCADA.CommonCtrl.WpfControl
{
    public class SmartGridHeaderMapping
    {
        public SmartGridHeaderMapping()
        {
        }
        /// <summary>
        /// Columns built from a caption alone default to read-only. Only the
        /// AutoViewPropertyAttribute path or a ReadOnlyAttribute can make a column editable.
        /// </summary>
        public SmartGridHeaderMapping(string displayName) : this(displayName, true, null)
        {
        }

        public SmartGridHeaderMapping(string displayName, bool isReadOnly) : this(displayName, isReadOnly, null)
        {
        }
        public SmartGridHeaderMapping(string displayName, bool isReadOnly, Type dataType)
        {
            DisplayName = displayName;
            IsReadOnly = isReadOnly;
            DataType = dataType;
        }

        public string DisplayName { get; set; }
        public bool IsReadOnly { get; set; }

        public Type DataType { get; set; }

        public Style CellStyle { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand ClearCommand { get; set; }
        public string DisplayMemberPath { get; set; }
        public string SelectedValuePath { get; set; }
        public IEnumerable OptionItems { get; set; }
        /// <summary>
        /// Chọn Language source: Globalization.LanguageSourceKey
        /// Example: SmartGridHeaderMapping.LanguageSourceKey = Common.AppStyle
        /// Tên cột sẽ tự chuyển khi chuyển ngôn ngữ
        /// </summary>
        public string LanguageSourceKey { get; set; }

        /// <summary>
        /// Chuyển đổi Dữ liệu Thành Key/value (Key ColumnAttribute.Name - Value SmartGridHeaderMapping)
        /// Dùng mặc định Attribue AutoViewPropertyAttribute
        /// Nếu không khai báo AutoViewPropertyAttribute sẽ Dùng DisplayNameAttribute hoặc DescriptionAttribute
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Dictionary<string, SmartGridHeaderMapping> CreateMapping(Type type)
        {
            // Entries are stored through the indexer, so when two properties share a column name,
            // the later one in GetProperties order that has a caption attribute replaces the
            // earlier entry.
            Dictionary<string, SmartGridHeaderMapping> data = new Dictionary<string, SmartGridHeaderMapping>();
            PropertyInfo[] properties = type.GetProperties();

            foreach (PropertyInfo property in properties)
            {
                // Properties without ColumnAttribute are skipped. A property that has
                // ColumnAttribute but none of the three caption attributes also gets no entry,
                // because the later steps only touch keys that already exist.
                ColumnAttribute columnAttribute = property.GetCustomAttribute<ColumnAttribute>();
                if (columnAttribute != null)
                {
                    AutoViewPropertyAttribute autoViewPropertyAttribute = property.GetCustomAttribute<AutoViewPropertyAttribute>();
                    DisplayNameAttribute displayNameAttribute = property.GetCustomAttribute<DisplayNameAttribute>();
                    DescriptionAttribute descriptionAttribute = property.GetCustomAttribute<DescriptionAttribute>();
                    ReadOnlyAttribute readOnlyAttribute = property.GetCustomAttribute<ReadOnlyAttribute>();

                    // Only this branch sets the language key and always records the property type.
                    // The other two branches leave DataType null and LanguageSourceKey unset.
                    if (autoViewPropertyAttribute != null)
                    {
                        //Ưu tiên Attribute AutoViewPropertyAttribute
                        data[columnAttribute.Name] = new SmartGridHeaderMapping(autoViewPropertyAttribute.DisplayName)
                        {
                            IsReadOnly = autoViewPropertyAttribute.IsReadOnly,
                            LanguageSourceKey = autoViewPropertyAttribute.LanguageSourceKey,
                            DataType = property.PropertyType
                        };
                    }
                    else if (displayNameAttribute != null)
                    {
                        data[columnAttribute.Name] = new SmartGridHeaderMapping(displayNameAttribute.DisplayName);
                    }
                    else if (descriptionAttribute != null)
                    {
                        data[columnAttribute.Name] = new SmartGridHeaderMapping(descriptionAttribute.Description);
                    }

                    // Enum columns get their property type even when the caption came from
                    // DisplayNameAttribute or DescriptionAttribute. A nullable type is recognised
                    // by its type name, and then its first generic argument is checked. For
                    // example, a MyEnum? property has the Name Nullable`1 and the argument MyEnum,
                    // so DataType becomes Nullable<MyEnum>. An int? property fails the enum test
                    // and keeps its earlier DataType.
                    if ((property.PropertyType.IsEnum ||
                        (property.PropertyType.Name.Contains("Nullable") && property.PropertyType.GetGenericArguments()[0].IsEnum))
                        && data.ContainsKey(columnAttribute.Name))
                    {
                        data[columnAttribute.Name].DataType = property.PropertyType;
                    }

                    //Kiểm tra Readonly
                    if (readOnlyAttribute != null && data.ContainsKey(columnAttribute.Name))
                    {
                        data[columnAttribute.Name].IsReadOnly = readOnlyAttribute.IsReadOnly;
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Chuyển đổi Dữ liệu Thành Key/value (Key ColumnAttribute.Name - Value SmartGridHeaderMapping)
        /// Dùng mặc định Attribue AutoViewPropertyAttribute
        /// Nếu không khai báo AutoViewPropertyAttribue sẽ Dùng DisplayNameAttribute hoặc DescriptionAttribute
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static Dictionary<string, SmartGridHeaderMapping> CreateMapping<T>()
        {
            return CreateMapping(typeof(T));
        }
    }
}
